/*
 * Editor counterparts of outlets, chains and torches. Each one reads its own fields after the base
 * record, picks a sprite for the map view, and writes the same fields back in the same order in
 * Save. That order must match what the Outlet and Chain level-loading constructors read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
namespace Shuggy
{
    class EditorOutlet : EditorObject
    {
        Outlet.Graphic graphic;
        public Outlet.Type type;
        public Outlet.Frequency freq;
        public int frame = 0;
        public int bitcount;
        public float param0, param1;
        public EditorOutlet(BinaryReader reader)
            : base(reader)
        {
            graphic = (Outlet.Graphic)reader.ReadInt32();
            frame = reader.ReadInt32();
            type = (Outlet.Type)reader.ReadInt32();
            freq = (Outlet.Frequency)reader.ReadInt32();
            bitcount = reader.ReadInt32();
            param0 = reader.ReadSingle();
            param1 = reader.ReadSingle();
            Init();
        }
        /// <summary>
        /// Builds a new outlet for placing: a random one of the five Frequency values, 300
        /// particles for a pipe and 100 otherwise, and a random param0 of 6 to 8 for an updraft or
        /// 2 to 3 for ooze.
        /// </summary>
        public EditorOutlet(Outlet.Graphic graphic, Outlet.Type type, int frame)
            : base(null)
        {
            this.graphic = graphic;
            this.frame = frame;
            this.type = type;
            freq = (Outlet.Frequency)Global.rnd.Next(5);
            if (graphic == Outlet.Graphic.Pipe)
                bitcount = 300;
            else
                bitcount = 100;
            if (type == Outlet.Type.Updraft)
                param0 = 6 + 2 * Global.RndFloat();
            if (type == Outlet.Type.Ooze)
                param0 = 2 + Global.RndFloat();
            Init();
        }
        /// <summary>
        /// frame indexes the pipe or vent strip of the chosen graphics set; a Graphic value not
        /// listed here leaves shugtex unchanged.
        /// </summary>
        private void Init()
        {
            if (graphic == Outlet.Graphic.Pipe)
                shugtex = GfxSet0.Map.pipes[frame];
            if (graphic == Outlet.Graphic.Vent)
                shugtex = GfxSet0.Map.vents[frame];
            if (graphic == Outlet.Graphic.CTPipe)
                shugtex = GfxSet1.Map.pipes[frame];
            if (graphic == Outlet.Graphic.CTVent)
                shugtex = GfxSet1.Map.vents[frame];
            if (graphic == Outlet.Graphic.BRPipe)
                shugtex = GfxSet4.Map.pipes[frame];
            if (graphic == Outlet.Graphic.BRVent)
                shugtex = GfxSet4.Map.vents[frame];
            if (graphic == Outlet.Graphic.HTHVent)
                shugtex = GfxSetHeadToHead.Map.vents[frame];
        }
        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);
            writer.Write((int)graphic);
            writer.Write(frame);
            writer.Write((int)type);
            writer.Write((int)freq);
            writer.Write(bitcount);
            writer.Write(param0);
            writer.Write(param1);
        }
    }
    class EditorChain : EditorObject
    {
        int links = 16;
        bool swinging;
        public int Links
        {
            get
            {
                return links;
            }
            set
            {
                // Keeps the editor box height in step with the drawn length at 0.6 per link, so 16
                // links give 9.6.
                links = value;
                size.Y = links * 0.6f;
            }
        }
        public bool Swinging
        {
            get
            {
                return swinging;
            }
            set
            {
                swinging = value;
            }
        }
        public EditorChain(BinaryReader reader)
            : base(reader)
        {
            // A null reader means a newly placed chain, which keeps the default 16 links and gets
            // a coin-flip swing.
            if (reader != null)
            {
                links = reader.ReadInt32();
                swinging = reader.ReadBoolean();
            }
            else
                swinging = Global.rnd.Next(2) == 0;
            size.X = 1;
            size.Y = links * 0.6f;
        }
        /// <summary>
        /// Draws the same two interleaved link columns as Chain.Draw, but without sway.
        /// </summary>
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Map map, DrawType type)
        {
            SpriteSheetStrip lookup = GfxSet0.Map.chain;
            Map.RenderArgs a = new Map.RenderArgs(spriteBatch, lookup[0], pos, new Vector2(0.5f, 0f));
            a.pos.Y += 0.6f;
            for (int i = 0; i < links / 2; i++)
            {
                map.DrawOnMap(ref a);
                a.pos.Y += 1.2f;
            }
            a.shugtex = lookup[1];
            a.pos = pos;
            for (int i = 0; i < (links + 1) / 2; i++)
            {
                map.DrawOnMap(ref a);
                a.pos.Y += 1.2f;
            }
        }

        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);
            writer.Write(links);
            writer.Write(swinging);
        }
    }
    /// <summary>
    /// Torches carry no fields of their own, so the base record alone is read and saved.
    /// </summary>
    class EditorTorch : EditorObject
    {
        public EditorTorch(BinaryReader reader)
            : base(reader)
        {
            shugtex = GfxSet3.Map.torch[0];
        }
    }
}
