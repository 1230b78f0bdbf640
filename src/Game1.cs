/*
 * Runs the game's startup, frame loop and screen overlays. The constructor and Initialize set up
 * the graphics device and screen-size globals. LoadContent starts the music and a background
 * thread that loads fonts, graphics and levels, and advances a shared load stage that Update
 * polls. Once the load stage reaches Title, Update creates the scene manager and hands each frame
 * to it. Any exception from the loader or from Update is stored as a FatalFail, after which Draw
 * shows only the error text. Saving and FrameRateCounter draw on top of the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace Shuggy
{
    public class Game1 : Game
    {
        public Game1()
        {
            IsFixedTimeStep = true; 
            
            Global.graphics = new GraphicsDeviceManager(this);
            Global.graphics.PreferredDepthStencilFormat = Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8;

            // Two thirds of 1920x1080, so the window asks for 1280x720.
            Global.graphics.PreferredBackBufferWidth = (1920 * 2) / 3;
            Global.graphics.PreferredBackBufferHeight = (1080 * 2) / 3;

            Global.graphics.IsFullScreen = false;

            content = new ContentManager(this.Services);
        }

        private static SceneManager scenesnew;
        private static ContentManager content;

        private static Thread loadthread;

        private enum LoadStage
        {
            Started,
            Font,
            PublisherLogo,
            Title,
            Done
        }

        private enum StartupStage
        {
            None,
            ESRB,
            Publisher,
            Developer,
            Loading
        }

        private static LoadStage loadstage = LoadStage.Started;
        private static StartupStage startupstage = StartupStage.None;
        private static int startupcount = 0;
        private static StartupScreen startupscreen = null;
        private static FatalFail fatalfail = null;

        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            // Recomputes the screen-size globals from the current viewport. Screen scale maps
            // pixel coordinates into 0..1; at 1280 wide, x is scaled by 1/1280.
            Viewport vp = Global.graphics.GraphicsDevice.Viewport;

            Global.screenWidth = vp.Width;
            Global.screenHeight = Global.graphics.GraphicsDevice.Viewport.Height;
            Global.screenScale = Matrix.CreateScale(1f / Global.screenWidth, 1f / Global.screenHeight, 1f);

            RenderTargetMan.UpdateTargets();
        }

        private static FrameRateCounter framerate = null;

        protected override void Initialize()
        {
            // PreserveContents keeps a render target's pixels after another target is bound,
            // instead of letting them become undefined.
            Global.graphics.GraphicsDevice.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;

            // Called directly with nulls so the screen globals are filled before Input and TextMan
            // initialise; the event subscription below only covers later resizes.
            Window_ClientSizeChanged(null, null);
            
            Input.Init();
            TextMan.Load();

            Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);

            Global.elapseTime = TargetElapsedTime;

            base.Initialize();
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            // Waits for the loading thread to finish so shutdown does not proceed while content is
            // still being loaded.
            loadthread.Join();

            base.OnExiting(sender, args);
        }

        protected override void LoadContent()
        {
            SpriteBatch batch = new SpriteBatch(Global.graphics.GraphicsDevice);

            // Resets the shared stages before the loader starts. Update reads loadstage on the
            // main thread while the loader writes it.
            loadstage = LoadStage.Started;
            startupstage = StartupStage.None;
            Global.soundman = new SoundMan();

            // Music starts on the main thread before loading, so it plays while content loads.
            Global.soundman.PlayMusic("title_screen_loop");

            // Loading runs on its own thread so Update and Draw keep running during it.
            loadthread = new Thread(new ThreadStart(LoadContentThread));
            loadthread.Priority = ThreadPriority.Normal;
            loadthread.Start();
        }

        private static void LoadContentThread()
        {
            try
            {
                GfxLoad.Start();
                GemBurst.Load();

                Global.gamefont = content.Load<SpriteFont>("GameFont");
                loadstage = LoadStage.Font;

                // Font is set and then overwritten straight away, so Update never acts on the Font
                // stage.
                loadstage = LoadStage.PublisherLogo;
                LoadingScreen.LoadGraphicsContent(content);
                GfxMenu.LoadGraphicsContent(content);

                // Title is set before the main graphic sets and the levels load. UpdateTitle
                // starts the title screen from this stage, so the title can appear while this
                // thread is still loading.
                loadstage = LoadStage.Title;
                GfxMain.LoadGraphicsContent(content);
                GfxSet0.LoadGraphicsContent(content);
                GfxSet1.LoadGraphicsContent(content);
                GfxSet2.LoadGraphicsContent(content);
                GfxSet3.LoadGraphicsContent(content);
                GfxSet4.LoadGraphicsContent(content);
                GfxSetHeadToHead.LoadGraphicsContent(content);
                GfxLoad.UpdateProgress();

                LevelStore.LoadLevels();
                GfxLoad.UpdateProgress();
                GfxLoad.End();

                loadstage = LoadStage.Done;
            }
            catch (Exception e)
            {
                // The exception is only stored here. Update and Draw see the non-null fatalfail on
                // the main thread and switch to the error screen.
                fatalfail = new FatalFail(e);
            }
        }

        protected override void UnloadContent()
        {
            content.Unload();
        }

        protected override void Update(GameTime gameTime)
        {
            // After a fatal error, all game logic stops, but base.Update still runs so the
            // framework keeps ticking.
            if (fatalfail != null)
            {
                base.Update(gameTime);
                return;
            }

            try
            {
                double var = gameTime.TotalGameTime.TotalMilliseconds;

                Global.appactive = IsActive;

                Global.ticker++;

                if (framerate != null)
                {
                    framerate.Update(gameTime);
                }

                // Until the scene manager exists, only the load stage is polled. Input, sound and
                // saving are not updated during this phase.
                if (scenesnew == null)
                {
                    UpdateTitle();
                    base.Update(gameTime);
                    return;
                }

                MultiplayerService.Update();

                Input.Update();

                // Toggling full screen returns early, so the rest of this frame's update,
                // including base.Update, is skipped.
                if (Input.GameKeyUp(0, Input.GameKey.FullScreen, true))
                {
                    Global.graphics.ToggleFullScreen();
                    return;
                }

                Global.soundman.Update();
                
                // A false return from the scene manager ends the game.
                if (!scenesnew.Update())
                {
                    Exit();
                }

                Saving.Update();

                if (Global.keywon != null)
                {
                    Global.keywon.Update();
                }
            }

            catch (Exception e)
            {
                // Any exception thrown during a frame becomes a FatalFail, and from the next frame
                // Draw shows it in place of the game.
                fatalfail = new FatalFail(e);
            }

            base.Update(gameTime);
        }

        private void UpdateTitle()
        {
            // Compares enum order: Title or Done starts the title screen.
            if (loadstage >= LoadStage.Title)
            {
                StartTitleScreen();
            }
        }

        private void StartTitleScreen()
        {
            // Refreshes the screen globals before the first scene is built. Once scenesnew is set,
            // Update stops calling UpdateTitle.
            Window_ClientSizeChanged(null, null);

            startupscreen = null;

            scenesnew = new SceneManager(new TitleScreen(), false);
        }

        private void TakeScreenShots()
        {
            List<int> list = Level_QuestMap.LevelList;

            for (int ticker = 0; ticker < list.Count; ticker++)
            {
                Level level = new Level_Normal(ticker, null, Level_Regular.RegFlags.None, 0);
                Texture2D tex;

                level.Update();
                level.Draw(out tex);

                FileStream fs = new FileStream(@"C:\Fraps\Levels\" + ticker.ToString("0000") + ".png", FileMode.Create);

                tex.SaveAsPng(fs, tex.Width, tex.Height);

                fs.Close();
            }

            list = Level_CoOpMap.LevelList;

            for (int ticker = 0; ticker < 53; ticker++)
            {
                Level level = new Level_CoOp(ticker, null);
                Texture2D tex;

                level.Update();
                level.Draw(out tex);

                FileStream fs = new FileStream(@"C:\Fraps\Levels\CoOp\" + ticker.ToString("0000") + ".png", FileMode.Create);

                tex.SaveAsPng(fs, tex.Width, tex.Height);

                fs.Close();
            }
        }

        private void ListChallengeLevels()
        {
            LevelInfo[] info = Level_QuestMap.QuestInfo;

            foreach (LevelInfo t in info)
            {
                int v = (int)t.times[0];
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            if (fatalfail != null)
            {
                fatalfail.Draw();
                base.Draw(gameTime);
                return;
            }

            // Non-premultiplied blending is set every frame before any scene drawing.
            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // Before the scene manager exists, the back buffer is cleared to black and only the
            // startup screen is drawn, if there is one.
            if (scenesnew == null)
            {
                Global.graphics.GraphicsDevice.SetRenderTarget(null);
                Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0.0f, 0);

                if (startupscreen != null)
                {
                    startupscreen.Draw();
                }
            }

            else
            {
                scenesnew.Draw();
            }

            // Drawn after the scene, so these overlays sit on top of it.
            Saving.Draw();

            if (Global.keywon != null)
            {
                Global.keywon.Draw();
            }

            if (framerate != null)
            {
                framerate.Draw(gameTime);
            }

            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// Shows a fading saving notice. Start holds it at full opacity, Update counts down and fades
    /// it, and Draw skips all work once alpha is zero. Alpha starts at zero, so nothing shows until
    /// Start is called.
    /// </summary>
    public static class Saving
    {
        private static SpriteBatch batch;
        private static float alpha;
        private static int ticks;

        /// <summary>
        /// Runs on first use of the class, so the graphics device must already exist by then.
        /// </summary>
        static Saving()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }

        public static void Start()
        {
            // Holds for 60 updates, then fades by 0.02 per update, taking 50 more updates. At 60
            // updates per second that is about one second of hold and under one second of fade.
            ticks = 60;
            alpha = 1.0f;
        }

        public static void Update()
        {
            if (ticks > 0)
            {
                ticks--;
                return;
            }

            // Clamped to exactly zero because repeated float subtraction may not land on zero, and
            // Draw tests alpha == 0 exactly.
            if ((alpha -= 0.02f) < 0)
            {
                alpha = 0;
            }
        }

        public static void Draw()
        {
            if (alpha == 0)
            {
                return;
            }

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            string text = TextMan.GetString("SAVING");

            // Centred horizontally, 128 pixels above the bottom edge.
            Vector2 pos = new Vector2(Global.screenWidth / 2, Global.screenHeight - 128);
            Vector4 color = Global.shuggygreen.ToVector4();
            // Only the alpha channel of the green colour changes as it fades.
            color.W = alpha;

            TextMan.DrawText(batch, pos, text, new Color(color), 1, 0, TextMan.DrawFlags.HorCentre, true);

            batch.End();
        }
    }

    /// <summary>
    /// Counts drawn frames over each second of game time and shows the last full count in the
    /// top-left corner.
    /// </summary>
    public class FrameRateCounter : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game) : base(game)
        {
            spriteBatch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of resetting to zero keeps the overshoot, so
                // later windows stay aligned to game time.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Counted in Draw, not Update, so the figure is drawn frames, which can differ from
            // updates under a fixed time step.
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The font is loaded on the background thread and may still be null.
            if (Global.gamefont != null)
            {
                // Black text one pixel down and right of the white text acts as a drop shadow.
                spriteBatch.DrawString(Global.gamefont, fps, new Vector2(33, 33), Color.Black);
                spriteBatch.DrawString(Global.gamefont, fps, new Vector2(32, 32), Color.White);
            }

            spriteBatch.End();
        }
    }

    /// <summary>
    /// Holds a caught exception and draws its message and stack trace on a black screen, replacing
    /// all other drawing.
    /// </summary>
    public class FatalFail
    {
        private const float SCALE = 0.7f;

        private SpriteBatch batch;
        private Exception e;

        public FatalFail(Exception e)
        {
            this.batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            this.e = e;
        }

        public void Draw()
        {
            // Binds the back buffer first, since the failure may have happened with a render
            // target still bound.
            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0.0f, 0);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Vector2 pos = new Vector2(Global.screenWidth / 2f, 64);

            // Wraps to the screen width minus 64 pixels on each side, starting 64 pixels from the
            // top.
            string text = TextMan.LineBreak(e.Message, Global.screenWidth - 128f, false);

            TextMan.DrawText(batch, pos, text, Color.White, 1, 0, TextMan.DrawFlags.HorCentre, false);

            Vector2 size = TextMan.MeasureText(text);
            // The stack trace starts 32 pixels below the wrapped message.
            pos.Y += size.Y + 32;

            // The text is drawn at 0.7 scale, so the wrap width is divided by SCALE. At 1280 wide,
            // 1152 / 0.7 is about 1646 unscaled units, which comes out at 1152 pixels on screen.
            text = TextMan.LineBreak(e.StackTrace, ((Global.screenWidth - 128f) / SCALE), false);

            TextMan.DrawText(batch, pos, text, Color.White, SCALE, 0, TextMan.DrawFlags.HorCentre, false);

            batch.End();

        }
    }

}
