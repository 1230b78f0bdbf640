using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Base of every level object. Positions are in tiles; pos is the top-left of the world box.
    /// vector is in the object's own frame: +Y is away from Up, so an object whose Up is Right
    /// falls to the left. Move turns it into world space and reports the hit sides in the same
    /// own frame.
    /// </summary>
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
            Popable = 1 << 0,       // pops at the end of a level (the default)
            Solid = 1 << 1,         // stops other objects' moves
            Hard = 1 << 2,          // solid too (one-way platforms)
            Pushable = 1 << 3,      // solid too (block platforms)
            HitUpDown = 1 << 4,     // solid too (blocks)
            Trigger = 1 << 5,       // solid switch that sinks through the map
            OneWayUp = 1 << 6,      // only stops things coming down onto it
            Heavy = 1 << 7,         // pushes blocks and presses switches
            Unmovable = 1 << 8,     // passes through solid objects and never rides on them
            ThroughWalls = 1 << 9,  // the map does not stop its moves
            BounceVector = 1 << 10, // a blocked move reverses that part of vector instead of zeroing it
            ShouldDie = 1 << 11,    // removed on its next update
            NoRotate = 1 << 12,     // stays put when the map turns
            BackGround = 1 << 13,   // drawn behind the map
            ForeGround = 1 << 14,   // drawn over the map's foreground
            Overlay = 1 << 15,      // drawn in the second pass of its layer
            NeverDraw = 1 << 16,
            AlwaysRun = 1 << 17,    // updated while the level is dying
            Animated = 1 << 18,     // likewise
            // Set or cleared by their objects but read by nothing: no-ops.
            Activated = 0, AddStar = 0, AddWave = 0, AffectOnce = 0, AllowSuckIn = 0, AllowWarpTransport = 0,
            AvoidHoles = 0, AwardsPushback = 0, Base = 0, BounceNormal = 0, CantRotate = 0, CapVectorX = 0,
            Carrier = 0, Collectable = 0, Collidable = 0, Dangerous = 0, Diag = 0, DieOnCrush = 0,
            DieWithDataReset = 0, DontDrawInSpecialSequence = 0, DontFreezeWithTagman = 0,
            DontSpeedupOnEnemyCollision = 0, Draw = 0, EarlyRemove = 0, FACEOVERLAY = 0, FINDRAW = 0,
            FreezeRespawnDying = 0, HURTSPIDER = 0, HitLava = 0, HitsPlayer = 0, INVISIBLEOBSTACLE = 0,
            IgnoreMapPosition = 0, InWater = 0, Interactive = 0, KillPlayer = 0, LIGHTING = 0, Liftable = 0,
            MapOn = 0, Mask = 0, No360 = 0, NoCollide = 0, NoDeath = 0, NoEcho = 0, NoRender = 0,
            NotSaved = 0, NotSparkly = 0, Optional = 0, PauseDraw = 0, PhysicsCollide = 0, Platform = 0,
            PlatformHitType = 0, PushAbove = 0, RENDERED1 = 0, RENDERED2 = 0, RENDERED4 = 0, SHOOTABLE = 0,
            SHUGGY = 0, SolidUpdate = 0, StickToGround = 0, UNAFFECTEDBYINDUCTION = 0, Update = 0,
        }

        const Flags SOLID = Flags.Solid | Flags.Hard | Flags.Pushable | Flags.HitUpDown | Flags.Trigger;
        // A swept box starts this far inside the mover and keeps this far off its sides, so a move
        // meets what touches it ahead (a block to push) but not what only touches it beside.
        const float EDGE = 0.001f;

        static int nextid;
        // True while a held Collectable moves with its carrier.
        protected static bool movecarry;

        protected int id = -1;
        protected Flags ab = Flags.Popable;
        protected Vector2 pos;
        protected Vector2 vector;
        protected Vector2 startpos;
        protected float scale = 1;
        protected float alpha = 1;
        protected float depth;
        protected int frame;
        protected int startframe;
        protected SpriteSheetStrip texstrip;
        // Side (own frame) it rests on; anything but None rides on solid objects that move.
        protected Direction stick;
        // Texture pixels; the frame's centre when null.
        protected Vector2? origin;
        // Own-frame tiles at scale 1 from the top-left to the draw anchor; the box centre when null.
        protected Vector2? renderOffset;
        protected SpriteEffects effects;
        protected LevelData levdata;
        protected SoundEffect soundeffect;
        // Fades in from 0 after StarAppear; drawn faded and harmless until 1.
        protected float appear = 1;
        protected uint receivedMessageID;
        protected Vector2 startOrigin;
        public uint MultiPlayerID;
        public int UpdateMultiPlayerTicker;

        Vector2? normalsize;

        public GameObject(LevelData levdata)
        {
            this.levdata = levdata;
            Up = Direction.Up;
        }

        public GameObject(Direction up, LevelData levdata) : this(levdata)
        {
            Up = up;
        }

        /// <summary>
        /// Reads the common header: Single x, Single y, Single scale, Int32 up. A null reader
        /// reads nothing and leaves the id at -1.
        /// </summary>
        public GameObject(LevelReader reader, LevelData levdata) : this(levdata)
        {
            if (reader == null)
                return;
            pos.X = reader.ReadSingle();
            pos.Y = reader.ReadSingle();
            scale = reader.ReadSingle();
            Up = (Direction)reader.ReadInt32();
            startpos = pos;
            id = nextid++;
        }

        public static void ResetID() { nextid = 0; }

        public int Id { get { return id; } }
        public bool Die
        {
            get { return (ab & Flags.ShouldDie) != 0; }
            set { if (value) ab |= Flags.ShouldDie; else ab &= ~Flags.ShouldDie; }
        }
        public int Frame { get { return frame; } }
        /// <summary>
        /// Unscaled size in the own frame; by default the first frame's size at 32 pixels a tile.
        /// </summary>
        protected Vector2 NormalSize
        {
            get
            {
                if (normalsize.HasValue) return normalsize.Value;
                return texstrip == null ? Vector2.One : texstrip[0].Size / TileInfo.SIZE;
            }
            set { normalsize = value; }
        }
        public Vector2 Pos { get { return pos; } set { pos = value; } }
        public Vector2 Vector { get { return vector; } }
        /// <summary>
        /// World size: NormalSize * scale, turned on its side when Up is Left or Right.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                Vector2 s = NormalSize * scale;
                return (Turns & 1) == 0 ? s : new Vector2(s.Y, s.X);
            }
        }
        public float Scale { get { return scale; } }
        public Vector2 Centre { get { return pos + Size / 2; } }
        public Vector2 TopCentre { get { return new Vector2(pos.X + Size.X / 2, pos.Y); } }
        public Vector2 BottomCentre { get { return new Vector2(pos.X + Size.X / 2, pos.Y + Size.Y); } }
        protected Vector2 CentreLeft { get { return new Vector2(pos.X, pos.Y + Size.Y / 2); } }
        protected Vector2 CentreRight { get { return new Vector2(pos.X + Size.X, pos.Y + Size.Y / 2); } }
        public Vector2 TopLeft { get { return pos; } }
        public Vector2 BottomRight { get { return pos + Size; } }
        protected Direction Up { get; set; }
        public bool Heavy { get { return (ab & Flags.Heavy) != 0; } }
        public bool Solid { get { return (ab & SOLID) != 0; } }
        public bool AlwaysUpdate { get { return (ab & (Flags.AlwaysRun | Flags.Animated)) != 0; } }
        /// <summary>
        /// Setting it makes the object fade in again.
        /// </summary>
        public bool StarAppear { get { return appear < 1; } set { appear = value ? 0 : 1; } }
        public bool ShuggyBites { get; set; }
        /// <summary>
        /// Keeps Up when the map turns (the player), instead of turning with it.
        /// </summary>
        public bool RotateKeepUp { get; set; }

        // Quarter turns clockwise from Up to this object's Up.
        int Turns
        {
            get
            {
                int n = 0;
                for (int d = (int)Up; d > 1; d >>= 1)
                    n++;
                return n;
            }
        }

        static Vector2 Turn(Vector2 v, int n)
        {
            for (n &= 3; n > 0; n--)
                v = new Vector2(-v.Y, v.X);
            return v;
        }

        static Direction Turn(Direction d, int n)
        {
            int b = (int)d & 15;
            n &= 3;
            return (Direction)(((b << n) | (b >> (4 - n))) & 15);
        }

        public virtual UpdateAction Update(Map map, GameObjects objects)
        {
            return BaseUpdate(map, objects);
        }

        /// <summary>
        /// GameObject's own update, for subclasses that skip their parent's.
        /// </summary>
        protected UpdateAction BaseUpdate(Map map, GameObjects objects)
        {
            if (appear < 1)
                appear = Math.Min(appear + 1 / 32f, 1);
            return Die ? UpdateAction.Remove : UpdateAction.None;
        }

        public virtual void PostUpdate(Map map, GameObjects objects) { }
        public virtual void Init(Map map, GameObjects objects) { }
        public virtual bool Popable { get { return (ab & Flags.Popable) != 0; } }
        public virtual HitAction PlayerHit() { return HitAction.None; }

        /// <summary>
        /// Called at the start of a map rotation and again once the map has turned. On the second
        /// call an object whose centre is in the turning square moves with it, and its Up turns
        /// too unless RotateKeepUp. Returns true when it moved.
        /// </summary>
        public virtual bool Rotate(MapRotation rotate, bool start)
        {
            if (start || (ab & Flags.NoRotate) != 0)
                return false;
            Vector2 c = Centre;
            Vector2 s = startpos + Size / 2;
            if (rotate.Rotate(ref c) == 0)
                return false;
            rotate.Rotate(ref s);
            if (!RotateKeepUp)
                Up = Turn(Up, rotate.Clockwise ? 1 : 3);
            pos = c - Size / 2;
            startpos = s - Size / 2;
            return true;
        }

        public virtual void ShuntDown(Map map, float amount) { pos.Y += amount; }
        public virtual void Vacuum(Vector2 pos, float strength) { }
        public virtual void ApplyNetworkGameData(MultiplayerMessages.ReceivedMessage incomingMessage) { }

        /// <summary>
        /// Called just before a popped object is removed: its looping sound stops with it.
        /// </summary>
        public void Popped()
        {
            if (soundeffect != null)
                soundeffect.Stop(true);
        }

        /// <summary>
        /// Called on solid objects for a box swept by obj's move in world direction dirn. Stops it
        /// at this object's facing edge, unless obj already overlaps this object.
        /// </summary>
        public virtual bool Collide(GameObject obj, Vector2 pos, Vector2 size, Direction dirn, out float newpos)
        {
            newpos = 0;
            if (((ab & Flags.OneWayUp) != 0 && dirn != Direction.Down) || Hit(obj) || !Hit(pos, size))
                return false;
            switch (dirn)
            {
                case Direction.Right: newpos = this.pos.X; break;
                case Direction.Left: newpos = this.pos.X + Size.X; break;
                case Direction.Down: newpos = this.pos.Y; break;
                default: newpos = this.pos.Y + Size.Y; break;
            }
            return true;
        }

        protected Direction Move(Map map, GameObjects objects)
        {
            return Move(map, objects, null);
        }

        /// <summary>
        /// Moves by vector, X then Y, stopping at the map and at solid objects (not the carrier).
        /// A blocked part of vector is zeroed, or reversed with BounceVector. Objects resting on
        /// a solid object move with it.
        /// </summary>
        protected Direction Move(Map map, GameObjects objects, GameObject carrier)
        {
            int turns = Turns;
            Vector2 step = Turn(vector, turns);
            Vector2 start = pos;
            Direction hit = MoveAxis(map, objects, carrier, step.X, true) | MoveAxis(map, objects, carrier, step.Y, false);
            float bounce = (ab & Flags.BounceVector) != 0 ? -1 : 0;
            if ((hit & (Direction.Left | Direction.Right)) != 0)
                step.X *= bounce;
            if ((hit & (Direction.Up | Direction.Down)) != 0)
                step.Y *= bounce;
            vector = Turn(step, 4 - turns);

            Vector2 moved = pos - start;
            if (moved != Vector2.Zero && Solid && objects != null && !movecarry)
            {
                for (int i = 0; i < objects.all.Count; i++)
                {
                    GameObject o = objects.all[i];
                    if (o != this && o != carrier && o.stick != Direction.None && (o.ab & Flags.Unmovable) == 0
                        && o.RestsOn(start, Size))
                    {
                        Vector2 keep = o.vector;
                        o.vector = Turn(moved, 4 - o.Turns);
                        o.Move(map, objects, this);
                        o.vector = keep;
                    }
                }
            }
            return Turn(hit, 4 - turns);
        }

        // Moves d along one world axis through the box swept ahead of the object.
        Direction MoveAxis(Map map, GameObjects objects, GameObject carrier, float d, bool hor)
        {
            if (d == 0)
                return Direction.None;
            Vector2 size = Size;
            Vector2 rpos, rsize;
            Direction dirn;
            if (hor)
            {
                dirn = d > 0 ? Direction.Right : Direction.Left;
                rpos = new Vector2(d > 0 ? pos.X + size.X - EDGE : pos.X + d, pos.Y + EDGE);
                rsize = new Vector2(Math.Abs(d) + EDGE, size.Y - 2 * EDGE);
            }
            else
            {
                dirn = d > 0 ? Direction.Down : Direction.Up;
                rpos = new Vector2(pos.X + EDGE, d > 0 ? pos.Y + size.Y - EDGE : pos.Y + d);
                rsize = new Vector2(size.X - 2 * EDGE, Math.Abs(d) + EDGE);
            }

            // Nearest blocking edge ahead; the map first, then the solid objects but for held ones.
            bool blocked = false;
            float edge, near = 0;
            if (map != null && (ab & (Flags.ThroughWalls | Flags.Trigger)) == 0 && map.Collide(rpos, rsize, dirn, out edge))
            {
                near = edge;
                blocked = true;
            }
            if (objects != null && (ab & Flags.Unmovable) == 0)
            {
                foreach (GameObject o in objects.solid)
                {
                    if (o != this && o != carrier && (o as Collectable)?.Carried != true && o.Collide(this, rpos, rsize, dirn, out edge)
                        && (!blocked || (d > 0 ? edge < near : edge > near)))
                    {
                        near = edge;
                        blocked = true;
                    }
                }
            }

            float from = hor ? pos.X : pos.Y;
            float to = from + d;
            if (blocked)
            {
                // Never moves backwards, even if it starts inside a solid.
                to = d > 0 ? Math.Max(from, near - (hor ? size.X : size.Y)) : Math.Min(from, near);
            }
            if (hor)
                pos.X = to;
            else
                pos.Y = to;
            return blocked ? dirn : Direction.None;
        }

        /// <summary>
        /// Draws texstrip[frame] at the draw anchor, turned to Up.
        /// </summary>
        protected void Draw(RenderOpts render, Map map, Color color, Vector2 scale, float angle)
        {
            ShugTex tex = texstrip[frame];
            DrawExtra(render, map, tex, Vector2.Zero, color, scale, origin ?? tex.Centre, angle);
        }

        protected void Draw(RenderOpts render, Map map, Color color)
        {
            Draw(render, map, color, Vector2.One, 0);
        }

        public virtual void Draw(RenderOpts render, Map map)
        {
            if (texstrip != null)
                Draw(render, map, Color.White);
        }

        /// <summary>
        /// Draws tex offset (own-frame tiles at scale 1) from the draw anchor; alpha, appear,
        /// effects, depth and the object's scale apply.
        /// </summary>
        protected void DrawExtra(RenderOpts render, Map map, ShugTex tex, Vector2 offset, Color color, Vector2 scale, Vector2 origin, float angle)
        {
            color.A = (byte)(color.A * alpha * appear);
            Vector2 at = pos + GetLocalPos((renderOffset ?? NormalSize / 2) * this.scale) + Turn(offset * this.scale, Turns);
            Map.RenderArgs args = new Map.RenderArgs(render.masked, tex, at, color,
                angle + Global.AngleFromDirn(Up), origin, scale * this.scale, effects, depth);
            if ((ab & Flags.NoRotate) != 0)
                map.DrawNoRotate(ref args);
            else
                map.DrawOnMap(ref args);
        }

        protected void DrawExtra(RenderOpts render, Map map, Vector2 offset, Color color, Vector2 scale, Vector2 origin, float angle)
        {
            DrawExtra(render, map, texstrip[frame], offset, color, scale, origin, angle);
        }

        /// <summary>
        /// Draws texstrip[frame] stretched over the world box from pos.
        /// </summary>
        protected void DrawOverBox(RenderOpts render, Map map, Color tint)
        {
            ShugTex tex = texstrip[frame];
            Map.RenderArgs args = new Map.RenderArgs(render.masked, tex, pos);
            args.scale = Size * TileInfo.SIZE / tex.Size;
            args.tint = tint;
            map.DrawOnMap(ref args);
        }

        public virtual void DrawBackGround(RenderOpts render, Map map, bool overlay) { DrawLayer(render, map, overlay, Flags.BackGround); }
        public virtual void DrawMidGround(RenderOpts render, Map map, bool overlay) { DrawLayer(render, map, overlay, Flags.None); }
        public virtual void DrawForeGround(RenderOpts render, Map map, bool overlay) { DrawLayer(render, map, overlay, Flags.ForeGround); }

        // Level draws each layer twice, the second time for Overlay objects.
        void DrawLayer(RenderOpts render, Map map, bool overlay, Flags layer)
        {
            Flags own = (ab & Flags.NeverDraw) != 0 ? Flags.NeverDraw
                : (ab & Flags.BackGround) != 0 ? Flags.BackGround : ab & Flags.ForeGround;
            if (own == layer && ((ab & Flags.Overlay) != 0) == overlay)
                Draw(render, map);
        }

        public bool Hit(GameObject obj)
        {
            return Hit(obj.pos, obj.Size);
        }

        /// <summary>
        /// The boxes overlap; touching edges do not count.
        /// </summary>
        public bool Hit(Vector2 pos, Vector2 size)
        {
            return HorLineUp(pos, size) && VerLineUp(pos, size);
        }

        // The boxes share some height, so they meet moving sideways.
        protected bool HorLineUp(Vector2 pos, Vector2 size)
        {
            return FltCmp.LT(pos.Y, this.pos.Y + Size.Y) && FltCmp.GT(pos.Y + size.Y, this.pos.Y);
        }

        // The boxes share some width, so they meet moving up or down.
        protected bool VerLineUp(Vector2 pos, Vector2 size)
        {
            return FltCmp.LT(pos.X, this.pos.X + Size.X) && FltCmp.GT(pos.X + size.X, this.pos.X);
        }

        /// <summary>
        /// The box lies across this object's bottom edge (below) or top edge, relative to Up.
        /// </summary>
        public bool CheckAboveBelow(Vector2 pos, Vector2 size, bool below)
        {
            return Touches(below ? Direction.Down : Direction.Up, pos, size);
        }

        // The box lies across this object's edge on the given own-frame side.
        bool Touches(Direction side, Vector2 pos, Vector2 size)
        {
            side = Turn(side, Turns);
            if (side == Direction.Up || side == Direction.Down)
            {
                float y = side == Direction.Up ? this.pos.Y : this.pos.Y + Size.Y;
                return VerLineUp(pos, size) && FltCmp.LE(pos.Y, y) && FltCmp.GE(pos.Y + size.Y, y);
            }
            float x = side == Direction.Left ? this.pos.X : this.pos.X + Size.X;
            return HorLineUp(pos, size) && FltCmp.LE(pos.X, x) && FltCmp.GE(pos.X + size.X, x);
        }

        // The box's facing side meets this object's edge on its stick side.
        bool RestsOn(Vector2 pos, Vector2 size)
        {
            Direction side = Turn(stick, Turns);
            if (side == Direction.Up)
                pos.Y += size.Y;
            if (side == Direction.Left)
                pos.X += size.X;
            if (side == Direction.Up || side == Direction.Down)
                size.Y = 0;
            else
                size.X = 0;
            return Touches(stick, pos, size);
        }

        /// <summary>
        /// A point in the own-frame box (0..NormalSize*scale) as a world offset from pos.
        /// </summary>
        protected Vector2 GetLocalPos(Vector2 local)
        {
            return Turn(local - NormalSize * scale / 2, Turns) + Size / 2;
        }

        protected Matrix GetRotateMatrix()
        {
            return Matrix.CreateRotationZ(-Global.AngleFromDirn(Up));
        }

        /// <summary>
        /// Seeded from the id and start position, so a level object draws the same numbers every
        /// time the level loads.
        /// </summary>
        protected Random ConsistentRandom()
        {
            return new Random(id * 7919 + (int)(pos.X * 64) * 4099 + (int)(pos.Y * 64));
        }
    }

    /// <summary>
    /// The level's object lists for one update (Level.GetObjectsClass).
    /// </summary>
    class GameObjects
    {
        public List<GameObject> all;
        public List<GameObject> solid;
        public List<MapRotation> rotates;
        public List<Player> players;
        // Index into all by object Id, -1 when absent.
        public int[] idmap;

        // Null once the object has gone (the friend scripts test for it, e.g. after a win).
        public GameObject GetObj(int id)
        {
            return idmap[id] < 0 ? null : all[idmap[id]];
        }
    }

    /// <summary>
    /// Something an Activator (switch, hot zone) triggers.
    /// </summary>
    class Activated : GameObject
    {
        public enum Type
        {
            Normal
        }

        protected bool active;

        public Activated(LevelData levdata) : base(levdata) { }

        public Activated(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            // The editor's activation type; nothing in the game reads it.
            if (reader != null)
                reader.ReadInt32();
        }

        public virtual void Kick() { }
        public void Activate() { active = true; }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // An activation lasts one update; activators that keep triggering set it again.
            active = false;
            return base.Update(map, objects);
        }
    }
}
