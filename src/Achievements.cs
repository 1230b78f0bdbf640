/*
 * Declares the achievement identifiers and a few public static fields that other code reads and
 * writes; the class holds no instance state and needs no setup before use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
  static class Achievements
  {
    static IAsyncResult asyncAwardResult;

    public static int showSaveProfileErrorWhichPlayer;
    public static int showSaveDataErrorWhichPlayer;

    public static bool saveDataStarted = false;

    /// <summary>
    /// Members take implicit integer values from zero in declaration order, so Ninja is 0 and
    /// GamerPic2 is 13; inserting a member shifts every value after it.
    /// </summary>
    public enum AchievementsType
    {
      Ninja,
      FaceTheFear,
      Abridged,
      CastleReclaimed,
      DungeonPerfectionist,
      BoilerRoomPerfectionist,
      GalleryPerfectionist,
      GraveyardPerfectionist,
      ClockTowerPerfectionist,
      ShmuHerder,
      MasterOfTime,
      Teamwork,
      GamerPic1,
      GamerPic2,
    }

    public static void Award(AchievementsType whichOne, int player)
    {
    }


  }
}
