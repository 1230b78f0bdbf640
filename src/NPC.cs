/*
 * Drives a scripted enemy from a cyclic move list. NewMove chooses Walk and Stay entries as the
 * current move, while Jump and Stop entries fire when the x position crosses their value. Update
 * resets on game frame 0, turns the current move into Movement flags for Move, and turns a
 * grounded walker round at walls. Goblin supplies tuning constants and sprite.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Shuggy
{
  class NPC : GameCharacter
  {
    public enum NPCMove
    {
      Stay,
      Walk,
      Stop,
      Jump,
      None
    }

    public class Action
    {
      public NPCMove action;
      public float value;
      public Action(LevelReader reader)
      {
        if (reader == null)
          return;
        action = (NPCMove)reader.ReadInt32();
        value = reader.ReadSingle();
      }

      public void Save(System.IO.BinaryWriter writer)
      {
        writer.Write((int)action);
        writer.Write(value);
      }

      /// <summary>
      /// Expects exactly two words, a move name and a number such as "Walk 1", and returns an error
      /// message or null.
      /// </summary>
      public string SetString(string str)
      {
        var words = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 2)
          return "Wrong number enough parameters";
        if (words[0] == "Stay")
          action = NPCMove.Stay;
        else if (words[0] == "Walk")
          action = NPCMove.Walk;
        else if (words[0] == "Stop")
          action = NPCMove.Stop;
        else if (words[0] == "Jump")
          action = NPCMove.Jump;
        else
          return "Unrecognised move (" + words[0] + ")";
        if (!float.TryParse(words[1], out value))
          return "Unable to parse " + words[1];
        return null;
      }

      public string GetString()
      {
        return action.ToString() + " " + value.ToString();
      }
    }

    Vector2 oldpos;

    Action[] moves;
    int moveptr;
    NPCMove curmove;
    int counter;

    public NPC(LevelReader reader, float decel, float accel, float maxspeed, float jump, float gravity, LevelData levdata) : base(reader, decel, accel, maxspeed, jump, gravity, levdata)
    {
      int movecount = reader.ReadInt32();
      moves = new Action[movecount];
      for (int i = 0; i < movecount; i++)
        moves[i] = new Action(reader);
      NewMove();
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // Frame 0 restores the start position and restarts the move list, so a replay begins from
      // the same state.
      if(levdata.gameFrame == 0)
      {
        pos = oldpos = startpos;
        moveptr = 0;
        vector = Vector2.Zero;
        NewMove();
      }

      Movement move = Movement.None;
      if(moves.Length > 0)
      {
        // A Stay with value N lasts N updates. When it runs out, NewMove picks the next move, and
        // the Walk test below can act on it in the same frame.
        if(curmove == NPCMove.Stay)
        {
          if(--counter == 0)
            NewMove();
        }

        if(curmove == NPCMove.Walk)
        {
          // A Walk's counter is a direction: 0 walks right and any other value walks left.
          if(counter == 0)
            move |= Movement.Right;
          else
            move |= Movement.Left;
        }

        // moveptr already points past the current Walk or Stay, so this tests the next pending
        // entry.
        if (moves[moveptr].action == NPCMove.Jump ||
          moves[moveptr].action == NPCMove.Stop)
        {
          // True when x moved from below the value to at or above it, or back the other way,
          // between last frame and this one.
          if ((FltCmp.LT(oldpos.X, moves[moveptr].value) && FltCmp.GE(pos.X, moves[moveptr].value)) ||
            (FltCmp.GE(oldpos.X, moves[moveptr].value) && FltCmp.LT(pos.X, moves[moveptr].value)))
          {
            if (moves[moveptr].action == NPCMove.Jump)
            {
              if (++moveptr == moves.Length)
                moveptr = 0;
              move |= Movement.Jump;
            }
            else if (moves[moveptr].action == NPCMove.Stop)
            {
              if (++moveptr == moves.Length)
                moveptr = 0;
              NewMove();
            }
          }
        }
      }
      // Saved before moving so that next frame's crossing test compares against this frame's
      // position.
      oldpos = pos;
      var dir = Move(map, objects, move);
      if(curmove == NPCMove.Walk && vector.Y == 0)
      {
        if((dir & Direction.Left) != 0 || (dir & Direction.Right) != 0) // Bounced off a wall
          counter = 1 - counter; // Turn around
      }
      return base.Update(map, objects);
    }

    protected override void UpdateFrame(float distance)
    {
      if ((charflags & Flags.On_Solid) == 0)
        frame = 2;
      else if (vector.X == 0)
        frame = 0;
      else
      {
        if (frame == 0)
        {
          frame = 1;
          frameChange = 0;
        }
        else
        {
          // The walk cycle runs frames 1 to 8 and moves on one frame per unit of distance scaled
          // by 1 / scale.
          frameChange += distance * (1 / scale);
          while (frameChange > 1)
          {
            if (++frame == 9)
              frame = 1;
            frameChange--;
          }
        }
      }
    }

    public void NewMove()
    {
      if (moves.Length == 0)
        return;
      curmove = NPCMove.None;
      // Skips Jump and Stop entries, wrapping at the end, and stops only after taking a Walk or
      // Stay, which leaves moveptr just past it.
      while(curmove == NPCMove.None)
      {
        if(moves[moveptr].action == NPCMove.Walk)
        {
          curmove = NPCMove.Walk;
          counter = (int)moves[moveptr].value;
        }
        if(moves[moveptr].action == NPCMove.Stay)
        {
          curmove = NPCMove.Stay;
          counter = (int)moves[moveptr].value;
        }
        if (++moveptr == moves.Length)
          moveptr = 0;
      }
    }
  }

  // NPC variants - Goblins, etc.
  class Goblin : NPC
  {
    const float GOBLIN_DECEL = 0.01f;
    const float GOBLIN_ACCEL = 0.004f;
    const float GOBLIN_MAX_SPEED = 0.1f;
    const float GOBLIN_SIZE = 1.5f;
    const float GOBLIN_JUMP = 0.28f;
    const float GOBLIN_GRAVITY = 0.008f;

    public Goblin(LevelReader reader, LevelData levdata) : base(reader, GOBLIN_DECEL, GOBLIN_ACCEL, GOBLIN_MAX_SPEED, GOBLIN_JUMP, GOBLIN_GRAVITY, levdata)
    {
      texstrip = GfxMain.Objects.goblin;
      NormalSize = new Vector2(GOBLIN_SIZE);
      // Kept as the position Update returns to on game frame 0.
      startpos = pos;
      origin = new Vector2(texstrip[0].Width / 2.0f, texstrip[0].Height * 0.8f);
      renderOffset = new Vector2(0.75f, GOBLIN_SIZE);
    }

    public override void Draw(RenderOpts render, Map map)
    {
      base.Draw(render, map);
    }

    public override GameObject.HitAction PlayerHit()
    {
      return HitAction.Death;
    }
  }
}
