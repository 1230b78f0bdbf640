/*
 * Holds an editor NPC's scripted move list as NPC.Action entries, reads and writes it after the
 * base object's data, and converts it to and from text with one move per line. EditorGoblin adds
 * the goblin sprite and its 1.5-unit size.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Shuggy
{
  class EditorNPC : EditorObject
  {
    NPC.Action[] moves = new NPC.Action[0];

    public EditorNPC(BinaryReader reader) : base(reader)
    {
      // A null reader keeps the empty move list, so a new object starts with no moves.
      if(reader != null)
      {
        int movecount = reader.ReadInt32();
        moves = new NPC.Action[movecount];
        for (int i = 0; i < movecount; i++)
          moves[i] = new NPC.Action(new LevelReader(reader));
      }
    }

    public override void Save(BinaryWriter writer, List<EditorObject> objects)
    {
      base.Save(writer, objects);
      writer.Write(moves.Length);
      for (int i = 0; i < moves.Length; i++)
        moves[i].Save(writer);
    }

    public string SetString(string s)
    {
      var lines = s.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
      var parsed = new NPC.Action[lines.Length];
      for (int i = 0; i < lines.Length; i++)
      {
        parsed[i] = new NPC.Action(null);
        var ret = parsed[i].SetString(lines[i]);
        if(ret != null)
          return ret + " in line \"" + lines[i] + "\"";
      }
      // Assigned only after every line parses, so a failed edit keeps the previous moves.
      moves = parsed;
      return null;
    }

    public string GetString()
    {
      string ret = "";
      foreach(var m in moves)
        ret += m.GetString() + "\r\n";
      return ret;
    }
  }

  class EditorGoblin : EditorNPC
  {
    const float SIZE = 1.5f;

    public EditorGoblin(BinaryReader reader)
      : base(reader)
    {
      shugtex = GfxMain.Objects.goblin[0];
      
      size.X = SIZE;
      size.Y = SIZE;
      // The origin sits at the texture's horizontal centre, 80% of the way down.
      origin = new Microsoft.Xna.Framework.Vector2(shugtex.Width / 2.0f, shugtex.Height * 0.8f);
      renderOffset = new Microsoft.Xna.Framework.Vector2(0.75f, SIZE);
    }
  }
}
