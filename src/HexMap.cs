using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Challenge mode: a grid of levels both players have seen, taken in turns. The player whose
    /// turn it is picks a hex and plays its level with their lives and time limit; a win captures
    /// it (with recapture on, a faster win also takes the other player's hex). Once every hex is
    /// held, the player holding most wins.
    /// </summary>
    class HexMap : GameScene
    {
        /// <summary>
        /// Enough completed levels for the smallest grid, 4 by 4.
        /// </summary>
        public const int LEVELS_NEEDED = 16;

        public class PlayInfo
        {
            public int lives = 1;
            /// <summary>
            /// 0 to 2 picks the level's time limit, LevelInfo.times[time], in seconds (0 is none).
            /// </summary>
            public int time;
        }

        MapStore.Map map;
        int gridsize;
        PlayInfo[] info;
        bool recapture;
        int turn;
        Point[] cursor = new Point[2];
        Level level;
        /// <summary>
        /// -1 while playing, else the winning player, or 2 for a draw.
        /// </summary>
        int winner = -1;
        SpriteBatch batch;

        public HexMap(int gridsize, PlayInfo[] info, bool recapture)
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            this.gridsize = gridsize;
            this.info = info;
            this.recapture = recapture;
            // Null when too few levels are done for this grid size; Update then leaves.
            map = MapStore.CreateRandomMap(savegame0, gridsize, Level_QuestMap.QuestInfo);
        }

        public override Result Update()
        {
            if (UpdateBase()) return null;

            if (map == null || Input.GameKeyUp(0, Input.GameKey.Back, true))
                return new Result(Result.Value.Back, Result.Transition.CircleIn);
            if (winner >= 0)
            {
                if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true))
                    return new Result(Result.Value.Back, Result.Transition.CircleIn);
                return null;
            }

            Direction dirn = Input.MenuDirn(false, turn, true);
            if (dirn == Direction.Left) cursor[turn].X = Math.Max(0, cursor[turn].X - 1);
            if (dirn == Direction.Right) cursor[turn].X = Math.Min(gridsize - 1, cursor[turn].X + 1);
            if (dirn == Direction.Up) cursor[turn].Y = Math.Max(0, cursor[turn].Y - 1);
            if (dirn == Direction.Down) cursor[turn].Y = Math.Min(gridsize - 1, cursor[turn].Y + 1);

            if (Input.GameKeyUp(turn, Input.GameKey.MenuSelect, true))
            {
                int owner = map.captured[cursor[turn].Y, cursor[turn].X];
                if (owner < 0 || (recapture && owner != turn))
                {
                    int lev = map.GetLevel(cursor[turn].X, cursor[turn].Y);
                    Level_Normal next = new Level_Normal(lev, null, Level_Regular.RegFlags.NoKeyWin, turn);
                    Level_Normal.SetLives(turn, info[turn].lives);
                    uint limit = Level_QuestMap.QuestInfo[lev].times[info[turn].time];
                    if (limit > 0)
                        next.SetTimeLimit(TimeSpan.FromSeconds(limit), true);
                    level = next;
                    return new Result(next, Result.Transition.CircleOut);
                }
            }
            return null;
        }

        public override Result BackToYou()
        {
            int x = cursor[turn].X;
            int y = cursor[turn].Y;
            TimeSpan time = level.GetTimeTaken();
            // A held hex changes hands only for a faster win.
            if (level.result == Level.UpdateAction.Won && (map.captured[y, x] < 0 || time < map.besttimes[y, x]))
                map.Completed(level.levelnumber, turn, time);
            level = null;
            turn = 1 - turn;

            int[] count = Count();
            if (count[0] + count[1] == gridsize * gridsize)
                winner = count[0] == count[1] ? 2 : (count[0] > count[1] ? 0 : 1);
            return null;
        }

        int[] Count()
        {
            int[] count = new int[2];
            foreach (int owner in map.captured)
                if (owner >= 0)
                    count[owner]++;
            return count;
        }

        /// <summary>
        /// Odd columns sit half a hex lower; the grid is centred on the screen.
        /// </summary>
        Vector2 HexPos(int x, int y)
        {
            ShugTex hex = GfxMain.HexMap.hexbacks[0];
            Vector2 step = new Vector2(hex.Width * 0.75f, hex.Height);
            Vector2 pos = Global.CentreScreen() + new Vector2(x - (gridsize - 1) / 2f, y - (gridsize - 1) / 2f) * step;
            if ((x & 1) != 0)
                pos.Y += step.Y / 2;
            return pos;
        }

        public override bool Draw(out Texture2D target)
        {
            RenderTarget2D prepare = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            Global.graphics.GraphicsDevice.SetRenderTarget(prepare);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            batch.Draw(GfxMain.HexMap.mapbg, Vector2.Zero, Color.White);
            if (map != null)
            {
                // Captured hexes show their owner's character colour.
                for (int y = 0; y < gridsize; y++)
                    for (int x = 0; x < gridsize; x++)
                    {
                        int owner = map.captured[y, x];
                        ShugTex hex = owner < 0 ? GfxMain.HexMap.hexbacks[0] : GfxMain.HexMap.capturedtiles[Global.playchars[owner]];
                        hex.Draw(batch, HexPos(x, y), Color.White, 0, hex.Centre);
                    }

                Texture2D mark = GfxMain.HexMap.playermarktex;
                if (winner < 0)
                    batch.Draw(mark, HexPos(cursor[turn].X, cursor[turn].Y) - new Vector2(mark.Width, mark.Height) / 2, Color.White);

                // Each player's head and hex count at the sides; the winners' heads also centre screen.
                int[] count = Count();
                for (int p = 0; p < 2; p++)
                {
                    ShugTex head = GfxMain.challengechars[Global.playchars[p]];
                    Vector2 pos = new Vector2(p == 0 ? 128 : Global.screenWidth - 128, 160);
                    Color col = (p == turn || winner >= 0) ? Color.White : Color.Gray;
                    head.Draw(batch, pos, col, 0, head.Centre);
                    TextMan.DrawText(batch, pos + new Vector2(0, head.Height / 2 + 16), count[p].ToString(), Color.White, 1, 0, TextMan.DrawFlags.HorCentre, true);
                    if (winner == p || winner == 2)
                        head.Draw(batch, Global.CentreScreen() + new Vector2(winner == 2 ? (p * 2 - 1) * head.Width : 0, 0), Color.White, 0, head.Centre, 2);
                }
            }
            batch.End();

            if (winner >= 0)
                DemoScene.DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), Global.CentreScreen() + new Vector2(0, 304), true);
            DrawBase();

            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            target = prepare;
            return true;
        }
    }
}
