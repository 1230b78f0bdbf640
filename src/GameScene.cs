using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
    /// <summary>
    /// Base of every scene (protocol in SceneManager.cs). Also holds the two players' saves and
    /// storage devices, the storage selector asked for by pickstorage, and the tutorial cards.
    /// </summary>
    abstract class GameScene
    {
        public class Result
        {
            public enum Value
            {
                NewScene,
                Back,
                Quit,
                TitleScreen,
                MainMenu
            }

            public enum Transition
            {
                None,
                CircleOut,
                CircleIn
            }

            public Value value;
            public Transition trans;
            public GameScene next;
            public bool nest;
            public int backcount = 1;

            public Result(Value value) : this(value, Transition.None) { }
            public Result(Value value, Transition trans) : this(value, trans, 1) { }
            public Result(Value value, Transition trans, int backcount)
            {
                this.value = value;
                this.trans = trans;
                this.backcount = backcount;
            }
            public Result(GameScene next) : this(next, Transition.None) { }
            public Result(GameScene next, Transition trans) : this(next, trans, true) { }
            public Result(GameScene next, Transition trans, bool nest)
            {
                this.value = Value.NewScene;
                this.next = next;
                this.trans = trans;
                this.nest = nest;
            }
        }

        // Each player's save is one file in its own container, so deleting one leaves the other.
        const string SAVE_CONTAINER = "Save";
        const string SAVE_FILE = "savegame.dat";

        public static SaveGame savegame0 = new SaveGame();
        public static SaveGame savegame1 = new SaveGame();
        public static StorageDevice device0;
        public static StorageDevice device1;
        /// <summary>
        /// Set once the game is no longer a trial and player 1 has no device: the next UpdateBase
        /// opens the storage selector.
        /// </summary>
        protected static bool pickstorage;
        static IAsyncResult storageresult;

        HelpBox helpbox;
        SaveGame.Tutorial card;
        // Only scenes that run UpdateBase can dismiss a card, so the background demo never gets one.
        bool usesbase;

        public virtual Result Update() { return null; }
        public virtual bool Draw(out Texture2D target) { target = null; return false; }
        public virtual void DrawOver() { }
        public virtual void YoureDone() { }
        public virtual void InitScene() { }
        public virtual Result OverToYou() { return null; }
        public virtual Result BackToYou() { return null; }

        /// <summary>
        /// Returns true while the storage selector or a tutorial card is up; the scene then skips
        /// its own update.
        /// </summary>
        protected bool UpdateBase()
        {
            usesbase = true;
            if (storageresult != null)
            {
                if (!storageresult.IsCompleted)
                    return true;
                device0 = StorageDevice.EndShowSelector(storageresult);
                storageresult = null;
                if (device0 != null)
                {
                    // A save already on the chosen device is only replaced if the player says so.
                    StorageContainer container = OpenContainer(device0, 0);
                    bool exists = container.FileExists(SAVE_FILE);
                    container.Dispose();
                    if (exists)
                        ShowCard(SaveGame.Tutorial.OverwriteSaveGame);
                    else
                        Save(0);
                }
            }
            else if (pickstorage && !Global.Trial && !Global.GuideVisible && helpbox == null)
            {
                pickstorage = false;
                storageresult = StorageDevice.BeginShowSelector((PlayerIndex)ProfileSignInCheck.XBLAGamer1, null, null);
                return true;
            }

            if (helpbox == null && device0 != null && !device0.IsConnected)
            {
                device0 = null;
                ShowCard(SaveGame.Tutorial.MemoryUnitRemoved);
            }
            if (helpbox == null && device1 != null && !device1.IsConnected)
            {
                device1 = null;
                ShowCard(SaveGame.Tutorial.ProfileMemoryUnitRemoved);
            }

            if (helpbox == null)
                return false;

            // The storage cards can't close themselves. Select (or Action) closes a removal card;
            // on the overwrite card Select picks another device and X writes over the old save.
            if (!helpbox.goaway && helpbox.Settled)
            {
                bool select = Input.GameKeyUp(0, Input.GameKey.MenuSelect, true);
                if (card == SaveGame.Tutorial.OverwriteSaveGame)
                {
                    if (select)
                    {
                        device0 = null;
                        pickstorage = true;
                        helpbox.goaway = true;
                    }
                    else if (Input.GameKeyUp(0, Input.GameKey.XButton, true))
                    {
                        Save(0);
                        helpbox.goaway = true;
                    }
                }
                else if (card == SaveGame.Tutorial.MemoryUnitRemoved || card == SaveGame.Tutorial.ProfileMemoryUnitRemoved)
                {
                    helpbox.goaway = select || Input.GameKeyUp(0, Input.GameKey.Action, true);
                }
            }
            if (helpbox.Update())
            {
                helpbox.Dispose();
                helpbox = null;
            }
            return true;
        }

        protected void DrawBase()
        {
            if (helpbox != null)
                helpbox.Draw();
        }

        /// <summary>
        /// Shows a tutorial card once per save: force shows it even if done before (the player
        /// asked for it), save writes the record straight away.
        /// </summary>
        protected void LaunchTutorial(SaveGame.Tutorial tut, bool force, bool save)
        {
            if (!usesbase || helpbox != null || (!force && savegame0.TutDone(tut)))
                return;
            savegame0.MarkTutDone(tut);
            if (save)
                Save(0);
            ShowCard(tut);
        }

        void ShowCard(SaveGame.Tutorial tut)
        {
            card = tut;
            helpbox = new HelpBox(tut);
        }

        protected static void Save(int player)
        {
            StorageDevice device = player == 0 ? device0 : device1;
            if (device == null || !device.IsConnected)
                return;
            Saving.Start();
            StorageContainer container = OpenContainer(device, player);
            (player == 0 ? savegame0 : savegame1).Save(container, SAVE_FILE);
            container.Dispose();
        }

        /// <summary>
        /// Reads the player's save into a fresh record, which replaces savegame0/1 whatever the
        /// outcome (the caller starts afresh on an error).
        /// </summary>
        protected static SaveGame.LoadError Load(int player)
        {
            StorageDevice device = player == 0 ? device0 : device1;
            if (device == null || !device.IsConnected)
                return SaveGame.LoadError.NotConnected;
            SaveGame save = new SaveGame();
            StorageContainer container = OpenContainer(device, player);
            SaveGame.LoadError error = save.Load(container, SAVE_FILE);
            container.Dispose();
            if (player == 0)
                savegame0 = save;
            else
                savegame1 = save;
            return error;
        }

        protected static void DeleteContainer(int player)
        {
            StorageDevice device = player == 0 ? device0 : device1;
            if (device != null)
                device.DeleteContainer(SAVE_CONTAINER + player);
        }

        static StorageContainer OpenContainer(StorageDevice device, int player)
        {
            return OpenContainer(device, SAVE_CONTAINER + player);
        }

        public static StorageContainer OpenContainer(StorageDevice device, string name)
        {
            return device.EndOpenContainer(device.BeginOpenContainer(name, null, null));
        }
    }
}
