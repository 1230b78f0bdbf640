/*
 * Holds editor data for a dig point. For each of two areas it keeps a list of rectangles and a
 * list of connections to other dig points, each connection with a crossing rectangle. The
 * constructor reads this data after the base object. Init turns loaded target ids into object
 * references once all objects exist, and Save writes the same layout back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    class EditorDigPoint : EditorObject
    {
        public List<Rectf>[] areas;
        public List<Connection>[] paths;

        public EditorDigPoint(BinaryReader reader) : base(reader)
        {
            shugtex = new ShugTex(GfxSetEditor.digpoint);

            CreateLists();

            // A null reader gives a new point with empty lists. The layout is area 0 then area 1,
            // each holding an Int32 rectangle count, the rectangles, an Int32 connection count,
            // then each connection's target id and rectangle.
            if (reader != null)
            {
                for (int n = 0; n < 2; n++)
                {
                    int arealength = reader.ReadInt32();
                    for (int m = 0; m < arealength; m++)
                    {
                        Rectf rect = new Rectf(new LevelReader(reader));
                        this.areas[n].Add(rect);
                    }

                    int pathlength = reader.ReadInt32();
                    for (int m = 0; m < pathlength; m++)
                    {
                        this.paths[n].Add(new Connection(reader));
                    }
                }
            }
        }

        void CreateLists()
        {
            areas = new List<Rectf>[2];
            areas[0] = new List<Rectf>();
            areas[1] = new List<Rectf>();

            paths = new List<Connection>[2];
            paths[0] = new List<Connection>();
            paths[1] = new List<Connection>();
        }

        public override void Init(List<EditorObject> objects)
        {
            for (int n = 0; n < 2; n++)
            {
                for (int m = 0; m < paths[n].Count; m++)
                {

                    // Connections whose target id matches no dig point are dropped. m is stepped
                    // back so the element that shifts into slot m is not skipped.
                    bool remove = !paths[n][m].Init(objects);
                    if (remove)
                    {
                        paths[n].RemoveAt(m);
                        m--;
                    }
                }
            }
        }

        public void AddArea(int area, Vector2 tl, Vector2 br)
        {
            areas[area].Add(new Rectf(tl, br));
        }

        /// <summary>
        /// Clears by replacing the list rather than emptying it, so a reference to the old list
        /// taken earlier keeps its contents.
        /// </summary>
        public void RemoveAreas(int area)
        {
            areas[area] = new List<Rectf>();
        }

        public void AddPath(int area, EditorDigPoint to, Vector2 tl, Vector2 br)
        {
            if (to == null)
                return;

            Connection path = new Connection(to, new Rectf(tl, br));
            paths[area].Add(path);
        }

        public void RemovePaths(int area)
        {
            paths[area] = new List<Connection>();
        }


        public override void Save(System.IO.BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);

            for (int n = 0; n < 2; n++)
            {
                writer.Write(areas[n].Count);
                for (int m = 0; m < areas[n].Count; m++)
                {
                    this.areas[n][m].Save(writer);
                }

                writer.Write(paths[n].Count);
                for (int m = 0; m < paths[n].Count; m++)
                {
                    this.paths[n][m].Save(writer);
                }
            }
        }

        public class Connection
        {
            public EditorDigPoint to;
            /// <summary>
            /// Target id read from the file, used only by Init to find the target object.
            /// </summary>
            int toid;
            public Rectf crossarea;

            public Connection(EditorDigPoint to, Rectf area)
            {
                this.to = to;
                this.crossarea = area;
            }

            public Connection(System.IO.BinaryReader reader)
            {
                Load(reader);
            }

            public bool Init(List<EditorObject> objects)
            {
                // Scans every object, so if several share the id the last one wins. A matching
                // object that is not an EditorDigPoint sets to to null.
                for (int n = 0; n < objects.Count; n++)
                {
                    if (objects[n].Id == toid)
                    {
                        to = objects[n] as EditorDigPoint;
                    }
                }

                return to != null;
            }

            public void Load(System.IO.BinaryReader reader)
            {
                this.toid = reader.ReadInt32();
                this.crossarea = new Rectf(new LevelReader(reader));
            }

            public void Save(System.IO.BinaryWriter writer)
            {
                // A missing target is written as id -1.
                int id = -1;
                if (to != null)
                {
                    id = to.Id;
                }

                writer.Write(id);
                crossarea.Save(writer);
            }
        }
    }
}
