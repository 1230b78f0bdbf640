/*
 * Builds a tutorial panel and animates it as a flat, textured quad in 3D space. The constructor
 * calls CreateTutorial. That method picks a layout method for the chosen tutorial, then renders
 * the text, sprites and button banners into one offscreen target and copies the result into a
 * texture. It then renders the tiled border into the same target and copies that out too. Update
 * swings the panel's three rotation angles towards zero like a damped spring, takes page and close
 * input once the panel has settled, and spins it away after dismissal. Draw renders the border,
 * the text and an optional video as separate quads held in static vertex buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Shuggy
//---===---
{
    class HelpBox
    //---===---
    {
        /// <summary>
        /// Edge length of one border tile. CreateBorder finds the right column and bottom row only
        /// when width and height are exact multiples of it, and every size set by the Create_
        /// methods is one.
        /// </summary>
        const int BORDER_SIZE = 64;
        /// <summary>
        /// Text blocks start at x = 64, so wrapping at width - BACKGROUND_SIZE leaves a 64-pixel
        /// margin on each side. For example, a 768-wide box gives a 640 wrap width.
        /// </summary>
        const int BACKGROUND_SIZE = 128;
        /// <summary>
        /// Text is drawn at this scale, so TextBlock wraps at maxwidth / TEXT_SCALE in unscaled
        /// units so that the scaled lines fit maxwidth. For example, 352 / 0.8 = 440.
        /// </summary>
        const float TEXT_SCALE = 0.8f;
        const float BORDER_CUT = 0.45f;
        /// <summary>
        /// Vertical step between lines of non-centred text. It is also used as a sprite origin
        /// offset and for the German layout shift.
        /// </summary>
        const float LINE_SPACE = 32;
        /// <summary>
        /// Cap on positive spin speed while the spring pulls a negative angle back up. The matching
        /// negative cap is the literal -0.1 in Update.
        /// </summary>
        const float ROT_MAX = 0.1f;
        const float STEP_SCALE = 1.0f;
        /// <summary>
        /// Spring strength: each frame, speed changes by angle times this value. For example, yrot
        /// 1.3 gives -0.0065.
        /// </summary>
        const float PULL_SPEED = 0.005f;
        /// <summary>
        /// Damping: each update removes 6% of each axis's current speed.
        /// </summary>
        const float SLOW_SPEED = 0.06f;

        /// <summary>
        /// A block of pre-wrapped text at a fixed position in panel pixels, drawn either line by
        /// line or as one vertically centred string.
        /// </summary>
        struct TextBlock
        //---===---
        {
            Vector2 pos;
            string text;
            bool centre;

            public bool Centre { set { centre = value; } }

            public TextBlock(Vector2 pos, string text, float maxwidth)
            {
                this.pos = pos;
                // Lines are broken once, when the block is built, so Draw only splits on the
                // inserted newlines.
                this.text = TextMan.LineBreak(text, maxwidth / TEXT_SCALE, false);
                this.centre = false;
            }

            public void Draw(SpriteBatch batch)
            {
                Vector2 curpos = this.pos;
                // A default (unassigned) TextBlock has null text and draws nothing. Create_Initial
                // relies on this, since it leaves all its slots empty, and so does the blank
                // head-to-head icon slot.
                if (this.text == null) return;

                if (this.centre)
                {
                    // Centred blocks pass the whole multi-line string in one call with the
                    // VerCentre flag, leaving line layout to TextMan.
                    TextMan.DrawText(batch, curpos, this.text, Color.Black, TEXT_SCALE, 0, TextMan.DrawFlags.VerCentre, false);
                }
                else
                {
                    // Non-centred text is drawn one line at a time, each LINE_SPACE pixels below
                    // the one before.
                    string[] parts = this.text.Split(new char[] { '\n' });
                    for (int line = 0; line < parts.Length; line++)
                    {
                        TextMan.DrawText(batch, parts[line], curpos, Color.Black, TEXT_SCALE);
                        curpos.Y += LINE_SPACE;
                    }
                }
            }
        }

        /// <summary>
        /// The panel starts twisted on all three axes. Update pulls each angle towards zero, and
        /// Settled waits until all three are within 0.05.
        /// </summary>
        float xrot = -2.1f;
        float yrot = 1.3f;
        float zrot = 1.65f;
        float xrotspeed = 0;
        float yrotspeed = 0;
        float zrotspeed = 0;
        /// <summary>
        /// Static, so every HelpBox shares it. It is rebuilt on each CreateTutorial call, so Draw
        /// uses the geometry of the box built most recently.
        /// </summary>
        static VertexBuffer vertexBuffer = null;
        /// <summary>
        /// Only CreateVideoModel sets this. Draw reads it only while a video player exists.
        /// </summary>
        static VertexBuffer videoBuffer = null;
        BasicEffect effect = ModelHelp.CreateBasicEffect();
        /// <summary>
        /// Once true, Update stops reading input and spins the panel out around Y.
        /// </summary>
        public bool goaway = false;

        SaveGame.Tutorial tutorial;
        SpriteBatch batch;
        Texture2D borderimg;
        Texture2D textimg;
        Vector2[] bitspos = new Vector2[6];
        int width;
        int height;
        VideoPlayer videoplayer = null;
        Video video;
        /// <summary>
        /// Current page, from 0 to pagecount - 1. CreateTutorial does not reset it, so paging keeps
        /// it across rebuilds.
        /// </summary>
        int page;
        int pagecount;
        int chooseDeviceButton;   //1 = tutorial has choose device icon at the bottom
        TextBlock[] textblocks;


        /// <summary>
        /// The batch must exist before CreateTutorial, because the layout and border methods draw
        /// with it.
        /// </summary>
        public HelpBox(SaveGame.Tutorial tutorial)
        {
            this.tutorial = tutorial;
            this.batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            CreateTutorial();

            effect.DirectionalLight0.Enabled = true;
            effect.DirectionalLight0.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
            // CreateModel gives every vertex a normal of (0,0,-1). Light travelling along +Z
            // therefore lights the unrotated quad at full diffuse strength, and less as it turns.
            effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(0, 0, 1));
            effect.DirectionalLight0.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);
            // A 45-degree lens with the screen's aspect ratio. The camera sits 900 units along +Z
            // looking at the origin, where the panel quad is centred.
            effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), (float)Global.screenWidth / (float)Global.screenHeight, 1.0f, 10000.0f);
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 900), Vector3.Zero, Vector3.Up);
        }


        /// <summary>
        /// Textures exist only after CreateTutorial has run, which the constructor always does, so
        /// this is valid on any constructed box.
        /// </summary>
        public void Dispose()
        //---===---
        {
            this.borderimg.Dispose();
            this.textimg.Dispose();
            if (this.videoplayer != null)
            {
                this.videoplayer.Dispose();
            }
        }


        /// <summary>
        /// Runs at construction and again on every page change. Each run rebuilds both textures and
        /// the quad from the current page.
        /// </summary>
        void CreateTutorial()
        //---===---
        {
            this.width = 200;
            this.height = 200;
            // These defaults hold unless the chosen Create_ method replaces them. pagecount stays
            // 1 for every tutorial except HeadToHead.
            this.textblocks = new TextBlock[0];
            this.pagecount = 1;
            this.chooseDeviceButton = 0;

            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            RenderTarget2D rendertarget = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            Global.graphics.GraphicsDevice.SetRenderTarget(rendertarget);
            // Clearing to transparent keeps undrawn areas see-through on the textured quad.
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

            // Layout methods that draw sprites (Initial, CoOpInitial with keys, and head-to-head
            // icon pages) draw them here, straight into the render target. The text blocks and
            // banners below are then drawn over them into the same image.
            if (this.tutorial == SaveGame.Tutorial.Initial) { Create_Initial(); }
            if (this.tutorial == SaveGame.Tutorial.Challenge) { Create_Challenge(); }
            if (this.tutorial == SaveGame.Tutorial.Zombie) { Create_Zombie(); }
            if (this.tutorial == SaveGame.Tutorial.Shmoo) { Create_Shmoo(); }
            if (this.tutorial == SaveGame.Tutorial.Teleport) { Create_Teleport(); }
            if (this.tutorial == SaveGame.Tutorial.TimeSlip) { Create_TimeSlip(); }
            if (this.tutorial == SaveGame.Tutorial.Rotate) { Create_Rotate(); }
            if (this.tutorial == SaveGame.Tutorial.Multiple) { Create_Multiple(); }
            if (this.tutorial == SaveGame.Tutorial.FloatJump) { Create_FloatJump(); }
            if (this.tutorial == SaveGame.Tutorial.MegaJump) { Create_MegaJump(); }
            if (this.tutorial == SaveGame.Tutorial.MagicRope) { Create_MagicRope(); }
            if (this.tutorial == SaveGame.Tutorial.Scaling) { Create_Scaling(); }
            if (this.tutorial == SaveGame.Tutorial.PickUp) { Create_PickUp(); }
            if (this.tutorial == SaveGame.Tutorial.ChallengeOpen) { Create_ChallengeOpen(); }
            if (this.tutorial == SaveGame.Tutorial.ChallengeDenied) { Create_ChallengeDenied(); }
            if (this.tutorial == SaveGame.Tutorial.MemoryUnitRemoved) { Create_MemoryUnitRemoved(); }
            if (this.tutorial == SaveGame.Tutorial.CoOpInitial) { Create_CoOpInitial(); }
            if (this.tutorial == SaveGame.Tutorial.HeadToHead) { Create_HeadToHead(); }
            if (this.tutorial == SaveGame.Tutorial.OverwriteSaveGame) { Create_OverwriteSaveGame(); }
            if (this.tutorial == SaveGame.Tutorial.ProfileMemoryUnitRemoved) { Create_ProfileMemoryUnitRemoved(); }

            DrawTextBlocks();
            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            Rectangle view = new Rectangle(0, 0, this.width, this.height);
            // Only the top-left width by height region is copied. The target is unbound first,
            // because XNA does not allow reading a render target while it is set.
            this.textimg = Global.TextureSection(rendertarget, view);

            // The same target is reused for the border, so the text image must be copied out
            // before it is cleared.
            Global.graphics.GraphicsDevice.SetRenderTarget(rendertarget);
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);
            CreateBorder(batch);
            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            this.borderimg = Global.TextureSection(rendertarget, view);

            // Only layouts that set this.video get a player. It starts playing at once, and Update
            // restarts it whenever it stops.
            if (this.video != null)
            {
                this.videoplayer = new VideoPlayer();
                this.videoplayer.Play(this.video);
            }
            // One world unit equals one panel pixel, centred on the origin. For example, 896x640
            // spans x -448..448 and y -320..320.
            HelpBox.vertexBuffer = CreateModel(new Vector2(-this.width / 2, -this.height / 2), new Vector2(this.width / 2, this.height / 2));
        }


        /// <summary>
        /// Fills none of its three text slots. Everything on this page is drawn as sprites into the
        /// text image.
        /// </summary>
        void Create_Initial()
        //---===---
        {
            this.textblocks = new TextBlock[3];
            this.width = 896;
            this.height = 640;

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            ShugTex shugtex = GfxMenu.Tutorial.shugtutorial[0];
            shugtex.Draw(batch, new Vector2(112, 80), Color.White, 0, shugtex.Centre, 1, SpriteEffects.None, 0);

            string str = TextMan.GetString("TUT0_0");
            Vector2 pos = new Vector2(this.width / 2f, 64);
            Vector2 size = TextMan.MeasureText(str);
            // Scales the title to exactly 416 pixels wide. For example, a 520-wide measurement
            // gives a scale of 0.8.
            float scale = 416 / size.X;
            // Centred horizontally on the panel: x = 896 / 2 = 448.
            TextMan.DrawText(batch, pos, str, Color.Black, scale, 0, TextMan.DrawFlags.HorCentre, false);
            ControllerMenu.DrawControls(batch, new Vector2(420, 360), 0, null, false, true);
            batch.End();
        }

        void Create_Challenge()
        //---===---
        {
            this.textblocks = new TextBlock[2];
            this.width = 896;
            this.height = 640;
            // A 352 wrap width keeps the left column at 64..416, clear of the video that starts at
            // x = 448.
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT1_0"), 352);
            this.textblocks[1] = new TextBlock(new Vector2(64, 320), TextMan.GetString("TUT1_1"), width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[1];
            // Position in panel pixels (top-left origin, y down). A null size means the video's
            // own dimensions are used.
            CreateVideoModel(new Vector2(448, 64), null);
        }

        void Create_Zombie()
        //---===---
        {
            this.textblocks = new TextBlock[2];
            this.width = 768;
            this.height = 448;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT2_0"), 352);
            this.textblocks[1] = new TextBlock(new Vector2(64, 224), TextMan.GetString("TUT2_1"), width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[2];
            CreateVideoModel(new Vector2(448, 64), null);
        }

        void Create_Shmoo()
        //---===---
        {
            this.textblocks = new TextBlock[3];
            this.width = 768;
            this.height = 576;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT3_0"), width - BACKGROUND_SIZE);
            this.textblocks[1] = new TextBlock(new Vector2(64, 192), TextMan.GetString("TUT3_1"), 352);
            this.textblocks[2] = new TextBlock(new Vector2(64, 384), TextMan.GetString("TUT3_2"), width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[3];
            CreateVideoModel(new Vector2(448, 160), null);
        }

        void Create_Teleport()
        //---===---
        {
            this.textblocks = new TextBlock[2];
            this.width = 768;
            this.height = 448;
            // Text fills the space right of the video up to the right border tile: 768 - 64 - 384
            // = 320 wide, ending at 704.
            this.textblocks[0] = new TextBlock(new Vector2(384, 64), TextMan.GetString("TUT4_0"), this.width - BORDER_SIZE - 384);
            this.textblocks[1] = new TextBlock(new Vector2(384, 160), TextMan.GetString("TUT4_1"), this.width - BORDER_SIZE - 384);

            this.video = GfxMain.Videos.tutorials[4];
            CreateVideoModel(new Vector2(64, 64), null);
        }

        void Create_TimeSlip()
        //---===---
        {
            this.textblocks = new TextBlock[3];
            this.width = 768;
            this.height = 512;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT5_0"), width - BACKGROUND_SIZE);
            this.textblocks[1] = new TextBlock(new Vector2(64, 128), TextMan.GetString("TUT5_1"), 352);
            this.textblocks[2] = new TextBlock(new Vector2(64, 320), TextMan.GetString("TUT5_2"), width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[5];
            CreateVideoModel(new Vector2(448, 112), null);
        }

        void Create_Rotate()
        //---===---
        {
            this.textblocks = new TextBlock[2];
            this.width = 768;
            this.height = 512;
            this.textblocks[0] = new TextBlock(new Vector2(384, 96), TextMan.GetString("TUT6_0"), this.width - BORDER_SIZE - 384);
            this.textblocks[1] = new TextBlock(new Vector2(64, 288), TextMan.GetString("TUT6_1"), this.width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[6];
            CreateVideoModel(new Vector2(96, 64), null);
        }

        void Create_Multiple()
        //---===---
        {
            // Text only and no video, so Draw renders just the border and text layers.
            this.textblocks = new TextBlock[2];
            this.width = 640;
            this.height = 320;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT7_0"), this.width - BACKGROUND_SIZE);
            this.textblocks[1] = new TextBlock(new Vector2(64, 160), TextMan.GetString("TUT7_1"), this.width - BACKGROUND_SIZE);
        }


        void Create_FloatJump()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 384;
            this.textblocks[0] = new TextBlock(new Vector2(352, 64), TextMan.GetString("TUT8_0"), this.width - BORDER_SIZE - 352);

            this.video = GfxMain.Videos.tutorials[8];
            CreateVideoModel(new Vector2(96, 64), null);
        }

        void Create_MegaJump()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 384;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT9_0"), 352);

            this.video = GfxMain.Videos.tutorials[9];
            CreateVideoModel(new Vector2(448, 64), null);
        }

        void Create_MagicRope()
        //---===---
        {
            this.textblocks = new TextBlock[3];
            this.width = 896;
            this.height = 640;
            this.textblocks[0] = new TextBlock(new Vector2(352, 64), TextMan.GetString("TUT10_0"), this.width - BORDER_SIZE - 352);
            this.textblocks[1] = new TextBlock(new Vector2(352, 192), TextMan.GetString("TUT10_1"), this.width - BORDER_SIZE - 352);
            this.textblocks[2] = new TextBlock(new Vector2(64, 320), TextMan.GetString("TUT10_2"), width - BACKGROUND_SIZE);

            this.video = GfxMain.Videos.tutorials[10];
            CreateVideoModel(new Vector2(64, 64), null);
        }

        void Create_Scaling()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 384;
            this.textblocks[0] = new TextBlock(new Vector2(64, 96), TextMan.GetString("TUT11_0"), 352);

            this.video = GfxMain.Videos.tutorials[11];
            // Passes an explicit 200x200 size instead of the video's native dimensions.
            CreateVideoModel(new Vector2(448, 64), new Vector2(200, 200));
        }

        void Create_PickUp()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 384;
            this.textblocks[0] = new TextBlock(new Vector2(352, 96), TextMan.GetString("TUT12_0"), this.width - BORDER_SIZE - 352);

            this.video = GfxMain.Videos.tutorials[12];
            CreateVideoModel(new Vector2(96, 64), null);
        }

        void Create_ChallengeOpen()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 320;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT13_0"), width - BACKGROUND_SIZE);
        }

        void Create_ChallengeDenied()
        //---===---
        {
            this.textblocks = new TextBlock[2];
            this.width = 768;
            this.height = 576;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT14_0"), 352);
            this.textblocks[1] = new TextBlock(new Vector2(64, 304), TextMan.GetString("TUT14_1"), width - BACKGROUND_SIZE);

            // Reuses the same video as the Challenge tutorial.
            this.video = GfxMain.Videos.tutorials[1];
            CreateVideoModel(new Vector2(448, 64), null);
        }

        void Create_MemoryUnitRemoved()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 320;
            // Update ignores Action and Back for this tutorial and the two save-device tutorials
            // below. goaway is public and is the only way to dismiss them.
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("MEMORY_UNIT_MISSING_2"), width - BACKGROUND_SIZE);
        }

        void Create_ProfileMemoryUnitRemoved()
        //---===---
        {
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 448;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("MEMORY_UNIT_MISSING_4"), width - BACKGROUND_SIZE);
        }

        void Create_OverwriteSaveGame()
        //---===---
        {
            // Makes DrawTextBlocks show the two-button device banner instead of continue or
            // next/back.
            this.chooseDeviceButton = 1;
            this.textblocks = new TextBlock[1];
            this.width = 768;
            this.height = 448;
            this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("MEMORY_UNIT_MISSING_3"), width - BACKGROUND_SIZE);
        }


        void Create_CoOpInitial()
        //---===---
        {
            // With keyboard input the page shows a drawn controls diagram in a wider box.
            // Otherwise it uses a text-and-video layout at a fixed 240x180.
            if (Input.keysused)
            {
                this.textblocks = new TextBlock[1];
                this.width = 1024;
                this.height = 640;

                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // Only stores the text. The block is drawn later, by DrawTextBlocks.
                this.textblocks[0] = new TextBlock(new Vector2(64, 64), TextMan.GetString("TUT15_0"), width - BACKGROUND_SIZE);
                ControllerMenu.DrawControls(batch, new Vector2(450, 360), 1, null, false, true);
                batch.End();
            }
            else
            {
                this.textblocks = new TextBlock[2];
                this.width = 768;
                this.height = 512;
                this.textblocks[0] = new TextBlock(new Vector2(64, 96), TextMan.GetString("TUT15_0"), 352);
                this.textblocks[1] = new TextBlock(new Vector2(64, 320), TextMan.GetString("TUT15_1"), width - BACKGROUND_SIZE);

                this.video = GfxMain.Videos.tutorials[13];
                CreateVideoModel(new Vector2(448, 96), new Vector2(240, 180));
            }
        }

        void Create_HeadToHead()
        //---===---
        {
            // Five tutorial screens
            // 0 -> Instructions / new powerups
            // 1..4 -> Powerups, two per page
            this.pagecount = 5;
            // A fresh two-slot array on each page. Icon pages fill the slots through
            // Create_HeadToHeadIcon.
            this.textblocks = new TextBlock[2];
            if (page == 0)
            {
                Vector2 pos0 = new Vector2(384, 64);
                Vector2 pos1 = new Vector2(64, 384);
                if (TextMan.GetLanguage() == "German") 
                {	// German needs a bit more space for fonts
                    pos1.Y -= LINE_SPACE;	
                }
                this.width = 896;
                this.height = 704;

                this.textblocks[0] = new TextBlock(pos0, TextMan.GetString("TUT16_0"), this.width - BORDER_SIZE - 384);
                this.textblocks[1] = new TextBlock(pos1, TextMan.GetString("TUT16_1"), this.width - BACKGROUND_SIZE);
                this.video = GfxMain.Videos.tutorials[7];
                // Panel pixel (96,128) at 240x180 in an 896x704 box becomes model corners
                // (-352,44) to (-112,224).
                CreateVideoModel(new Vector2(96, 128), new Vector2(240, 180));
            }
            else
            {
                this.width = 896;
                this.height = 640;

                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // Each icon page shows two powerups, (page-1)*2 and (page-1)*2+1. For example,
                // page 4 shows 6 and 7.
                Create_HeadToHeadIcon(batch, new Vector2(128, 160), (page - 1) * 2);
                Create_HeadToHeadIcon(batch, new Vector2(128, 416), (page - 1) * 2 + 1);

                batch.End();
                // Clearing both fields means CreateTutorial starts no video and Draw skips the
                // video layer on icon pages.
                this.video = null;
                this.videoplayer = null;
            }
        }

        void Create_HeadToHeadIcon(SpriteBatch batch, Vector2 pos, int icon)
        //---===---
        {
            // Index 7 fills the second slot of the last page as a blank. Its text slot stays
            // default and draws nothing.
            if (icon == 7)
            {   // Dummy icon ('blank')
                return;
            }
            Vector2 curpos = pos + new Vector2(0, 16);
            ShugTex shugtex = GfxMain.Objects.players[0][0];
            ShugTex powerupicon = GfxMain.Objects.powerupicons[icon];
            ShugTex powerup = GfxMain.Objects.powerups[icon];

            // Icon drawn at 0.8 scale, with an origin LINE_SPACE above its bottom edge.
            powerupicon.Draw(batch, curpos, Color.White, 0, new Vector2((float)(powerupicon.Width / 2), (float)powerupicon.Height - LINE_SPACE), TEXT_SCALE, SpriteEffects.None, 0);
            curpos.X -= 16;
            shugtex.Draw(batch, curpos, Color.White, 0, new Vector2((float)(shugtex.Width / 2), LINE_SPACE), 1, SpriteEffects.None, 0);
            curpos = pos + new Vector2(96, 0);
            // The powerup sprite is centred 96 pixels right of the slot position.
            powerup.Draw(batch, curpos, Color.White, 0, powerup.Centre, 1, SpriteEffects.None, 0);

            pos.X += 192;
            // icon & 1 maps even icons to the top slot and odd icons to the bottom slot, matching
            // the two calls. The text sits at x = 128 + 192 = 320 and wraps at 512, so it ends at
            // 832, which is 896 - 64.
            this.textblocks[icon & 1] = new TextBlock(pos, TextMan.GetString("TUT16_POWERUP_" + icon.ToString()), 512);
            this.textblocks[icon & 1].Centre = true;
        }


        /// <summary>
        /// True once all three angles are within 0.05 radians of zero. Input is not read before
        /// then, so presses made during the spin-in are ignored.
        /// </summary>
        public bool Settled
        //---===---
        {
            get
            //---===---
            {
                if (Math.Abs(xrot) < 0.05f && Math.Abs(yrot) < 0.05f && Math.Abs(zrot) < 0.05f)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Call once per frame. It returns true only after dismissal, once yrot falls below -pi/2,
        /// when the panel is edge-on to the camera.
        /// </summary>
        public bool Update()
        //---===---
        {
            if (Settled && tutorial != SaveGame.Tutorial.MemoryUnitRemoved && tutorial != SaveGame.Tutorial.OverwriteSaveGame && tutorial != SaveGame.Tutorial.ProfileMemoryUnitRemoved)
            {
                if (Input.GameKeyUp(0, Input.GameKey.Action, true) || Input.GameKeyUp(0, Input.GameKey.MenuSelect, true))
                {	// Tutorial has more pages, go forward one
                    // On a one-page box or the last page, Action closes it. For HeadToHead that is
                    // page 4.
                    if (this.pagecount > 1 && this.page < this.pagecount - 1)
                    {	
						page++;	// No change sound
						CreateTutorial();
					}
					else
					{
						goaway = true;
					}
                }
                if (Input.GameKeyUp(0, Input.GameKey.Back, true)
                && this.pagecount > 1)
                {	// On page 0, back closes the box
					if (this.page > 0)
					{
						this.page--;	// No change sound
						CreateTutorial();
					}
                    else
					{
						this.goaway = true;
					}
                }
            }
            if (this.goaway)
            {
                // Spin-out speeds up by 0.01 per frame until it reaches -0.1 per frame. Starting
                // from rest near zero, it takes roughly twenty frames to pass -pi/2.
                if (yrotspeed > -0.1f)
                {
                    yrotspeed -= 0.01f;
                }
                this.yrot += yrotspeed;
                return this.yrot < -MathHelper.PiOver2;
            }
            else
            {
                if (this.videoplayer != null)
                {
                    // Restarts a finished video, so it loops for as long as the box is open.
                    if (this.videoplayer.State == MediaState.Stopped)
                    {
                        this.videoplayer.Play(this.video);
                    }
                }

                // Each axis is integrated, damped by 6%, then pulled towards zero by PULL_SPEED
                // times its angle. For example, xrot -2.1 adds 0.0105 to xrotspeed on the first
                // frame.
                this.xrot += this.xrotspeed;
                this.yrot += this.yrotspeed;
                this.zrot += this.zrotspeed;
                this.xrotspeed -= this.xrotspeed * SLOW_SPEED;
                this.yrotspeed -= this.yrotspeed * SLOW_SPEED;
                this.zrotspeed -= this.zrotspeed * SLOW_SPEED;
                
                // The pull applies only while speed stays within about ±0.1 in the direction of
                // travel towards zero, which limits how fast the panel swings back.
                if (FltCmp.GT(this.xrot, 0) && this.xrotspeed > -0.1f)
                {
                    this.xrotspeed -= this.xrot * PULL_SPEED;
                }
                if (FltCmp.LT(this.xrot, 0) && this.xrotspeed < ROT_MAX)
                {
                    this.xrotspeed -= this.xrot * PULL_SPEED;
                }
                if (FltCmp.GT(this.yrot, 0) && this.yrotspeed > -0.1f)
                {
                    this.yrotspeed -= this.yrot * PULL_SPEED;
                }
                if (FltCmp.LT(this.yrot, 0) && this.yrotspeed < ROT_MAX)
                {
                    this.yrotspeed -= this.yrot * PULL_SPEED;
                }
                if (FltCmp.GT(this.zrot, 0) && this.zrotspeed > -0.1f)
                {
                    this.zrotspeed -= this.zrot * PULL_SPEED;
                }
                if (FltCmp.LT(this.zrot, 0) && this.zrotspeed < ROT_MAX)
                {
                    this.zrotspeed -= this.zrot * PULL_SPEED;
                }

                return false;
            }
        }


        public void Draw()
        //---===---
        {
            int numtextures = 2;

            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            // Rotation order is X, then Y, then Z. Every layer starts from this matrix.
            effect.World = Matrix.CreateRotationX(this.xrot) * Matrix.CreateRotationY(this.yrot) * Matrix.CreateRotationZ(this.zrot);
            if (this.videoplayer != null)
            {
                numtextures = 3;
            }

            for (int texnum = 0; texnum < numtextures; texnum++)
            {
                if (texnum == 0)
                {   // Border
                    effect.Texture = this.borderimg;
                }
                else if (texnum == 1)
                {   // Text
                    // The translation is applied before the rotation, so the text layer rides 20
                    // units in front of the border in panel space. The video layer keeps this
                    // World matrix too, because it is not reset.
                    effect.World = Matrix.CreateTranslation(0, 0, 20) * effect.World;
                    effect.Texture = this.textimg;
                }
                else
                {   // Video
                    // Fetched every frame, because the player's texture holds the current video
                    // frame.
                    effect.Texture = this.videoplayer.GetTexture();
                }

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    if (texnum != 2)
                    {
                        Global.graphics.GraphicsDevice.SetVertexBuffer(HelpBox.vertexBuffer);
                    }
                    else
                    {
                        Global.graphics.GraphicsDevice.SetVertexBuffer(HelpBox.videoBuffer);
                    }
                    // The four vertices form a two-triangle strip covering the quad.
                    Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                    Global.graphics.GraphicsDevice.SetVertexBuffer(null);
                }
            }
        }


        /// <summary>
        /// Tiles the panel with a 3x3 frame sheet. The column offset is 0 for left, 1 for middle
        /// and 2 for right; the row offset is 0 for top, 3 for middle and 6 for bottom. For
        /// example, the bottom-right tile uses frame 2 + 6 = 8.
        /// </summary>
        void CreateBorder(SpriteBatch batch)
        //---===---
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int y = 0; y < this.height; y += BORDER_SIZE)
            {
                for (int x = 0; x < this.width; x += BORDER_SIZE)
                {
                    int frm = 0;
                    if (x + BORDER_SIZE == this.width)
                    {   // Right side
                        frm += 2;
                    }
                    else
                    {
                        if (x == 0)
                        {   // Left side
                        }
                        else
                        {   // Middle
                            frm++;
                        }
                    }
                    if (y + BORDER_SIZE == this.height)
                    {   // Bottom
                        frm += 3 * 2;
                    }
                    else
                    {
                        if (y == 0)
                        {   // Top
                        }
                        else
                        {   // Middle
                            frm += 3;
                        }
                    }
                    GfxMenu.Tutorial.bordertex[frm].Draw(batch, new Vector2(x, y), Color.White);
                }
            }
            batch.End();
        }


        void DrawTextBlocks()
        //---===---
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int n = 0; n < this.textblocks.Length; n++)
            {
                this.textblocks[n].Draw(batch);
            }
			
			// The device-choice banner takes priority over paging. Both of its buttons sit 48
			// pixels above the bottom edge, 160 pixels either side of centre.
			if (chooseDeviceButton == 1)
			{	// Choose device
                string overwrite = TextMan.GetString("OVERWRITE_SAVE");
                string choose = TextMan.GetString("SELECT_DEVICE");
                Vector2 overwritepos = new Vector2(this.width / 2 - 160f, height - 48);
                Vector2 choosepos = new Vector2(this.width / 2 + 160f, height - 48);
                DemoScene.DrawIconOnBanner(0, choose, choosepos, true, DemoScene.BannerType.Normal);
                DemoScene.DrawIconOnBanner(2, overwrite, overwritepos, true, DemoScene.BannerType.Normal);
			}
            else if (this.pagecount == 1)
            {
                Vector2 cont = new Vector2(this.width / 2, height - 48);
                DemoScene.DrawIconOnBanner(5, TextMan.GetString("TUT_CONTINUE"), cont, true, DemoScene.BannerType.Normal);
            }
            else
            {
                string next = TextMan.GetString("MENU_NEXT");
                string back = TextMan.GetString("MENU_BACK");
                // The labels match Update: Back on page 0 and Next on the last page both close the
                // box.
                if (this.page == 0)
                {
                    back = TextMan.GetString("MENU_CLOSE");
                }
                if (this.page == this.pagecount - 1)
                {
                    next = TextMan.GetString("MENU_CLOSE");
                }
                
                Vector2 nextpos = new Vector2(this.width / 2 + 160f, height - 48);
                Vector2 backpos = new Vector2(this.width / 2 - 160f, height - 48);
                DemoScene.DrawIconOnBanner(1, back, backpos, true, DemoScene.BannerType.Normal);
                DemoScene.DrawIconOnBanner(0, next, nextpos, true, DemoScene.BannerType.Normal);
            }
            batch.End();
        }


        /// <summary>
        /// Converts a panel-pixel position (top-left origin, y down) into model space (centre
        /// origin, y up). For example, Challenge's (448,64) in an 896x640 box becomes (0,256).
        /// this.video must be set first whenever size is null.
        /// </summary>
        void CreateVideoModel(Vector2 videopos, Vector2? size)
        //---===---
        {
            videopos.X -= this.width / 2f;
            videopos.Y = this.height / 2f - videopos.Y;
            // Both corners start at the video's top-left. bl drops by the height and tr extends by
            // the width.
            Vector2 bl = videopos, tr = videopos;
            if (!size.HasValue)
            {
                bl.Y -= this.video.Height;
                tr.X += this.video.Width;
            }
            else
            {
                bl.Y -= size.Value.Y;
                tr.X += size.Value.X;
            }
            videoBuffer = CreateModel(bl, tr);
        }

        /// <summary>
        /// Strip order is top-left, top-right, bottom-left, bottom-right. v = 0 at the top keeps
        /// the texture upright. Normals face -Z to suit the light set in the constructor.
        /// </summary>
        VertexBuffer CreateModel(Vector2 bl, Vector2 tr)
        //---===---
        {
            VertexPositionNormalTexture[] vert = new VertexPositionNormalTexture[4];
            vert[0].Position = new Vector3(bl.X, tr.Y, 0);
            vert[0].Normal = new Vector3(0, 0, -1);
            vert[0].TextureCoordinate = new Vector2(0, 0);
            vert[1].Position = new Vector3(tr.X, tr.Y, 0);
            vert[1].Normal = new Vector3(0, 0, -1);
            vert[1].TextureCoordinate = new Vector2(1, 0);
            vert[2].Position = new Vector3(bl.X, bl.Y, 0);
            vert[2].Normal = new Vector3(0, 0, -1);
            vert[2].TextureCoordinate = new Vector2(0, 1);
            vert[3].Position = new Vector3(tr.X, bl.Y, 0);
            vert[3].Normal = new Vector3(0, 0, -1);
            vert[3].TextureCoordinate = new Vector2(1, 1);
            VertexBuffer vb = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexPositionNormalTexture), 4, BufferUsage.WriteOnly);
            vb.SetData(vert);
            return vb;
        }

    } //--- End of Class ---
}
