/*
 * Describes a looping movement as a list of actions, each with separate x and y legs that
 * accelerate evenly from the previous action's end speed to their own end speed over a given
 * distance. Path.Calculate walks the actions in order and feeds each one the end position and end
 * speeds of the one before. That fixes the per-action frame counts that Length and the frame
 * indexer rely on. Paths load, save and edit as text in the order x distance, y distance, x end
 * speed, y end speed, and EditorPlatform stores one after its base data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using System.IO;

namespace Shuggy
{
  class Path
  {
    class MoveInfo
    {
      public float startpos;
      public float dist;
      public float startspeed;
      public float endspeed;
      public float accel;
      public float time;

      public void Set(float dist, float endspeed)
      {
        this.dist = dist;
        this.endspeed = endspeed;
      }

      public void Read(LevelReader reader)
      {
        dist = (float)reader.ReadDouble();
        endspeed = (float)reader.ReadDouble();
      }

      public void Write(BinaryWriter writer)
      {
        writer.Write((double)dist);
        writer.Write((double)endspeed);
      }

      public void Calculate(float pos, float prevspeed)
      {
        startpos = pos;
        startspeed = prevspeed;
        if (dist == 0) // Set an acceleration of 0
        {
          accel = 0;
          return;
        }
        // Under constant acceleration, distance equals average speed times time. For example, dist
        // 5, start speed 0 and end speed 0.07 give time 142.86 frames and accel 0.00049.
        time = 2 * dist / (startspeed + endspeed);
        accel = (endspeed - startspeed) / time;
      }

      public int Length()
      {
        return (int)time;
      }

      public float this [int index]
      {
        get
        {
          // Outside 1 to time the axis reports its start position, and index 0 is how Path.Rotate
          // reads an action's start.
          if (index <= 0 || index > time)
            return startpos;
          return startpos + (startspeed * index) + (0.5f * accel * index * index);
        }
      }
    }

    class PathAction
    {
      MoveInfo x = new MoveInfo();
      MoveInfo y = new MoveInfo();

      public PathAction()
      {
      }

      public PathAction(LevelReader reader)
      {
        x.Read(reader);
        y.Read(reader);
      }

      public PathAction(float[] action)
      {
        x.Set(action[0], action[2]);
        y.Set(action[1], action[3]);
      }

      public void Write(BinaryWriter writer)
      {
        x.Write(writer);
        y.Write(writer);
      }

      public int Calculate(Vector2 pos, PathAction prevaction)
      {
        // Start speeds come from the previous action's end speeds, so speed carries on across
        // actions.
        x.Calculate(pos.X, prevaction.x.endspeed);
        y.Calculate(pos.Y, prevaction.y.endspeed);
        return Length();
      }

      public void Rotate(MapRotation rotate)
      {
        float prevx = x.endspeed;
        float prevd = x.dist;
        // Clockwise maps (x, y) to (-y, x) for distance and end speed, and anticlockwise maps it
        // to (y, -x). For example, an x distance of 5 becomes a y distance of 5.
        if (rotate.Clockwise)
        {
          x.dist = -y.dist;
          x.endspeed = -y.endspeed;
          y.dist = prevd;
          y.endspeed = prevx;
        }
        else
        {
          x.dist = y.dist;
          x.endspeed = y.endspeed;
          y.dist = -prevd;
          y.endspeed = -prevx;
        }
      }

      public void ShuntDown(float amount)
      {
        y.startpos += amount;
      }

      public bool CheckLength()
      {
        // An axis with zero distance does not move, so only actions where both axes move must
        // share a frame count.
        if (x.dist == 0 || y.dist == 0)
          return true;
        return (x.Length() == y.Length());
      }

      public int Length()
      {
        return Math.Max(x.Length(), y.Length());
      }

      public Vector2 this[int index]
      {
        get
        {
          return new Vector2(x[index], y[index]);
        }
      }

      public bool SetString(string[] words)
      {
        if (words.Length != 4)
          return false;
        // TryParse leaves 0 in a field whose word is not a number, so only the word count is
        // checked.
        float.TryParse(words[0], out x.dist);
        float.TryParse(words[1], out y.dist);
        float.TryParse(words[2], out x.endspeed);
        float.TryParse(words[3], out y.endspeed);
        return true;
      }

      public string GetString()
      {
        return x.dist + " " + y.dist + " " + x.endspeed + " " + y.endspeed;
      }
    }

    List<PathAction> actions;
    int totaltime;
    public int starttime;
    
    public Path(LevelReader reader)
    {
      if (reader == null)
      {
        actions = new List<PathAction>();
        return;
      }
      // The count read here becomes the list capacity, which the loop then uses as the number of
      // actions to read.
      actions = new List<PathAction>(reader.ReadInt32());
      for (int i = 0; i < actions.Capacity; i++)
        actions.Add(new PathAction(reader));
      starttime = reader.ReadInt32();
    }

    public Path(float[][] path)
    {
      SetPath(path);
    }

    public void SetPath(float[][] path)
    {
      actions = new List<PathAction>(path.Length);
      for (int i = 0; i < path.Length; i++)
      {
        actions.Add(new PathAction(path[i]));
      }
      starttime = 0;
    }

    public void Save(BinaryWriter writer)
    {
      writer.Write(actions.Count);
      foreach (var a in actions)
        a.Write(writer);
      writer.Write(starttime);
    }

    public void Calculate(Vector2 pos)
    {
      if (actions.Count == 0)
        return;
      totaltime = 0;
      // The first action starts from the last action's end speeds, so the path loops.
      var previous = actions[actions.Count - 1];
      for (int i = 0; i < actions.Count; i++)
      {
        var len = actions[i].Calculate(pos, previous);
        totaltime += len;
        // The next action starts where this one is after len whole frames.
        pos = actions[i][len];
        previous = actions[i];
      }
    }

    public void Rotate(MapRotation rotate)
    {
      if (actions.Count == 0)
        return;
      // Index 0 returns the first action's start position, which is rotated and then used to
      // recompute every action.
      Vector2 pos = actions[0][0];
      rotate.Rotate(ref pos, false);
      foreach (var a in actions)
        a.Rotate(rotate);
      Calculate(pos);
    }

    public void ShuntDown(float amount)
    {
      for (int i = 0; i < actions.Count; i++)
        actions[i].ShuntDown(amount);
    }

    public int Length()
    {
      return totaltime;
    }

    public Vector2 this[int index]
    {
      get
      {
        int i = 0;
        // Subtracts each action's frame count until index falls inside one. For example, lengths
        // 142 and 142 with index 150 give action 1, frame 8, and past the total it returns
        // Vector2.Zero.
        for (; i < actions.Count && index >= actions[i].Length(); index -= actions[i].Length(), i++) ;
        if (i == actions.Count)
          return Vector2.Zero;
        return actions[i][index];
      }
    }

    public string SetString(string s)
    {
      var lines = s.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
      // Because the list is cleared first, actions parsed before a failing line stay in it.
      actions.Clear();
      for (int i = 0; i < lines.Length; i++)
      {
        var words = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) continue;
        var action = new PathAction();
        if (!action.SetString(words))
          return "Failed on \"" + lines[i] + "\"";
        actions.Add(action);
      }
      // Lengths exist only after Calculate, so it runs from the origin before CheckLength.
      Calculate(Vector2.Zero);
      for (int i = 0; i < actions.Count; i++)
      {
        if (!actions[i].CheckLength())
          return "Action " + i + " takes different times for x and y";
      }
      return null;
    }

    public string GetString()
    {
      string ret = "";
      foreach(var a in actions)
        ret += a.GetString() + "\r\n";
      return ret;
    }
  }

  class EditorPlatform : EditorActivated
  {
    Path path;

    public EditorPlatform(BinaryReader reader) : base(reader)
    {
      size.X = 5;
      size.Y = 1;
      shugtex = GfxMain.Objects.platform[0];
      path = new Path(new LevelReader(reader));
    }

    public override void Save(BinaryWriter writer, List<EditorObject> objects)
    {
      base.Save(writer, objects);
      path.Save(writer);
    }
  }
}
