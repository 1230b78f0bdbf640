using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    // SKELETON: declarations only, to be written for real.
    class GameObject
    {
        [Flags]
        public enum UpdateAction
        {
            None = 0,
            Remove = 1,
            Death = 2,
            GemBlobs = 4,
            NetworkDeathMessageReceived = 8
        }

        [Flags]
        public enum HitAction
        {
            None = 0,
            Death = 1,
            Remove = 2,
            Score = 4,
            Grow = 8,
            Shrink = 0x10,
            Pup_GemBurst = 0x20,
            Pup_Invuln = 0x40,
            Pup_MegaJump = 0x80,
            Pup_Rotate = 0x100,
            Pup_SuperJump = 0x200,
            Pup_Vacuum = 0x400,
            Pup_Zappy = 0x800
        }

        [Flags]
        public enum Flags : long
        {
            None = 0,
            Activated = 1L << 0,
            AddStar = 1L << 1,
            AddWave = 1L << 2,
            AffectOnce = 1L << 3,
            AllowSuckIn = 1L << 4,
            AllowWarpTransport = 1L << 5,
            AlwaysRun = 1L << 6,
            Animated = 1L << 7,
            AvoidHoles = 1L << 8,
            AwardsPushback = 1L << 9,
            BackGround = 1L << 10,
            Base = 1L << 11,
            BounceNormal = 1L << 12,
            BounceVector = 1L << 13,
            CantRotate = 1L << 14,
            CapVectorX = 1L << 15,
            Carrier = 1L << 16,
            Collectable = 1L << 17,
            Collidable = 1L << 18,
            Dangerous = 1L << 19,
            Diag = 1L << 20,
            DieOnCrush = 1L << 21,
            DieWithDataReset = 1L << 22,
            DontDrawInSpecialSequence = 1L << 23,
            DontFreezeWithTagman = 1L << 24,
            DontSpeedupOnEnemyCollision = 1L << 25,
            Draw = 1L << 26,
            EarlyRemove = 1L << 27,
            FACEOVERLAY = 1L << 28,
            FINDRAW = 1L << 29,
            ForeGround = 1L << 30,
            FreezeRespawnDying = 1L << 31,
            HURTSPIDER = 1L << 32,
            Hard = 1L << 33,
            Heavy = 1L << 34,
            HitLava = 1L << 35,
            HitUpDown = 1L << 36,
            HitsPlayer = 1L << 37,
            INVISIBLEOBSTACLE = 1L << 38,
            IgnoreMapPosition = 1L << 39,
            InWater = 1L << 40,
            Interactive = 1L << 41,
            KillPlayer = 1L << 42,
            LIGHTING = 1L << 43,
            Liftable = 1L << 44,
            MapOn = 1L << 45,
            Mask = 1L << 46,
            NeverDraw = 1L << 47,
            No360 = 1L << 48,
            NoCollide = 1L << 49,
            NoDeath = 1L << 50,
            NoEcho = 1L << 51,
            NoRender = 1L << 52,
            NoRotate = 1L << 53,
            NotSaved = 1L << 54,
            NotSparkly = 1L << 55,
            OneWayUp = 1L << 56,
            Optional = 1L << 57,
            Overlay = 1L << 58,
            PauseDraw = 1L << 59,
            PhysicsCollide = 1L << 60,
            Platform = 1L << 61,
            PlatformHitType = 1L << 62,
            Popable = 0,
            PushAbove = 0,
            Pushable = 0,
            RENDERED1 = 0,
            RENDERED2 = 0,
            RENDERED4 = 0,
            SHOOTABLE = 0,
            SHUGGY = 0,
            ShouldDie = 0,
            Solid = 0,
            SolidUpdate = 0,
            StickToGround = 0,
            ThroughWalls = 0,
            Trigger = 0,
            UNAFFECTEDBYINDUCTION = 0,
            Unmovable = 0,
            Update = 0,
        }

        static int nextid;
        protected static bool movecarry;

        protected int id = -1;
        protected Flags ab;
        protected Vector2 pos;
        protected Vector2 vector;
        protected Vector2 startpos;
        protected float scale = 1;
        protected float alpha = 1;
        protected float depth;
        protected int frame;
        protected int startframe;
        protected SpriteSheetStrip texstrip;
        protected Direction stick;
        protected Vector2? origin;
        protected Vector2? renderOffset;
        protected SpriteEffects effects;
        protected LevelData levdata;
        protected SoundEffect soundeffect;
        protected float appear = 1;
        protected uint receivedMessageID;
        protected Vector2 startOrigin;
        public uint MultiPlayerID;
        public int UpdateMultiPlayerTicker;

        public GameObject(LevelData levdata) { this.levdata = levdata; }
        public GameObject(Direction up, LevelData levdata) { this.levdata = levdata; }
        public GameObject(LevelReader reader, LevelData levdata) { this.levdata = levdata; }

        public static void ResetID() { nextid = 0; }

        public int Id { get { return id; } }
        public bool Die { get; set; }
        public int Frame { get { return frame; } }
        protected Vector2 NormalSize { get; set; }
        public Vector2 Pos { get { return pos; } set { pos = value; } }
        public Vector2 Vector { get { return vector; } }
        public Vector2 Size { get { return NormalSize * scale; } }
        public float Scale { get { return scale; } }
        public Vector2 Centre { get { return pos + Size / 2; } }
        public Vector2 TopCentre { get { return pos; } }
        public Vector2 BottomCentre { get { return pos; } }
        protected Vector2 CentreLeft { get { return pos; } }
        protected Vector2 CentreRight { get { return pos; } }
        public Vector2 TopLeft { get { return pos; } }
        public Vector2 BottomRight { get { return pos + Size; } }
        protected Direction Up { get; set; }
        public bool Heavy { get { return false; } }
        public bool Solid { get { return false; } }
        public bool AlwaysUpdate { get { return false; } }
        public bool StarAppear { get; set; }
        public bool ShuggyBites { get; set; }
        public bool RotateKeepUp { get; set; }

        public virtual UpdateAction Update(Map map, GameObjects objects) { return UpdateAction.None; }
        public virtual void PostUpdate(Map map, GameObjects objects) { }
        public virtual void Init(Map map, GameObjects objects) { }
        public virtual bool Popable { get { return true; } }
        public virtual HitAction PlayerHit() { return HitAction.None; }
        public virtual bool Rotate(MapRotation rotate, bool start) { return true; }
        public virtual void Draw(RenderOpts render, Map map) { }
        public virtual void DrawBackGround(RenderOpts render, Map map, bool overlay) { }
        public virtual void DrawMidGround(RenderOpts render, Map map, bool overlay) { }
        public virtual void DrawForeGround(RenderOpts render, Map map, bool overlay) { }
        public virtual bool Collide(GameObject obj, Vector2 pos, Vector2 size, Direction dirn, out float newpos) { newpos = 0; return false; }
        public virtual void ShuntDown(Map map, float amount) { }
        public virtual void Vacuum(Vector2 pos, float strength) { }
        public virtual void ApplyNetworkGameData(MultiplayerMessages.ReceivedMessage incomingMessage) { }
        public void Popped() { }
        protected Direction Move(Map map, GameObjects objects) { return Direction.None; }
        protected Direction Move(Map map, GameObjects objects, GameObject carrier) { return Direction.None; }
        protected UpdateAction BaseUpdate(Map map, GameObjects objects) { return UpdateAction.None; }
        protected void Draw(RenderOpts render, Map map, Color color, Vector2 scale, float angle) { }
        protected void Draw(RenderOpts render, Map map, Color color) { }
        protected void DrawExtra(RenderOpts render, Map map, ShugTex tex, Vector2 offset, Color color, Vector2 scale, Vector2 origin, float angle) { }
        protected void DrawExtra(RenderOpts render, Map map, Vector2 offset, Color color, Vector2 scale, Vector2 origin, float angle) { }
        public bool Hit(GameObject obj) { return false; }
        public bool Hit(Vector2 pos, Vector2 size) { return false; }
        protected bool HorLineUp(Vector2 pos, Vector2 size) { return false; }
        protected bool VerLineUp(Vector2 pos, Vector2 size) { return false; }
        public bool CheckAboveBelow(Vector2 pos, Vector2 size, bool flag) { return false; }
        protected Vector2 GetLocalPos(Vector2 local) { return local; }
        protected Matrix GetRotateMatrix() { return Matrix.Identity; }
        protected Random ConsistentRandom() { return new Random(0); }
    }

    class GameObjects
    {
        public List<GameObject> all;
        public List<GameObject> solid;
        public List<MapRotation> rotates;
        public List<Player> players;
        public int[] idmap;

        public GameObject GetObj(int id)
        {
            return all[idmap[id]];
        }
    }

    class Activated : GameObject
    {
        public enum Type
        {
            Normal
        }

        protected bool active;

        public Activated(LevelData levdata) : base(levdata) { }
        public Activated(LevelReader reader, LevelData levdata) : base(reader, levdata) { }

        public virtual void Kick() { }
        public void Activate() { active = true; }
    }
}
