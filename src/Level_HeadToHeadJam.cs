using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  /// <summary>
  /// Shared base for the head-to-head and gem jam modes. Gems, player spawn points and power-ups
  /// read from the map are kept as fixed source pools and reused, rather than created and destroyed
  /// during play.
  /// </summary>
  class Level_HeadToHeadJam : Level
  {
    protected List<Gem> sourcegems;
    protected List<Player> sourceplayers;
    protected List<PowerUp> sourcepowerups;

    int creategem;
    int createpowerup;

    public Level_HeadToHeadJam(int level, Level.StartInfo info)
      : base(level, info)
    {
      string filename;
      // Level 7 loads "maps\headtohead\0007.map"; the number is zero-padded to four digits.
      filename = @"maps\headtohead\"+level.ToString("0000")+".map";

      flags |= Flags.NoWin;

      // Faster blur
      blurring.BlurBoost = 0.3f;
      blurring.BlurDecay = 0.02f;

      Init(filename, null);

      // Remove the gems
      sourcegems=new List<Gem>();
      sourceplayers = new List<Player>();
      sourcepowerups = new List<PowerUp>();

      Map_ThemeHeadToHead mapt = this.map as Map_ThemeHeadToHead;
      
      // The cast is not checked, so the map loaded here has to be a Map_ThemeHeadToHead, or this
      // line throws a NullReferenceException.
      Map_ThemeHeadToHead.GemPosInfo[] gempos = mapt.FindGemPositions();
      for (int i = 0; i < gempos.Length; i++)
      {
        Gem g = new Gem(gempos[i].pos, gempos[i].up, false, levdata);
        sourcegems.Add(g);
        // Must add them so they are used as collision for falling skulls
        this.objects.Add(g);
        g.Collected = true; // So they don't appear until randomizer triggers

      }
      // Players are removed from objects inside this loop, and i is stepped back so the next
      // object is not skipped. Removed players still get Init, so they can act as spawn points.
      GameObjects gameObjects = GetObjectsClass();
      for (int i = 0; i < objects.Count; i++)
      {
        GameObject o = objects[i];
        if (o is Player)
        {
          Player p = o as Player;
          sourceplayers.Add(p);
          // We will respawn players at random locations and we prefer them not to spawn on the ceiling and die instantly.
          p.RotateKeepUp = false;
          // Always remove players off the main list ( for playback )
          players.Remove(p);
          // The map's players stay in sourceplayers only as spawn points. HeadToHeadInit creates
          // the real players.
          objects.RemoveAt(i--);
        }

        if (o is PowerUp)
        {
          sourcepowerups.Add(o as PowerUp);
        }

        o.Init(map, gameObjects);
      }


    }

    /// <summary>
    /// Needs at least as many upward-facing spawn points as players. Otherwise posno runs past the
    /// end of sourceplayers and throws.
    /// </summary>
    protected void HeadToHeadInit()
    {
      int players;
      if (Global.twoplayer)
        players = 2;
      else
        players = 1;

      int posno = 0;
      for (int i = 0; i < players; i++)
      {
        while (sourceplayers[posno].Up != Direction.Up)
          posno++;
        Player spawnPoint = sourceplayers[posno++];

        Player p = new Player(spawnPoint.Pos, i, levdata);
        p.Active = true;
        p.ShowAccruing = true;
        objects.Add(p);
        this.players.Add(p);
      }

      // Some gems
      if (!MultiplayerService.liveMultiPlayer)
        HeadToHeadGems(20);
      // The first single gem appears 20 to 39 frames after start, and the first power-up after 500
      // frames.
      creategem=20+Global.rnd.Next(20);
      createpowerup = 500;

      // Always-on rotate
      MapRotator rot = new MapRotator(MapRotator.Type.ActionKey, 16, 0, 48, 32, true, 0, levdata);
      objects.Add(rot);
      this.map.RotateEdges = true;

    }


    /// <summary>
    /// In a live match only the host runs the gem and power-up timers; clients return straight to
    /// the base update.
    /// </summary>
    protected override UpdateAction UpdateInternal()
    {
      if (MultiplayerService.liveMultiPlayer)
      {
        if (MultiplayerService.AmITheHost() == false)
          return base.UpdateInternal();

        // Create the level at a faster rate to get started quicker.
        if (rotates.Count > 0)
        {
          // While a rotation is running, a timer below 20 is pushed back up by 20, so nothing
          // spawns during the turn.
          if (creategem < 20)
            creategem += 20;
          if (createpowerup < 20)
            createpowerup += 20;
        }
      }

      // Add gems
      if (creategem-- == 0)
      {
        HeadToHeadGems(1);
        creategem = 20 + Global.rnd.Next(20);
      }

      MultiplayerService.activeRotatePowerup--;

      // Add powerup
      if (createpowerup-- == 0)
      {
        // Only a disabled power-up is re-enabled. If all are enabled, none is added and the timer
        // still resets, to 400 to 699 frames.
        List<int> depowerups = new List<int>(sourcepowerups.Count);
        for (int i = 0; i < sourcepowerups.Count; i++)
        {
          if (sourcepowerups[i].Enabled == false)
            depowerups.Add(i);
        }
        if (depowerups.Count > 0)
        {
          int power = Global.rnd.Next(depowerups.Count);
          sourcepowerups[depowerups[power]].Enabled = true;
        }
        createpowerup = 400 + Global.rnd.Next(300);
      }

      return base.UpdateInternal();
    }

    protected override void UpdateRotates()
    {
      base.UpdateRotates();

      // If the map rotated we rotate all the source players too
      for (int i = 0; i < rotates.Count; i++)
      {
        MapRotation rotate = rotates[i];
        if (rotate.LastState == MapRotation.State.FlipMap)
        {
          foreach (Player p in this.sourceplayers)
          {
            p.Rotate(rotate, false);
          }
        }
      }
    }


    /// <summary>
    /// Reveals up to count gems at random hidden slots. An index can be picked twice, so fewer than
    /// count new gems may appear, and none appear when no slot is free.
    /// </summary>
    void HeadToHeadGems(int count)
    {
      // Build list of empty gem cells
      List<int> nogems = new List<int>(this.sourcegems.Count);
      for (int i = 0; i < sourcegems.Count; i++)
      {
        if (sourcegems[i].Collected == true)
          nogems.Add(i);
      }

      // Create some new gems
      for (; nogems.Count > 0 && count > 0; count--)
      {
        int gempos = Global.rnd.Next(nogems.Count);
        int gemcreate = nogems[gempos];
        this.sourcegems[gemcreate].Collected = false;
      }
    }


    /// <summary>
    /// networkDeathMessage is true when the death came from the other machine. The spawn position
    /// then comes from play.NetworkFlyToPos instead of a local choice.
    /// </summary>
    protected override void PlayerDied(Player play, bool networkDeathMessage, GameObjects gameObjects)
    {

      this.objects.Add(
        new GemBurst(play, GemBurst.Type.BigBurst, this.levdata)
      );

      // Find new place for player
      if (!networkDeathMessage)
      {
        // FindNewPlayer can return null when every upward spawn point overlaps a player;
        // newspawnpoint.Centre below would then throw.
        Player newspawnpoint=FindNewPlayer();

        // Spawn some gems depending on player score
        if (MultiplayerService.liveMultiPlayer)
        {
          // Only the host will send the LaunchGemBurst each time someone is fatally hurt.
          if (MultiplayerService.AmITheHost() && !MultiplayerService.hostSentHeadToHeadWon)
          {
            // LosePoints returns the number of gems to scatter. Only the host sends the burst, and
            // only until the win has been sent, so gems are not launched twice.
            int numberOfGemsToLaunch = play.LosePoints();
            MultiplayerMessages.SendLaunchGemBurst(numberOfGemsToLaunch, gameObjects, play.TopCentre, levdata);
          }

        }
        else
        {
          for (int i = play.LosePoints(); i > 0; i--)
          {
            this.objects.Add
            (
              new Gem(play.TopCentre, Direction.Up, true, this.levdata)
            );
          }
        }

        Vector2 rotatecentre1 = newspawnpoint.Centre;
        // The bats fly toward the spawn centre, but the player flies to Pos, its top-left corner.
        Vector2 rotatecentre = newspawnpoint.Pos; // Rotate into play.Pos after flying to newpos

        Curve height, xDiff;
        Bat.BatPath(play.Centre, rotatecentre1, out height, out xDiff);
        for (int i = 0; i < 16; i++)
        {
          Bat b = new Bat(height, xDiff, levdata);
          objects.Add(b);
        }

        play.FlyToPos(rotatecentre);
      }
      else // Network version
      {
        if(MultiplayerService.liveMultiPlayer && MultiplayerService.AmITheHost() && !MultiplayerService.hostSentHeadToHeadWon)
        {
          // The NetworkScore in the player is the score so it is not shown locally, so we briefly swap it.
          play.Score = MultiplayerService.clientScore;
          int numberOfGemsToLaunch = play.LosePoints();
          MultiplayerService.clientScore = play.Score;
          MultiplayerMessages.SendLaunchGemBurst(numberOfGemsToLaunch, gameObjects, play.TopCentre, levdata);
        }

        // The remote position is a top-left corner, so the local centre offset is added to get the
        // matching centre for the bat path.
        Vector2 rotatecentre1 = play.NetworkFlyToPos + (play.Centre - play.Pos);
        Vector2 rotatecentre = play.NetworkFlyToPos; // Rotate into play.Pos after flying to newpos

        Curve height, xDiff;
        Bat.BatPath(play.Centre, rotatecentre1, out height, out xDiff);
        for (int i = 0; i < 16; i++)
        {
          Bat b = new Bat(height, xDiff, levdata);
          objects.Add(b);
        }

        play.FlyToPos(rotatecentre);
      }

      if (!networkDeathMessage && MultiplayerService.liveMultiPlayer)
      {
        // Only deaths found on this machine are sent out; relaying a received death would echo it
        // back.
        MultiplayerMessages.SendPlayerDeath(play);
      }

    }


    // Return new place for player to spawn from
    Player FindNewPlayer()
    {
      // A spawn point qualifies only if it faces up and no current player overlaps it.
      List<Player> possible=new List<Player>();
      foreach (Player play in this.sourceplayers)
      {
        bool allowed = true;
        // Goes upwards
        if (play.Up != Direction.Up)
          allowed = false;

        // Hit test with other players
        foreach (Player play2 in this.players)
        {
          if (play2.Hit(play))
            allowed = false;
        }

        if (allowed)
          possible.Add(play);
      }

      if (possible.Count == 0)
        return null;
      int newpos = Global.rnd.Next(possible.Count);
      return possible[newpos];
    }
  }
}
