/*
 * Holds one level's description: theme, ability flags, picture, three times and best time. These
 * are read from level data, and Save writes the stored fields back in the same order and widths.
 * The class also draws the level as a plate that slides on screen. Init places the plate off
 * screen, SetTargetPos picks where it should go, and each Update eases it closer, returning true
 * on arrival. Draw shows the title, then either a time or the wrapped description, the action and
 * level pictures, and a continue banner when no time is shown.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace Shuggy
{
    class LevelInfo
    {
        /// <summary>
        /// Defaults to empty; Draw skips the whole plate only when the title is null.
        /// </summary>
        public string title = "";
        public string longdesc = "";
        public int level;

        public int gfxtheme;

        public Flags flags;

        /// <summary>
        /// Bit values, so several abilities can be combined in one level.
        /// </summary>
        public enum Flags
        {
            None = 0,
            FastForward = 1,
            TimeSlip = 2,
            SuperJump = 4,
            MegaJump = 8,
            PowerJump = 0x10,
            Teleport = 0x20,
            Rotate = 0x40,
            FlickBlock = 0x80,
            Pickup = 0x100,
            CycleShug = 0x200,
            Swinging = 0x400,
        }

        public Image image;

        public enum Image
        {
            Wasp,
            Friends,
            Goblin,
            Mozzy,
            Cards,
            Block,
            FloatJump,
            Lava,
            MegaJump,
            Multiple,
            Rotate,
            Scaling,
            Zombie,
            Shmoo,
            SpikeBall,
            SpikeyDude,
            Teleport,
            TimeSlip,
            Shuggy,
            /// <summary>
            /// Placed after the last picture, so its value equals the number of pictures.
            /// </summary>
            Count
        }

        public uint[] times = new uint[3];

        /// <summary>
        /// Null, or a zero-tick value, means no best time is shown.
        /// </summary>
        public TimeSpan? besttime = null;

        static Vector2 LEVEL_IMG_POS = new Vector2(-283, -68);
        static Vector2 ACTION_IMG_POS = new Vector2(190, -68);
        static Vector2 LEVEL_IMG_BIG_POS = new Vector2(-283, -96);
        static Vector2 ACTION_IMG_BIG_POS = new Vector2(190, -96);

        static Vector2 BANNER_POS = new Vector2(0, 160);

        static float TITLE_WIDTH = 300;
        static float DESC_WIDTH = 400;
        static float DESC_SCALE = 0.7f;
        static float PLATE_HEIGHT = 340;
        
        /// <summary>
        /// A single batch shared by all instances, created when the class is first used, so the
        /// graphics device must exist by then.
        /// </summary>
        static SpriteBatch batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        
        public LevelInfo()
        {
        }

        /// <summary>
        /// Fields are read in a fixed order: theme, flags, picture, then three times. A null label
        /// leaves the title and description empty; level 7 looks up the label followed by
        /// LEVEL_007_TITLE and LEVEL_007_DESC.
        /// </summary>
        public LevelInfo(LevelReader reader, string label, int level, bool big)
        {
            this.level = level;
            this.big = big;

            gfxtheme = reader.ReadInt32();

            if (label != null)
            {
                label = label + "LEVEL_" + level.ToString("000");
                title = TextMan.GetString(label + "_TITLE");
                longdesc = TextMan.GetString(label + "_DESC");
            }

            flags = (Flags)reader.ReadUInt32();
            image = (Image)reader.ReadUInt32();

            for (int i = 0; i < 3; i++)
            {
                times[i] = reader.ReadUInt32();
            }

            // Starts the plate below the screen, so it slides up once a target is set.
            Init(true);
        }

        // this is for de-/serialising into game progress area
        public void Save(System.IO.BinaryWriter writer)
        {
            // Same order and widths as the constructor reads: a 32-bit theme, then 32-bit unsigned
            // flags, picture and times.
            writer.Write(gfxtheme);
            writer.Write((UInt32)flags);
            writer.Write((UInt32)image);
            for (int i = 0; i < 3; i++)
            {
                writer.Write(times[i]);
            }
        }

        /// <summary>
        /// Picks the larger plate texture, a title raised by 30 rather than 16, a time lowered by
        /// 8, and the higher picture positions.
        /// </summary>
        private bool big;
        private float position;
        private float targetpos;

        public void Init(bool below)
        {
            // Position and target are set together, so the plate stays still until SetTargetPos is
            // called.
            if (below)
            {
                position = Global.screenHeight * 2;
                targetpos = Global.screenHeight * 2;
            }
            else
            {
                position = -Global.screenHeight;
                targetpos = -Global.screenHeight;
            }
        }

        public enum PlateOrigin
        {
            Top,
            Centre,
            Bottom,
        };

        /// <summary>
        /// The target is the plate's centre. With PLATE_HEIGHT 340, SetTargetPos(100, Top) puts the
        /// centre at 270, and Bottom would put it at −70.
        /// </summary>
        public void SetTargetPos(float target, PlateOrigin origin)
        {
            targetpos = target;
            if (origin == PlateOrigin.Top)
                targetpos += PLATE_HEIGHT / 2;
            if (origin == PlateOrigin.Bottom)
                targetpos -= PLATE_HEIGHT / 2;
        }

        public int Action
        {
            get
            {
                // Later checks override earlier ones, so the highest listed flag wins:
                // FastForward|Rotate gives 3. TimeSlip and the jump flags have no effect, and no
                // listed flag gives 0. The result indexes the action pictures.
                int act = 0;

                if ((flags & Flags.FastForward) != 0)
                    act = 1;
                if ((flags & Flags.Teleport) != 0)
                    act = 2;
                if ((flags & Flags.Rotate) != 0)
                    act = 3;
                if ((flags & Flags.FlickBlock) != 0)
                    act = 4;
                if ((flags & Flags.Pickup) != 0)
                    act = 5;
                if ((flags & Flags.CycleShug) != 0)
                    act = 6;
                if ((flags & Flags.Swinging) != 0)
                    act = 7;

                return act;
            }
        }

        public bool Update()
        {
            // Moves 20% of the remaining distance each call, for example 180 of a 900 gap. The
            // target is only approached, so arrival is reported once the gap is under 1.
            position += (targetpos - position) * 0.2f;

            return Math.Abs(position - targetpos) < 1;
        }

        public void Draw(TimeSpan? challengetime = null)
        {
            Vector2 basepos = new Vector2(Global.screenWidth/2, position);

            if (title == null)
                return;

            batch.Begin(SpriteSortMode.Deferred,BlendState.NonPremultiplied);

            float titleoffset;
            float titlescale;

            if (big)
            {
                // Plates are drawn centred on basepos.
                Vector2 platesize = GfxMain.bigplatetex[0].Size;
                GfxMain.bigplatetex[0].Draw(batch, basepos - platesize / 2, Color.White);
                titleoffset = 30;
            }
            else
            {
                Vector2 platesize = GfxMain.platetex[0].Size;
                GfxMain.platetex[0].Draw(batch, basepos - platesize / 2, Color.White);
                titleoffset = 16;
            }

            Vector2 titlepos = new Vector2(basepos.X,basepos.Y - titleoffset);
            Vector2 titlesize = Global.gamefont.MeasureString(title);

            // Titles wider than 300 are scaled down to fit; a 450-wide title is drawn at two
            // thirds size, centred through its half-size origin.
            if (titlesize.X > TITLE_WIDTH)
                titlescale = TITLE_WIDTH / titlesize.X;
            else
                titlescale = 1;

            batch.DrawString(
                Global.gamefont,
                title,
                titlepos,
                Color.Black,
                0,
                titlesize/2,
                titlescale,
                SpriteEffects.None,
                0);

            TimeSpan? showttime=null;

            // A challenge time takes priority over the best time.
            if (challengetime != null)
                showttime = challengetime;
            else if (besttime != null)
                if (besttime.Value.Ticks!=0)
                    showttime = besttime;

            if (showttime!=null)
            {
                Vector2 timepos = new Vector2(basepos.X, basepos.Y);
                if (big)
                    timepos.Y += 8;
                TextMan.DrawTime(batch, timepos, showttime, Color.Black, TextMan.DrawFlags.HorCentre);
            }
            else
                DrawDescription(batch);

            Vector2 actpos, imgpos;

            if (!big)
            {
                actpos = basepos + ACTION_IMG_POS;
                imgpos = basepos + LEVEL_IMG_POS;
            }
            else
            {
                actpos = basepos + ACTION_IMG_BIG_POS;
                imgpos = basepos + LEVEL_IMG_BIG_POS;
            }

            // The action value and the picture enum index directly into their texture arrays.
            GfxMain.actionimgs[Action].Draw(batch, actpos, Color.White);
            GfxMain.startimgs[(int)image].Draw(batch, imgpos, Color.White);

            // The batch is ended before the banner, which DemoScene draws without this batch.
            batch.End();

            if (showttime==null)
            {
                Vector2 bannerpos = basepos + BANNER_POS;
                DemoScene.DrawIconOnBanner(5, TextMan.GetString("CONTINUE"), bannerpos, true, DemoScene.BannerType.Normal);
            }
        }

        /// <summary>
        /// Makes two passes over the text: the first counts lines so the block can be centred
        /// vertically around 80 below the plate centre, and the second draws each line.
        /// </summary>
        private void DrawDescription(SpriteBatch batch)
        {            
            // Lines are spaced 42 × 0.7 = 29.4 apart.
            const float lineheight = 42;

            Vector2 basepos = new Vector2(Global.screenWidth/2, position);
            Vector2 platesize = GfxMain.platetex[0].Size;

            int cliplen;
            int offset = 0;
            int lines = 0;

            do
            {
                // FitText is treated as returning the length that fits, or −1 when the rest fits.
                // Adding 1 skips the break character.
                cliplen = Global.FitText(longdesc.Substring(offset), DESC_SCALE, DESC_WIDTH);
                lines++;
                offset += cliplen + 1;
            }
            while (cliplen != -1);

            float basey = basepos.Y + 80;
            // With three lines the first is centred 3 × 29.4 / 2 = 44.1 above basey.
            float dsy = basey - lines * lineheight * DESC_SCALE / 2;
            Vector2 descpos = new Vector2(basepos.X, dsy);

            offset = 0;
            string section;

            do
            {
                section = "";

                cliplen = Global.FitText(longdesc.Substring(offset), DESC_SCALE, DESC_WIDTH);
                if (cliplen != -1)
                    section = longdesc.Substring(offset, cliplen);
                else
                    section = longdesc.Substring(offset);

                Vector2 sectsize = Global.gamefont.MeasureString(section);

                batch.DrawString(
                    Global.gamefont,
                    section,
                    descpos,
                    Color.Black,
                    0,
                    sectsize / 2,
                    DESC_SCALE,
                    SpriteEffects.None,
                    0);

                // On the last pass cliplen is −1, so offset is unchanged and the loop ends.
                offset += cliplen + 1;

                descpos.Y += lineheight * DESC_SCALE;
            }
            while (cliplen != -1);   
        }
    }
}
