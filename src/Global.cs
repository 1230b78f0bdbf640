using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Process-wide state, constants and maths helpers. Angles are in radians, measured clockwise
    /// from straight up with y pointing down the screen (as sprites turn), so AngleDistToVector(0, d)
    /// points up and PiOver2 points right.
    /// </summary>
    static class Global
    {
        public enum CHARACTERS
        {
            Shuggy,
            Grebly,
            Char2,
            Char3,
            Char4
        }

        // One turn of the time-slip clock lasts 10 seconds; the warning sounds 2 seconds before.
        public const int TIMESLIP_LENGTH = 600;
        public const int TIMESLIP_MAX = 4;
        public const int TIMESLIP_WARN = 120;

        // Files 0000 to count-1 exist in maps\main and maps\coop.
        public const int QUEST_LEVEL_COUNT = 151;
        public const int COOP_LEVEL_COUNT = 53;

        public static Random rnd = new Random();
        public static GraphicsDeviceManager graphics;
        public static SoundMan soundman;
        public static SpriteFont gamefont;
        public static KeyWon keywon;
        public static int screenWidth = 1280;
        public static int screenHeight = 720;
        public static Matrix screenScale = Matrix.Identity;
        public static int ticker;
        public static TimeSpan elapseTime = TimeSpan.FromTicks(166667);
        public static bool appactive = true;
        public static bool twoplayer;

        // Character chosen by each player, indexed by player (also PlayerType.Host/Client).
        public static int[] playchars = new int[] { (int)CHARACTERS.Shuggy, (int)CHARACTERS.Grebly };

        public static Color shuggygreen = new Color(120, 220, 40);
        public static Color[] PLAYER_COLORS = new Color[] { new Color(120, 220, 40), new Color(240, 120, 40), new Color(80, 140, 255), new Color(240, 220, 60), new Color(220, 80, 220) };

        // Per area (graphics set 0 to 4): hue for glowing text, colour, and the keys needed to open
        // the area's big door in quest and co-op. Areas open in the order 0, 4, 2, 3, 1 (the boss
        // each door waits for, BigMapDoor.DoorActivated), so the key counts rise in that order:
        // every level of the areas before.
        public static float[] AREA_HUES = new float[] { 100f, 30f, 200f, 270f, 0f };
        public static Color[] AREA_COLORS = new Color[] { new Color(120, 220, 40), new Color(240, 160, 40), new Color(80, 160, 255), new Color(180, 100, 255), new Color(255, 60, 40) };
        public static int[] AREA_STARS_QUEST = new int[] { 0, 80, 31, 63, 20 };
        public static int[] AREA_STARS_COOP = new int[] { 0, 28, 14, 21, 7 };

        /// <summary>
        /// The licence state comes from the gamer services: trial until the game is bought.
        /// Setting it can only put the game back into trial.
        /// </summary>
        public static bool Trial
        {
            get { return Guide.IsTrialMode; }
            set { if (value) Guide.SimulateTrialMode = true; }
        }

        public static bool GuideVisible
        {
            get { return Guide.IsVisible; }
        }

        public static Vector2 CentreScreen()
        {
            return new Vector2(screenWidth / 2, screenHeight / 2);
        }

        public static float RndFloat()
        {
            return (float)rnd.NextDouble();
        }

        /// <summary>
        /// Moves value towards zero by amount without passing it.
        /// </summary>
        public static float TendToZero(float value, float amount)
        {
            if (value > amount)
            {
                return value - amount;
            }
            if (value < -amount)
            {
                return value + amount;
            }
            return 0;
        }

        public static Vector2 AngleDistToVector(float angle, float dist)
        {
            return new Vector2((float)Math.Sin(angle) * dist, -(float)Math.Cos(angle) * dist);
        }

        /// <summary>
        /// AngleDistToVector with y flipped: the angle measured anticlockwise from straight down. A
        /// clock hand at angle a points along AngleDistToVector2(-a, d), as its art hangs from the
        /// pivot (origin 24,24) turned by a.
        /// </summary>
        public static Vector2 AngleDistToVector2(float angle, float dist)
        {
            return new Vector2((float)Math.Sin(angle) * dist, (float)Math.Cos(angle) * dist);
        }

        public static float VectorToAngle(Vector2 v)
        {
            return AngleInRange((float)Math.Atan2(v.X, -v.Y));
        }

        public static float VectorToDist(Vector2 v)
        {
            return v.Length();
        }

        /// <summary>
        /// Wraps an angle into 0 to 2 pi.
        /// </summary>
        public static float AngleInRange(float angle)
        {
            angle %= MathHelper.TwoPi;
            if (angle < 0)
            {
                angle += MathHelper.TwoPi;
            }
            return angle;
        }

        /// <summary>
        /// True if a is less than half a turn clockwise of b.
        /// </summary>
        public static bool AngleGT(float a, float b)
        {
            float diff = AngleInRange(a - b);
            return diff > 0 && diff < MathHelper.Pi;
        }

        public static bool AngleLT(float a, float b)
        {
            return AngleGT(b, a);
        }

        public static float AngleFromDirn(Direction dirn)
        {
            switch (dirn)
            {
                case Direction.Right: return MathHelper.PiOver2;
                case Direction.Down: return MathHelper.Pi;
                case Direction.Left: return -MathHelper.PiOver2;
            }
            return 0;
        }

        public static Direction Opposite(Direction dirn)
        {
            switch (dirn)
            {
                case Direction.Up: return Direction.Down;
                case Direction.Down: return Direction.Up;
                case Direction.Left: return Direction.Right;
                case Direction.Right: return Direction.Left;
            }
            return Direction.None;
        }

        /// <summary>
        /// h in degrees (0 to 360), s and v 0 to 1.
        /// </summary>
        public static Color HSVtoColor(float h, float s, float v)
        {
            h = ((h % 360f) + 360f) % 360f / 60f;
            int i = (int)h;
            float f = h - i;
            float p = v * (1 - s);
            float q = v * (1 - s * f);
            float t = v * (1 - s * (1 - f));
            switch (i)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
            }
            return new Color(v, p, q);
        }

        /// <summary>
        /// Acceleration per frame that takes speed to endspeed over dist.
        /// </summary>
        public static float CalcAccel(float speed, float endspeed, float dist)
        {
            return (endspeed * endspeed - speed * speed) / (2 * dist);
        }

        /// <summary>
        /// Frames taken to go from speed to endspeed at accel.
        /// </summary>
        public static float CalcTime(float speed, float endspeed, float accel)
        {
            return (endspeed - speed) / accel;
        }

        /// <summary>
        /// Velocity that jumps from one point to another under gravity, peaking height above the
        /// higher of the two.
        /// </summary>
        public static void JumpTo(Vector2 from, Vector2 to, float gravity, float height, out float vx, out float vy)
        {
            float peak = Math.Min(from.Y, to.Y) - height;
            float up = (float)Math.Sqrt(2 * gravity * (from.Y - peak));
            float down = (float)Math.Sqrt(2 * gravity * (to.Y - peak));
            float time = (up + down) / gravity;
            vy = -up;
            vx = (to.X - from.X) / time;
        }

        /// <summary>
        /// Number of characters of text that fit in width at scale, breaking at a space, or -1 if
        /// the whole text fits.
        /// </summary>
        public static int FitText(string text, float scale, float width)
        {
            if (gamefont.MeasureString(text).X * scale <= width)
            {
                return -1;
            }
            int fit = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (gamefont.MeasureString(text.Substring(0, i)).X * scale > width)
                {
                    break;
                }
                if (i == text.Length || text[i] == ' ')
                {
                    fit = i;
                }
            }
            return fit;
        }

        public static Texture2D TextureSection(RenderTarget2D target, Rectangle rect)
        {
            Color[] data = new Color[rect.Width * rect.Height];
            target.GetData(0, rect, data, 0, data.Length);
            Texture2D tex = new Texture2D(graphics.GraphicsDevice, rect.Width, rect.Height);
            tex.SetData(data);
            return tex;
        }

        public static Texture2D DuplicateTexture(Texture2D tex)
        {
            return TextureSection((RenderTarget2D)tex, tex.Bounds);
        }
    }

    /// <summary>
    /// Float comparisons with a small tolerance.
    /// </summary>
    static class FltCmp
    {
        const float EPSILON = 0.0001f;

        public static bool EQ(float a, float b) { return Math.Abs(a - b) < EPSILON; }
        public static bool NE(float a, float b) { return !EQ(a, b); }
        public static bool GT(float a, float b) { return a > b + EPSILON; }
        public static bool GE(float a, float b) { return a > b - EPSILON; }
        public static bool LT(float a, float b) { return a < b - EPSILON; }
        public static bool LE(float a, float b) { return a < b + EPSILON; }
    }

    /// <summary>
    /// Shown as v1.05 for major 1, minor 5.
    /// </summary>
    static class VersionInfo
    {
        public const int MajorVersion = 1;
        public const int MinorVersion = 0;
    }

    enum PlayerType
    {
        Host,
        Client
    }
}
