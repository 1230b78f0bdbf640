/*
 * Runs a timed two-player match on the head-to-head map. The constructor sets a three-minute
 * countdown, removes wasps and spiders and spawns both players. In live multiplayer the host and
 * client send StartGame messages until both sides are ready. The host then sends the time left
 * each frame and decides the winner, while the client waits for the host's win flag and takes the
 * scores from MultiplayerService. Once a winner is known a WinnerLogo is added, gamewonend counts
 * down, and LevelWon then reports Completed. DrawOverlay shows each player's head, shield and
 * score.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Level_HeadToHead : Level_HeadToHeadJam
  {
    /// <summary>
    /// Set once a winner is chosen; it stops a second WinnerLogo from being added or the result
    /// from being saved twice.
    /// </summary>
    bool headtoheadwon = false;

    /// <summary>
    /// Frames the winner stays on screen after the match ends; LevelWon returns Completed only once
    /// this reaches 0.
    /// </summary>
    int gamewonend = 128;

    /// <summary>
    /// Set only in live multiplayer; it clears once the other side reports ready.
    /// </summary>
    bool waitingforplayers;
    int waitcycle = 0;

    public Level_HeadToHead(int level, Level.StartInfo info)
      : base(level, info)
    {
      Global.twoplayer = true;

      if (MultiplayerService.liveMultiPlayer)
      {
        waitingforplayers = true;
        MultiplayerService.waitingForPlayersTimeOut = 0;
      }

      this.flags |= Flags.TimeDown;
      this.timelimit = new TimeSpan(0, 3, 0);
      this.pausemenutype = PauseMenu.Type.Normal;

      // Remove the wasps and other nasties
      GameObjects go = GetObjectsClass();
      // RemoveAt followed by i-- keeps the index on the object that moved into slot i.
      for (int i = 0; i < objects.Count; i++)
      {
        GameObject o = objects[i];
        if (o is Wasp)
          objects.RemoveAt(i--);
        if (o is Spider)
          objects.RemoveAt(i--);
      }
      
      HeadToHeadInit();

      this.players[0].PlayerImage = Global.playchars[0];
      this.players[1].PlayerImage = Global.playchars[1];

      this.SaveMatchResultAndSendToLeaderboard(false, false, false, true);

    }


    protected override Level.LevelWonType LevelWon()
    {
      if (gamewonend == 0)
      {
        if (MultiplayerService.liveMultiPlayer)
        {
          MultiplayerService.BackToLobby();
        }

        return Level.LevelWonType.Completed;
      }

      return base.LevelWon();
    }

    protected override Level.UpdateAction UpdateInternal()
    {

      // Starts true; the client sets it false, so only the host or a local game decides the winner
      // from its own scores.
      bool gamewon=true;
      TimeSpan timeleft = GetTimeLeft();



      if (MultiplayerService.liveMultiPlayer)
      {
        if (MultiplayerService.AmITheHost())
        {

          // The host stops waiting once the other side has loaded and sent a position. Until then,
          // if the other side has loaded but sent no position, StartGame is sent again every
          // frame.
          if (MultiplayerService.otherPlayerLevelLoadedAndReadyToPlay && MultiplayerService.otherPlayerSentPosition)
          {
            waitingforplayers = false;
          }

          if (waitingforplayers)
          {
            if (MultiplayerService.otherPlayerLevelLoadedAndReadyToPlay && !MultiplayerService.otherPlayerSentPosition)
            {
              MultiplayerMessages.InGameStatusSend(MultiplayerMessages.InGameMessages.StartGame, 0, 0);
            }

          }
          else
          {
            // Once play has started, the host sends the remaining minutes and seconds every frame.
            MultiplayerMessages.InGameStatusSend(MultiplayerMessages.InGameMessages.Scores, timeleft.Minutes, timeleft.Seconds);
          }
        }
        else
        {
          gamewon = false;

          if (MultiplayerService.otherPlayerLevelLoadedAndReadyToPlay)
          {
            waitingforplayers = false;
          }

          if (waitingforplayers)
          {
            MultiplayerMessages.InGameStatusSend(MultiplayerMessages.InGameMessages.StartGame, 0, 0);
          }

          // The client takes the result from the scores the host reported; with equal scores
          // player1won is false, so the second player's logo is shown.
          if (MultiplayerService.hostSentHeadToHeadWon && !headtoheadwon)
          {
            headtoheadwon = true;

            bool player1won = MultiplayerService.hostScore > MultiplayerService.clientScore;

            this.SaveMatchResultAndSendToLeaderboard(player1won, false, false, false);

            if (player1won)
            {
              objects.Add(new WinnerLogo(0, levdata));
            }
            else
            {
              objects.Add(new WinnerLogo(1, levdata));
            }

          }

        }
      }

      if (!MultiplayerService.liveMatch)
      {
        this.LaunchTutorial(SaveGame.Tutorial.HeadToHead, false, false);
      }

      // A winner is declared only when the time has run out and the scores differ. At 12 to 12
      // with no time left, the match goes on until one player pulls ahead.
      if (gamewon && headtoheadwon == false)
      {
        bool player1won = players[0].Score > players[1].Score;
        bool player2won = players[0].Score < players[1].Score;

        if (timeleft.TotalMilliseconds == 0 &&
             (player1won || player2won))
        {
          headtoheadwon = true;

          this.SaveMatchResultAndSendToLeaderboard(player1won, false, false, false);

          if (player1won)
          {
            objects.Add(new WinnerLogo(0, levdata));
          }
          else
          {
            objects.Add(new WinnerLogo(1, levdata));
          }


          if (MultiplayerService.liveMultiPlayer && MultiplayerService.AmITheHost())
          {
            // The host stores the final scores in the shared service fields before it sends
            // GameWon.
            MultiplayerService.hostScore = players[0].Score;
            MultiplayerService.clientScore = players[1].Score;

            MultiplayerMessages.InGameStatusSend(MultiplayerMessages.InGameMessages.GameWon, 0, 0);
          }

        }

      }

      // During the countdown the host sends GameWon again every frame.
      if (headtoheadwon && gamewonend > 0)
      {
        gamewonend--;
        if (MultiplayerService.liveMultiPlayer && MultiplayerService.AmITheHost())
        {
          MultiplayerMessages.InGameStatusSend(MultiplayerMessages.InGameMessages.GameWon, 0, 0);
        }


      }


      return base.UpdateInternal();
    }

    protected override void DrawOverlay()
    {
      // Scores
      batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
      // Player 0 is drawn 400 pixels left of centre and unflipped; player 1 is drawn 400 pixels
      // right of centre and mirrored.
      for (int i = 0; i < 2; i++)
      {
        SpriteEffects effects;
        if (i == 0)
          effects = SpriteEffects.None;
        else
          effects = SpriteEffects.FlipHorizontally;

        Vector2 drawpos = new Vector2(Global.screenWidth / 2, 80);
        if (i == 0) drawpos.X -= 400; else drawpos.X += 400;

        // The fixed head image is drawn first and the chosen character's head goes on top of it,
        // both anchored at their top-middle.
        ShugTex tex = GfxMenu.menuheads[5];
        Vector2 centre = new Vector2(tex.Width / 2, 0);
        tex.Draw(batch, drawpos, Color.White, 0, centre, 1f, effects, 0);

        tex = GfxMenu.menuheads[Global.playchars[i]];
        tex.Draw(batch, drawpos, Color.White, 0, centre, 1f, effects, 0);

        // Shield
        Vector2 tinypos=drawpos;
        // The shield offset is mirrored for the second player, 44 pixels to the outer side of the
        // head.
        if (i == 0) tinypos+=new Vector2(44,68);
        else tinypos+=new Vector2(-44,68);

        tex = GfxMain.charsel_shields[i];
        centre = new Vector2(tex.Width / 2, tex.Height / 2);
        tex.Draw(batch, tinypos, Color.White, 0, centre, 1f, SpriteEffects.None, 0);

        if (i == 0) drawpos += new Vector2(0, 224);
        else drawpos += new Vector2(0, 224);

        // The format pads the score to four digits, so 37 becomes "0037", drawn 224 pixels below
        // the head and centred on its x position.
        string text = players[i].Score.ToString("0000");
        Vector2 textsize=Global.gamefont.MeasureString(text);
        TextMan.DrawText
        (
          batch,
          drawpos, text, Global.shuggygreen, 1, 0,
          TextMan.DrawFlags.HorCentre,
          false
        );

     

      }

      // The text is centred using the size of the bare string, so the dots added after measuring
      // (one per 32 counts of waitcycle) extend to the right.
      if (waitingforplayers)
      {
         string text = TextMan.GetString("WAITING");
         Vector2 textsize=Global.gamefont.MeasureString(text);
          for (int i = 0; i < waitcycle/32; i++)
         {
           text += '.';
         }
         Vector2 pos = Global.CentreScreen();
         pos -= (textsize / 2);
         batch.DrawString(Global.gamefont, text, pos, Global.shuggygreen);
      }

      // The batch is closed before the base overlay is drawn.
      batch.End();

      base.DrawOverlay();
    }

  }
}
