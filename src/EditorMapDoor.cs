/*
 * Editor-side level door holding the level number it leads to and a list of opener level numbers.
 * It loads, edits and saves them and labels the door in the editor view.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class EditorMapDoor : EditorObject
    {
        public int level;
        /// <summary>
        /// May hold duplicates: AddConnect appends without checking, and RemoveConnect drops only
        /// the first match.
        /// </summary>
        public List<int> openers = new List<int>();

        public EditorMapDoor(BinaryReader reader)
        : base(reader)
        {
            shugtex = GfxMain.HexMap.doorbits[2];
            origin = new Vector2(shugtex.Width / 2f, 106);

            renderOffset = new Vector2(0.5f, 1f);

            if (reader != null)
            {
                // Stored layout is level, then a count, then that many opener ints; Save writes
                // the same layout, so the two must change together.
                level = reader.ReadInt32();
                int lp = reader.ReadInt32();
                for (int i = 0; i < lp; i++)
                    openers.Add(reader.ReadInt32());
            }
        }

        public void AddConnect(int level)
        {
            openers.Add(level);
        }

        public void RemoveConnect(int level)
        {
            openers.Remove(level);
        }

        public override void Draw(SpriteBatch spriteBatch, Map map, EditorObject.DrawType type)
        {
            base.Draw(spriteBatch, map, type);

            TextMan.DrawFlags flags = (TextMan.DrawFlags)(1 + 4);

            Vector2 screenpos = map.WorldToScreen(pos + new Vector2(0.5f, 0.5f));
            // Builds a text key with the level zero-padded to three digits, so level 7 gives
            // LEVEL_007_TITLE. The title is drawn only if the lookup returns non-null, while the
            // raw number is always drawn in red 50 pixels above it.
            string leveltitle = "LEVEL_" + level.ToString("000") + "_TITLE";
            string title = TextMan.GetString(leveltitle);

            if (title != null)
                TextMan.DrawText(spriteBatch, screenpos, title, Color.White, 1f, 0.5f, flags, true);

            screenpos.Y -= 50;
            TextMan.DrawText(spriteBatch, screenpos, level.ToString(), Color.Red, 1f, 0.5f, flags, true);
        }

        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);

            writer.Write(level);
            writer.Write(openers.Count);
            for (int i = 0; i < openers.Count; i++)
                writer.Write(openers[i]);
        }
    }
}
