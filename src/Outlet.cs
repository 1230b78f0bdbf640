/*
 * Runs a steam or slime outlet. The level data picks the art, the flow type and the on/off
 * pattern, and Init creates one or two particle emitters at fixed points on the sprite. Update
 * then switches each emitter on and off at random. The emitters are added to the shared object
 * list so they update and draw themselves; the outlet keeps them only to stop and restart them.
 */
using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class Outlet : GameObject
    {
        public enum Graphic
        {
            Pipe,
            Vent,
            CTPipe,
            CTVent,
            BRPipe,
            BRVent,
            HTHVent
        }
        public enum Frequency
        {
            AlwaysOn,
            AlwaysOff,
            MostlyOn,
            MostlyOff,
            HalfAndHalf
        }
        /// <summary>
        /// Per-stream state: its emitter, the updates left before it may switch again, and whether
        /// it is flowing.
        /// </summary>
        struct OutletInfo
        {
            public Particles parts;
            public int switchdelay;
            public bool on;
        }
        public enum Type
        {
            Updraft,
            Ooze
        }
        OutletInfo[] outlets;
        private Graphic graphic;
        private Type type;
        private Frequency freq;
        float param0, param1;
        private int bitcount;
        public override bool Popable
        {
            get
            {
                return false;
            }
        }
        public Outlet(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= ~Flags.SHOOTABLE;
            ab |= Flags.SHUGGY | Flags.LIGHTING | Flags.RENDERED2;
            // Read in the same order that EditorOutlet.Save writes.
            graphic = (Graphic)reader.ReadInt32();
            frame = reader.ReadInt32();
            type = (Type)reader.ReadInt32();
            freq = (Frequency)reader.ReadInt32();
            bitcount = reader.ReadInt32();
            param0 = reader.ReadSingle();
            param1 = reader.ReadSingle();

            if (graphic == Graphic.Pipe)
                texstrip = GfxSet0.Map.pipes;
            if (graphic == Graphic.Vent)
                texstrip = GfxSet0.Map.vents;
            if (graphic == Graphic.CTPipe)
                texstrip = GfxSet1.Map.pipes;
            if (graphic == Graphic.CTVent)
                texstrip = GfxSet1.Map.vents;
            if (graphic == Graphic.BRPipe)
                texstrip = GfxSet4.Map.pipes;
            if (graphic == Graphic.BRVent)
                texstrip = GfxSet4.Map.vents;
            if (graphic == Graphic.HTHVent)
                texstrip = GfxSetHeadToHead.Map.vents;
        }
        public override void Init(Map map, GameObjects objects)
        {
            // Frame 2 of the CT and BR pipe strips has two mouths and gets two streams; every
            // other graphic and frame gets one.
            int streams = 1;
            if (graphic == Graphic.CTPipe && frame == 2)
                streams = 2;
            if (graphic == Graphic.BRPipe && frame == 2)
                streams = 2;

            outlets = new OutletInfo[streams];

            // An always-off outlet keeps its streams off and creates no emitters; Update never
            // swaps for that frequency, so it never reaches the missing emitters.
            if (freq == Frequency.AlwaysOff)
                return;

            for (int i = 0; i < streams; i++)
                outlets[i].on = true;

            if (graphic == Graphic.Pipe)
                outlets[0].parts = CreateParticles(objects, true, Centre);
            if (graphic == Graphic.Vent)
                outlets[0].parts = CreateParticles(objects, false, pos + new Vector2(0.5f, 0.25f));

            if (graphic == Graphic.CTPipe)
            {
                if (frame == 0)
                    outlets[0].parts = CreateParticles(objects, true, Centre);
                // Frames 1 and 2 move the single or left mouth 1.5 tiles left, and frame 2 adds a
                // right mouth 1.5 tiles right.
                if (frame == 1 || frame == 2)
                    outlets[0].parts = CreateParticles(objects, true, Centre - new Vector2(1.5f, 0f));
                if (frame == 2)
                    outlets[1].parts = CreateParticles(objects, true, Centre + new Vector2(1.5f, 0f));
            }

            if (graphic == Graphic.CTVent)
                outlets[0].parts = CreateParticles(objects, false, pos + new Vector2(0.5f, 0.25f));

            if (graphic == Graphic.BRPipe)      
            {
                // BR pipes with two streams put their mouths 0.5 tiles either side of the centre.
                if (frame == 0 || frame == 1)
                    outlets[0].parts = CreateParticles(objects, true, Centre);
                else
                {
                    outlets[0].parts = CreateParticles(objects, true, Centre - new Vector2(0.5f, 0f));
                    outlets[1].parts = CreateParticles(objects, true, Centre + new Vector2(0.5f, 0f));
                }
            }

            if (graphic == Graphic.BRVent)
                outlets[0].parts = CreateParticles(objects, false, Centre);
            if (graphic == Graphic.HTHVent)
                outlets[0].parts = CreateParticles(objects, false, Centre);
            base.Init(map, objects);
        }
        private Particles CreateParticles(GameObjects objects, bool pipe, Vector2 partpos)
        {
            // Pipes emit the six-frame steam strip and vents a single green blob; bitcount and
            // param0 pass straight into ExplodeEm.
            SpriteSheetStrip sheet;
            int texcount;
            if (pipe)
            {
                sheet = GfxMain.Effects.steam;
                texcount = 6;
            }
            else
            {
                sheet = new SpriteSheetStrip(GfxMain.Effects.greenblobs[0]);
                texcount = 1;
            }
            Particles p = new Particles(partpos, sheet, texcount, levdata);
            // Updrafts are faint at alpha 0.1, keep angles within ±0.2 and have a small end speed.
            // Ooze is denser at alpha 0.4 and passes smaller values as ExplodeEm's last two
            // arguments.
            if (type == Type.Updraft)
            {
                p.Pops = false;
                p.ExplodeEm(bitcount, 4f, param0, 0.02f, 0.04f);
                p.MinEndSpeed = 0.01f;
                p.MaxEndSpeed = 0.02f;
                p.MaxRotate = 0.02f;
                p.MinAngle = -0.2f;
                p.MaxAngle = 0.2f;
                p.FadeInTime = 32;
                p.FadeOutTime = 64;
                p.Alpha = 0.1f;
                p.Create(true);
                objects.all.Add(p);
            }
            else
            {
                p.Pops = false;
                p.ExplodeEm(bitcount, 1f, param0, 0.005f, 0.01f);
                p.MaxRotate = 0.02f;
                p.FadeInTime = 32;
                p.FadeOutTime = 64;
                p.Alpha = 0.4f;
                p.Create(true);
                objects.all.Add(p);
            }
            return p;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // After a switch, a stream holds its state for parts.MaxTime updates before it may
            // switch again.
            for (int i = 0; i < outlets.Length; i++)
            {
                if (outlets[i].switchdelay > 0)
                {
                    outlets[i].switchdelay--;
                    continue;
                }
                bool swap = false;
                // Each update, a free stream flips when a random draw hits one fixed value.
                // HalfAndHalf gives 1 in MaxTime either way. MostlyOn turns off at 1 in 2*MaxTime
                // but back on at 1 in MaxTime/2, so with MaxTime 100 that is 1 in 200 against 1 in
                // 50. MostlyOff is the reverse. AlwaysOn and AlwaysOff never flip.
                if (freq == Frequency.HalfAndHalf)
                    swap = (Global.rnd.Next(outlets[i].parts.MaxTime) == 46);
                if (freq == Frequency.MostlyOn)
                {
                    if (outlets[i].on && Global.rnd.Next(outlets[i].parts.MaxTime * 2) == 88)
                        swap = true;
                    if (!outlets[i].on && Global.rnd.Next(outlets[i].parts.MaxTime / 2) == 10)
                        swap = true;
                }
                if (freq == Frequency.MostlyOff)
                {
                    if (!outlets[i].on && Global.rnd.Next(outlets[i].parts.MaxTime * 2) == 88)
                        swap = true;
                    if (outlets[i].on && Global.rnd.Next(outlets[i].parts.MaxTime / 2) == 10)
                        swap = true;
                }
                if (swap)
                {
                    if (outlets[i].on)
                        outlets[i].parts.Stop(false, false);
                    else
                        outlets[i].parts.Restart();
                    outlets[i].switchdelay = outlets[i].parts.MaxTime;
                    outlets[i].on = !outlets[i].on;
                }
            }
            return base.Update(map, objects);
        }
    }
}
