using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Shuggy
{
    /// <summary>
    /// Editor side of a level object: the common header that GameObject reads (position, scale,
    /// up direction), ids given in load order, and drawing of the object's picture.
    /// </summary>
    class EditorObject
    {
        public enum DrawType
        {
            Normal,
            Selected
        }

        public static int nextid;

        protected ShugTex shugtex;
        protected Vector2 pos;
        protected Vector2 size = Vector2.One;
        protected Vector2? origin;
        protected Vector2? renderOffset;
        protected float scale = 1;
        protected Direction up = Direction.Up;
        int id;

        public int Id { get { return id; } }

        // A null reader builds a new object at the origin.
        protected EditorObject(BinaryReader reader)
        {
            id = nextid++;
            if (reader != null)
            {
                pos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                scale = reader.ReadSingle();
                up = (Direction)reader.ReadInt32();
            }
        }

        public virtual void Init(List<EditorObject> objects)
        {
        }

        public virtual void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            writer.Write(pos.X);
            writer.Write(pos.Y);
            writer.Write(scale);
            writer.Write((int)up);
        }

        public virtual void Draw(SpriteBatch spriteBatch, Map map, DrawType type)
        {
            Map.RenderArgs args = new Map.RenderArgs(spriteBatch, shugtex, pos + (renderOffset ?? Vector2.Zero), origin ?? Vector2.Zero);
            args.scale = new Vector2(scale);
            if (type == DrawType.Selected)
            {
                args.tint = Color.Red;
            }
            map.DrawOnMap(ref args);
        }
    }

    // An object that can be connected to another, if the associated
    // function is called in its class.
    class EditorActivator : EditorObject
    {
        #region Fields
        // Store the indices of the connections in one list, and the
        // connected objects in another.
        List<int> id = new List<int>();
        /// <summary>
        /// Kept index-aligned with id: the loading constructor adds one null here per saved id, and
        /// Init fills slot i from id[i].
        /// </summary>
        List<EditorActivated> obj = new List<EditorActivated>();

        // The id being searched for when loading the connected
        // objects.
        int searchId;
        #endregion

        // Load the associated connections when loading.
        public EditorActivator(BinaryReader reader)
            : base(reader)
        {
            // A null reader builds an object with no connections.
            if (reader != null)
            {
                // The saved count is followed by that many ids, as written by Save.
                int len = reader.ReadInt32();

                // Go through all the indices and add them to the id list,
                // placing null in the connected object list.
                for (int i = 0; i < len; i++)
                {
                    id.Add(reader.ReadInt32());
                    obj.Add(null);
                }
            }
        }

        // Add a new object to the connection list.  If the object is null,
        // clear the connections.
        public void AddConnect(EditorActivated o)
        {
            // A null clears the object list only; the id list is left as it was.
            if (o != null)
                obj.Add(o);
            else
                obj = new List<EditorActivated>();
        }

        // Check whether the given object is in this object's connection
        // list.
        public bool IsConnect(EditorObject o)
        {
            if (o == null)
                return false;

            // A non-EditorActivated object becomes null after the cast, so it only matches a null
            // slot left by loading.
            return obj.Contains(o as EditorActivated);
        }

        // Predicate function for the id search when initialising.
        private bool MatchId(EditorObject obj)
        {
            // Reads searchId, which Init sets just before each Find call.
            return obj.Id == searchId;
        }

        /////////////////////
        // STANDARD MEMBERS
        /////////////////////

        // When loading in the activation object that this one is connected to,
        // search for each files by iterating through the id list.
        public override void Init(List<EditorObject> objects)
        {
            for (int i = 0; i < id.Count; i++)
            {
                // List.Find takes a one-argument predicate, so the current id is passed through
                // this field.
                searchId = id[i];

                // No match, or a match that is not an EditorActivated, leaves the slot null; Save
                // then writes it as -1.
                obj[i] = objects.Find(MatchId) as EditorActivated;
            }
        }

        // Save the connection list.  Store -1 in place of connected object
        // if the connected object is null.
        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            int len;
            int index;

            // The base data comes first, so a loader must read it before the connection count.
            base.Save(writer, objects);

            len = obj.Count;
            // Written from obj, not id, so connections added or cleared since loading are the ones
            // saved.
            writer.Write(len);

            for (int i = 0; i < len; i++)
            {
                if (obj[i] != null)
                    index = obj[i].Id;
                else
                    index = -1;

                writer.Write(index);
            }
        }
        /////////////////////
    }

    // Activation object that is connected to other objects.  Is turned on,
    // and can then trigger other items based on connections and the player
    // standing on it.
    class EditorSwitch : EditorActivator
    {
        #region Fields
        // Action and trigger type of the switch.
        public Switch.Action action = Switch.Action.OneOff;
        /// <summary>
        /// The defaults apply when built without a reader; a loaded switch overwrites them from the
        /// file.
        /// </summary>
        public Switch.TriggerType trigger = Switch.TriggerType.Continual;
        #endregion

        // Load the associated switch, instead of initialising like the
        // EditorActivator in its base, which only requires size etc.
        public EditorSwitch(BinaryReader reader)
            : base(reader)
        {
            // Could have been saved as part of shugtex, but use this way to
            // prevent having to load in separate file.
            shugtex = GfxMain.Objects.swich[0];

            // Automatically fill in the details instead of requiring saving
            // to file.
            size = new Vector2(1.0f, 0.5f);
            renderOffset = new Vector2(0.5f, 0.5f);
            // Anchors drawing at the bottom centre of the texture; a 32x16 texture gives (16, 15).
            origin = new Vector2(shugtex.Width / 2, shugtex.Height - 1);

            // Read after the base constructor has read the connection list, matching the write
            // order in Save.
            if (reader != null)
            {
                action = (Switch.Action)reader.ReadInt32();
                trigger = (Switch.TriggerType)reader.ReadInt32();
            }
        }

        // Add the switch variables to the save; also include the
        // connection info as per the EditorActivator.
        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);

            // Enums are stored as Int32 and cast back when loading, so reordering enum members
            // changes what saved levels mean.
            writer.Write((int)action);
            writer.Write((int)trigger);
        }
    }
}
