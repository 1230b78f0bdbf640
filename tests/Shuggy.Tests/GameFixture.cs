using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// Starts the real game once for the whole test run: Game1 opens its window (a display or
    /// Xvfb is needed), reads the text table and level files from the test folder and loads all
    /// content on its loader thread. Saves go to a fresh temporary folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        internal Game1 Game;
        public string SaveDir;
        static readonly FieldInfo keysField = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
        // Game.Run's loop also runs the work other threads queue for the UI thread; RunOneFrame
        // does not, and the loader thread waits on it to create graphics resources.
        static readonly MethodInfo threadingRun = typeof(Keyboard).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

        public GameFixture()
        {
            SaveDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shuggy-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SHUGGY_SAVE_DIR", SaveDir);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = new Game1();
            Frames(1);
            // The loader thread is done once the last level file is stored.
            for (int i = 0; i < 3000 && !Loaded; i++)
            {
                Frames(1);
            }
            Assert.True(Loaded, "content did not finish loading");
        }

        static bool Loaded
        {
            get
            {
                FieldInfo stage = typeof(Game1).GetField("loadstage", BindingFlags.NonPublic | BindingFlags.Static);
                return stage.GetValue(null).ToString() == "Done";
            }
        }

        /// <summary>
        /// Runs whole game frames: input, sound, scenes and drawing.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
                threadingRun.Invoke(null, null);
            }
        }

        /// <summary>
        /// Holds exactly these keys down on the keyboard the game reads.
        /// </summary>
        public static void Hold(params Keys[] keys)
        {
            keysField.SetValue(null, new List<Keys>(keys));
        }

        /// <summary>
        /// Presses and releases a key over a few calls of the given update, as a player would.
        /// </summary>
        public static void Tap(Keys key, Action update)
        {
            Hold(key);
            Input.Update();
            update();
            Hold();
            Input.Update();
            update();
        }

        /// <summary>
        /// Reads a field of any access by name, declared on the object's type or a base of it.
        /// </summary>
        internal static T Field<T>(object obj, string name)
        {
            FieldInfo field = null;
            for (Type type = obj.GetType(); field == null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return (T)field.GetValue(obj);
        }

        /// <summary>
        /// The scene on top of the manager's stack.
        /// </summary>
        internal static GameScene Top(SceneManager manager)
        {
            return Field<LinkedList<GameScene>>(manager, "scenes").First.Value;
        }

        public void Dispose()
        {
            Hold();
            if (Directory.Exists(SaveDir))
            {
                Directory.Delete(SaveDir, true);
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
