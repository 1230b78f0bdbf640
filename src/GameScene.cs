using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
    // SKELETON: declarations only, to be written for real.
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

        public static SaveGame savegame0 = new SaveGame();
        public static SaveGame savegame1 = new SaveGame();
        public static StorageDevice device0;
        public static StorageDevice device1;
        protected static bool pickstorage;

        public virtual Result Update() { return null; }
        public virtual bool Draw(out Texture2D target) { target = null; return false; }
        public virtual void DrawOver() { }
        public virtual void YoureDone() { }
        public virtual void InitScene() { }
        public virtual Result OverToYou() { return null; }
        public virtual Result BackToYou() { return null; }
        protected bool UpdateBase() { return false; }
        protected void DrawBase() { }
        protected static void Save(int player) { }
        protected static SaveGame.LoadError Load(int player) { return SaveGame.LoadError.None; }
        protected static void DeleteContainer(int player) { }
        protected void LaunchTutorial(SaveGame.Tutorial tut, bool force, bool markdone) { }
    }
}
