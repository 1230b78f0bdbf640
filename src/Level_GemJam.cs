/*
 * Runs the head-to-head map as a one-player game against enemies. Mozzies, spiders and wasps are
 * taken out of the live object list and kept in sourceenemies, and random absent ones are put back
 * on a timer that gets shorter as the game goes on. The base class supplies gems, powerups and map
 * rotation. This class also turns the held-back enemies when the map flips, so they match the map
 * when they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shuggy
{
  class Level_GemJam : Level_HeadToHeadJam
  {
    protected List<GameObject> sourceenemies;


    /// <summary>
    /// Frames until the next enemy appears; it counts down once per update.
    /// </summary>
    int enemyDelay = 500;
    /// <summary>
    /// Spacing unit in frames; it drops by 2 at each spawn while above 20 (100, 98, … 22, 20) and
    /// then stays at 20.
    /// </summary>
    int createDelay = 100;

    public Level_GemJam(int level, Level.StartInfo info)
      : base(level, info)
    {
      Global.twoplayer = false;

      sourceenemies = new List<GameObject>();

      // Remove the enemies, make a note of them
      GameObjects go = GetObjectsClass();
      for (int i = 0; i < objects.Count; i++)
      {
        GameObject o = objects[i];
        if (o is Mozzy || o is Spider || o is Wasp)
        {
          sourceenemies.Add(o);
          // Remove shifts the later objects down one slot, so i is stepped back to avoid skipping
          // the object that moved into this slot.
          objects.Remove(o);
          i--;
        }
      }

      // The powerups are favourable to Zappy
      foreach (PowerUp p in this.sourcepowerups)
        p.FavourZappy = true;

      // Must follow the loop that fills sourceenemies; two random enemies start out live.
      CreateEnemy();
      CreateEnemy();

      // With twoplayer false this spawns a single player, which has to exist before players[0] is
      // used below.
      HeadToHeadInit();

      // The player kills enemies on contact
      this.players[0].KillEnemies = true;

    }


    protected override UpdateAction UpdateInternal()
    {
      // Create enemies
      if (--enemyDelay == 0)
      {
        CreateEnemy();
        // More live enemies mean a longer wait: with createDelay 100 and 2 enemies live the delay
        // is 100*(2+5)=700, plus a random 0 to 199 from the next line.
        enemyDelay = (createDelay * (EnemyCount() + 5));
        enemyDelay += Global.rnd.Next(createDelay * 2);
        if (createDelay > 20)
          createDelay-=2;
      }


      return base.UpdateInternal();
    }

    protected override void UpdateRotates()
    {
      base.UpdateRotates();

      // If the map rotated we rotate all the enemies too
      for (int i = 0; i < rotates.Count; i++)
      {
        MapRotation rotate = rotates[i];
        if (rotate.LastState == MapRotation.State.FlipMap)
        {
          foreach (GameObject o in sourceenemies)
          {
            // Live enemies are skipped, so only the enemies held out of the level are turned here.
            if (objects.Contains(o) == false)
              o.Rotate(rotate, false);
          }
        }
      }
    }

    int EnemyCount()
    {
      int count = 0;
      for (int i = 0; i < sourceenemies.Count; i++)
      {
        // Contains scans the whole object list for each source enemy, so the cost grows with both
        // list sizes.
        if (objects.Contains(sourceenemies[i]))
          count++;
      }
      return count;

    }

    void CreateEnemy()
    {
      // Create an enemy from one of the blanks
      List<GameObject> noenemies = new List<GameObject>();
      for (int i = 0; i < sourceenemies.Count; i++)
      {
        if (objects.Contains(sourceenemies[i]) == false)
          noenemies.Add(sourceenemies[i]);
      }

      // If every source enemy is already live, nothing is added.
      if (noenemies.Count > 0)
      {
        int create = Global.rnd.Next(noenemies.Count);
        // Create!
        noenemies[create].StarAppear = true; // Don't appear as normal
        this.objects.Add(noenemies[create]);
      }

    }





  }
}
