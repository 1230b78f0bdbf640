/*
 * Editor-side objects read their own fields from a BinaryReader after the base EditorObject fields
 * and write them back in the same order, so a saved stream reloads field for field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Shuggy
{
  class EditorActivated : EditorObject
  {
    public Activated.Type type;


    public EditorActivated(BinaryReader reader)
      : base(reader)
    {
      // With a null reader the type keeps its default value, and the same null is passed on to the
      // base constructor.
      if (reader != null)
      {
        type = (Activated.Type)reader.ReadInt32();
      }
    }

    public override void Save(BinaryWriter writer, List<EditorObject> objects)
    {
      base.Save(writer, objects);
      writer.Write((int)type);
    }

  }

  class EditorSpikeBall : EditorActivated
  {
    Path path;

    public EditorSpikeBall(BinaryReader reader)
      : base(reader)
    {
      this.shugtex = GfxMain.Objects.spikeball[0];
      // The path data sits after the base fields and the type in the stream, so it has to be read
      // here, after those, and Save writes it last to match.
      path = new Path(new LevelReader(reader));

    }

    public override void Save(BinaryWriter writer, List<EditorObject> objects)
    {
      base.Save(writer, objects);
      path.Save(writer);
    }
  }

}
