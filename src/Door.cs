using Microsoft.Xna.Framework;

namespace Shuggy
{
    // SKELETON: declarations only, to be written for real.
    class Door : Activated
    {
        public Door(LevelReader r, LevelData l) : base(r, l) { }
    }

    class ZappyDoor : Activated
    {
        public ZappyDoor(LevelReader r, LevelData l) : base(r, l) { }
        public bool Open() { return false; }
    }

    class LavaFish : GameObject
    {
        public LavaFish(LevelReader r, LevelData l) : base(r, l) { }
    }

    class Valve : GameObject
    {
        public Valve(LevelReader r, LevelData l) : base(r, l) { }
    }

    class Set4Boss_Boiler : GameObject
    {
        public Set4Boss_Boiler(Set4Boss_Spark spark, LevelData l) : base(l) { }
        public bool Complete() { return false; }
    }

    class Set4Boss_Spark : GameObject
    {
        public Set4Boss_Spark(Vector2 pos, bool a, bool b, LevelData l) : base(l) { }
    }

    class Explosion
    {
        public void Start(Vector2 pos) { }
        public void Update(Map map) { }
        public void Draw(Map map) { }
    }

    class SmokePlume
    {
        public SmokePlume(Vector2 pos) { }
        public void Increase() { }
        public void Update(Map map) { }
        public void Draw(Map map) { }
    }
}
