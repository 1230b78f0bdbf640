/*
 * Models a swinging rope as a polyline whose first point is the attach position, whose last point
 * is the player end, and whose points in between are hooks where the rope bends round map corners.
 * CalcSwingVector and SwingRound turn input and collision directions into a new player position
 * circling the last hook. SetEndPos then moves the rope end there: it unwraps hooks the rope has
 * swung back past, and adds a hook wherever Map.CheckRope reports a split. Finish reels the rope
 * in from the player end on each call, or fades it out once DeadFade is set. Draw builds a
 * textured triangle mesh along the path, and the RopeBlock passed in stays active while the rope
 * exists and has its cog angle driven by the rope length.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class MagicRope
  {
    // Max length of a line the player can swing from.
    public const float MAX_LENGTH = 500.0f;

    /// <summary>
    /// Shared by every rope: the constructor turns its lighting off, and Draw sets its world,
    /// texture and alpha before each draw.
    /// </summary>
    static BasicEffect effect = ModelHelp.CreateBasicEffect();

    /// <summary>
    /// Index 0 is the attach point, the last entry is the player end, and each entry in between is
    /// a hook. Methods read index Count-2 without checks, so the list must hold at least two points
    /// while the rope is in use.
    /// </summary>
    List<Vector2> ropepath = new List<Vector2>(16);
    RopeBlock source;
    static float ROPE_WIDTH = 0.2f;
    static float ANGLE_UP = 1.2f;
    float alpha = 1.0f;

    /// <summary>
    /// Set to 0 in the constructor and read by GetRopeAngle for the virtual segment before
    /// ropepath[0].
    /// </summary>
    float anchorAngle;
    /// <summary>
    /// lastdirn and lastdirnup remember the previous SwingRound contact, so a steady roof or floor
    /// hit keeps reeling in the same direction.
    /// </summary>
    Direction lastdirn;
    bool lastdirnup;
    /// <summary>
    /// True when the previous SetEndPos call added a hook; a second split in a row may then merge
    /// two hooks.
    /// </summary>
    bool justsnapped;
    bool deadfade;
    bool flashing;

    public bool DeadFade { set { deadfade = value; } }


    public MagicRope( Vector2 attachPos, RopeBlock source )
    {
      effect.LightingEnabled = false;
      // The attach point is added twice, so the path starts as a zero-length segment and
      // ropepath[Count-2] exists from the first call.
      ropepath.Add( attachPos );
      ropepath.Add( attachPos );
      this.source = source;
      source.Active = true;
      anchorAngle = 0.0f;
    }

    // Called just before the player reads the controller (and before the Swing method is called).
    // Makes the player swing toward the key direction (as far as possible, if blocked by a wall).
    public float CalcSwingVector( Vector2 movevector )
    {
      Vector2 playervector = ropepath[ropepath.Count-1] - ropepath[ropepath.Count-2];
      Vector2 intendvector = movevector;
      Vector2 copyplayer = playervector;

      if ( movevector == Vector2.Zero )
        return 0.0f;

      float playerangle = Global.VectorToAngle( playervector );
      float inputangle = Global.VectorToAngle( movevector );

      intendvector.Normalize();
      copyplayer.Normalize();
      // The dot product of the unit vectors gives the angle between input and rope, and its sine
      // times the input length is the part of the input across the rope. Example: input (1,0)
      // against a rope along (0,1) gives acos(0)=pi/2 and a swing of 1, while input parallel to
      // the rope gives 0.
      double anglediff = Math.Acos( intendvector.X * copyplayer.X + intendvector.Y * copyplayer.Y );
      // Works out the movement distance.
      double swing = Global.VectorToDist( movevector ) * Math.Sin( anglediff );

      // The sign depends on which side of the rope angle the input angle lies, as judged by
      // Global.AngleGT.
      if ( Global.AngleGT( playerangle, inputangle ) )
        return (float) -swing;

      return (float) swing;
    }

    // Called when the player gets hit by a specific Direction while swinging.
    // Causes the player to swing around the last hook.
    public Vector2 SwingRound( Vector2 pos, Direction dirnhit, ref float speed )
    {
      Vector2 diffvector = pos - ropepath[ropepath.Count-2];

      // Creates the amount that we are moving by.
      float angle = Global.VectorToAngle( diffvector );
      float ropelength = Global.VectorToDist( diffvector );

      float ropedist = RopeLength();

      // Speed is an arc length per call, so dividing by the radius gives the angle step: speed 0.5
      // on a rope of length 5 turns the player by 0.1 radians.
      angle -= speed / ropelength;

      // Reel the player in and out by small amounts
      if ( (dirnhit & (Direction.Up | Direction.Down)) != 0 && lastdirn == dirnhit ) // When the player keeps steadily hitting the roof/floor, keep moving in the same direction.
      {
        if ( lastdirnup )
          ropelength -= 0.1f;
        else if ( ropedist < MAX_LENGTH )
          ropelength += 0.1f;
      }
      else
      {
        // A new contact picks the reel direction. If Up and Down are both set and the rope is
        // under MAX_LENGTH, the two changes cancel and lastdirnup ends up false.
        if ( (dirnhit & Direction.Up) != 0 )
        {
          lastdirnup = true;
          ropelength -= 0.1f;
        }
        if ( (dirnhit & Direction.Down) != 0 && ropedist < MAX_LENGTH )
        {
          lastdirnup = false;
          ropelength += 0.1f;
        }
      }
      lastdirn = dirnhit;

      // Check for key presses
      // Swing CW around the hook until distance (accelerate)
      if ( (dirnhit & Direction.Left) != 0 )
      {
        // Whether Left adds or removes speed depends on whether the hook's Y is less than the
        // player's; Right does the reverse.
        if ( ropepath[ropepath.Count - 2].Y < pos.Y )
          speed -= 0.003f;
        else
          speed += 0.003f;
      }

      // Swing ACW around the hook until distance (accelerate)
      if ( (dirnhit & Direction.Right) != 0 )
      {
        if ( ropepath[ropepath.Count - 2].Y < pos.Y )
          speed += 0.003f;
        else
          speed -= 0.003f;
      }
      // Without sideways input the swing loses 1% of its speed per call.
      if ( (dirnhit & (Direction.Left | Direction.Right)) == 0 )
        speed -= speed * 0.01f;

      // Gravity takes 0.02*sin(angle) from the speed each call: nothing at angles whose sine is 0,
      // and 0.02 at most a quarter turn away.
      float grav = (float) (0.02 * Math.Sin( angle ));

      speed -= grav;

      // The result lies on a circle of the adjusted length around the last hook; ropepath itself
      // is not changed here.
      return ropepath[ropepath.Count-2] + Global.AngleDistToVector( angle, ropelength );
    }


    /// <summary>
    /// Returns true only when Map.CheckRope reports a spike, and false otherwise.
    /// </summary>
    public bool SetEndPos( Map map, Vector2 endpos )
    {
      Vector2 backone = ropepath[ropepath.Count-2];
      Vector2 lastpos = ropepath[ropepath.Count-1];
      Vector2 newpos;

      // Angles are taken as atan2(dx, -dy) from the last hook, for the current end (ropeangle) and
      // for the target (otherangle).
      float ropeangle = (float) Math.Atan2( (lastpos.X - backone.X), (backone.Y - lastpos.Y) );
      float otherangle = (float) Math.Atan2( (endpos.X - backone.X), (backone.Y - endpos.Y) );

      // Remove the newest anchor if not in the way any more.
      bool loop = true;
      while ( ropepath.Count > 2 && loop != false )
      {
        Vector2 posminus = ropepath[ropepath.Count-3];

        // testangle is the direction of the previous segment into the last hook. If it lies
        // between the old and new rope angles, the rope has swung back across that line and no
        // longer bends at the hook.
        float testangle = (float) Math.Atan2( (backone.X - posminus.X), (posminus.Y - backone.Y) );

        if ( (Global.AngleGT( testangle, ropeangle ) && Global.AngleLT( testangle, otherangle )) ||
             (Global.AngleLT( testangle, ropeangle ) && Global.AngleGT( testangle, otherangle )) )
        {
          // Removing the last entry leaves the old hook in the end slot, which is overwritten
          // below, so the hook is dropped. Angles are then recomputed from the earlier hook, and
          // one call may unwrap several hooks.
          ropepath.RemoveAt( ropepath.Count-1 );
          backone = posminus;

          ropeangle = (float) Math.Atan2( (lastpos.X - backone.X), (backone.Y - lastpos.Y) );
          otherangle = (float) Math.Atan2( (endpos.X - backone.X), (backone.Y - endpos.Y) );
        }
        else
          loop = false;
      }

      // The difference is brought into (-pi, pi] so its sign gives the turn direction: 3pi/2
      // becomes -pi/2 and selects AntiClock.
      float anglediff = otherangle - ropeangle;

      // Normalise angle diff within -pi to pi.
      while ( FltCmp.LE( anglediff, -(float)Math.PI ) )
        anglediff += (float)(2 * Math.PI);

      while ( FltCmp.GT( anglediff, (float)Math.PI ) )
        anglediff -= (float)(2 * Math.PI);


      // check to see if anything lies between the two hook points.
      Map.RopeRetVal retval;
      if ( FltCmp.GT( anglediff, 0.0f ) )
        retval = map.CheckRope( backone, endpos, Map.RopeCheck.Clock, out newpos );
      else
        retval = map.CheckRope( backone, endpos, Map.RopeCheck.AntiClock, out newpos );

      if ( retval == Map.RopeRetVal.HitSpike )
        return true;

      if ( retval == Map.RopeRetVal.Split )
      {
        // On a split, newpos becomes a new hook in the end slot and endpos is appended after it.
        int oldcount = ropepath.Count;
        ropepath[oldcount - 1] = newpos;

        // After two splits in a row, if the line from the hook before the previous one to the new
        // hook is clear, the new hook replaces the previous one and the duplicate entry is
        // removed.
        if ( oldcount >= 3 && justsnapped )
        {
          Vector2 posminus = ropepath[oldcount-3];
          Vector2 oldpos = ropepath[oldcount-1];

          if ( map.CheckRope( posminus, oldpos ) == Map.RopeRetVal.OK )
          {
            ropepath[oldcount-2] = ropepath[oldcount-1];
            ropepath.RemoveAt( oldcount - 1 );
          }
        }

        ropepath.Add( endpos );
        justsnapped = true;
      }
      else
      {
        ropepath[ropepath.Count-1] = endpos;
        justsnapped = false;
      }

      return false;
    }


    public Vector2 LastHookPoint()
    {
      return ropepath[ropepath.Count-2];
    }

    public enum WrapType { None, Clockwise, AntiClockWise, Conflict, Single_Clock, Single_Anti, } // Single Clock/Anti are used for planks.
    /// <summary>
    /// Compares rope points with the four corners in pts, which must hold at least four entries.
    /// Consecutive rope points on corners i and (i+1)%4 count as clockwise, and on (i+1)%4 then i
    /// as anticlockwise. A point that is on no corner resets lastpt to -2, which neither test can
    /// match because (-2+1)%4 is -1 in C#. Example: points on pts[3] then pts[0] count one
    /// clockwise step. Steps both ways give Conflict.
    /// </summary>
    public WrapType CheckWrap( Vector2[] pts )
    {
      int cnt, wrapcheck;
      int lastpt = -2;
      int numclockwise = 0;
      int numanticlock = 0;

      for ( cnt = 0; cnt < ropepath.Count; ++ cnt )
      {
        bool ptfound = false;
        for ( wrapcheck = 0; wrapcheck < 4; ++ wrapcheck )
        {
          if ( ropepath[cnt] == pts[wrapcheck] )
          {
            if ( ((lastpt + 1) % 4) == wrapcheck )
              ++ numclockwise;
            if ( lastpt == ((wrapcheck + 1) % 4 ) )
              ++ numanticlock;

            ptfound = true;
            lastpt = wrapcheck;
          }
        }

        if ( ptfound == false )
          lastpt = -2;
      }

      if ( numclockwise > 0 && numanticlock > 0 )
        return WrapType.Conflict;
      if ( numclockwise > 0 )
        return WrapType.Clockwise;
      if ( numanticlock > 0 )
        return WrapType.AntiClockWise;

      return WrapType.None;
    }


    /// <summary>
    /// Sums the segment lengths; a fresh rope, whose two points coincide, has length 0.
    /// </summary>
    public float RopeLength()
    {
      float dist = 0.0f;
      for ( int i = 0; i < ropepath.Count-1; ++ i )
      {
        Vector2 diff = ropepath[i+1] - ropepath[i];
        dist += diff.Length();
      }
      return dist;
    }


    public bool Finish( LevelData levdata )
    {
      // While fading, only alpha drops, by 0.03 per call, so it goes below zero after about 34
      // calls, and false is always returned.
      if ( deadfade )
      {
        alpha -= 0.03f;
        return false;
      }

      float reelin = 2.0f; // Reels the player in by 2 distance units.

      while ( reelin > 0.0f )
      {
        Vector2 point = ropepath[ropepath.Count-1];
        Vector2 prevpoint = ropepath[ropepath.Count-2];

        float segdist = Global.VectorToDist( point - prevpoint );

        // A segment shorter than what is left is removed whole and the rest carries on to the next
        // segment. Example: with end segments of 1.5 then 3, the first is dropped (0.5 left) and
        // the second is shortened to 2.5.
        if ( segdist < reelin )
        {
          reelin -= segdist;
          ropepath.RemoveAt( ropepath.Count-1 );
          // Once only the attach point remains, the source block is deactivated.
          if ( ropepath.Count == 1 )
          {
            source.Active = false;
            return true;
          }
        }
        else
        {
          float angle = Global.VectorToAngle( point - prevpoint );
          ropepath[ropepath.Count-1] = prevpoint + Global.AngleDistToVector( angle, segdist - reelin );
          reelin = 0.0f;
        }
      }

      // Bit 2 of the frame counter toggles every 4 frames; Draw uses it to switch texture halves
      // while the rope reels in.
      flashing = ( ( levdata.gameFrame & 4 ) != 0 );

      return false;
    }


    // startpt is index into ropepath
    // indicates point at ropepath[startpt] to ropepath[startpt+1]
    Vector2 GetRopePoint( int startpt, bool end, bool left )
    {
      // Returns one edge of the rope, ROPE_WIDTH to the side of a segment's start or end point.
      // Segment -1 is a virtual one ending at ropepath[0]: its start sits one unit further along
      // Y, and its angle is anchorAngle.
      Vector2 point;
      Vector2 offset = Vector2.Zero;

      if ( end )
        point = ropepath[startpt + 1];
      else
      {
        if ( startpt == -1 )
          point = ropepath[0] + new Vector2( 0.0f, 1.0f );
        else
          point = ropepath[startpt];
      }

      float angle = GetRopeAngle( startpt );

      if ( left )
        angle -= (float) (Math.PI / 2);
      else
        angle += (float) (Math.PI / 2);

      // The side offset is (sin, -cos) of the segment angle turned a quarter turn left or right.
      offset.X = (float) (point.X + ROPE_WIDTH * Math.Sin( angle ));
      offset.Y = (float) (point.Y - ROPE_WIDTH * Math.Cos( angle ));

      return offset;
    }

    float GetRopeAngle( int startpt )
    {
      if ( startpt == -1 )
        return anchorAngle;
      else
        return Global.VectorToAngle( ropepath[startpt+1] - ropepath[startpt] );
    }

    Vector3 ConvertPoint( Vector2 pt )
    {
      // Map units are scaled by 32 and Y is negated for 3D space.
      return new Vector3( pt.X*32.0f, -pt.Y*32.0f, 0.0f );
    }

    // Draws rope as a series of quads.
    public void Draw( Map map )
    {
      int numpoints = ( ropepath.Count - 1 ) * 4;
      // Each point gives a left/right pair for the end of its incoming segment, and each point
      // except the last also gives a pair for the start of its outgoing one. That makes 4*Count-2
      // vertices, for example 10 for three points.
      VertexPositionTexture[] points = new VertexPositionTexture[ropepath.Count * 4 - 2];
      Vector2 left, right;
      // Distance from the player end, used as the V coordinate so that LinearWrap repeats the
      // texture along the rope.
      float repeatpos = 0.0f;
      float u;
      int triangleIndex = 0;

      Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

      // Each vertex pair spans U to U+0.5, so flashing selects the other half of the texture.
      if ( flashing )
        u = 0.5f;
      else
        u = 0.0f;

      // Draw each quad and store the new points.
      for ( int cnt = ropepath.Count-1; cnt >= 0; -- cnt )
      {
        // At cnt 0 this reads the virtual segment -1, giving the edge pair at the attach point.
        left = GetRopePoint( cnt-1, true, true );
        right = GetRopePoint( cnt-1, true, false );

        if ( cnt < ropepath.Count-1 )
        {
          Vector2 left2 = GetRopePoint( cnt, false, true );
          Vector2 right2 = GetRopePoint( cnt, false, false );

          points[triangleIndex+0].Position = ConvertPoint( left2 );
          points[triangleIndex+1].Position = ConvertPoint( right2 );
          points[triangleIndex+0].TextureCoordinate = new Vector2( u, repeatpos );
          points[triangleIndex+1].TextureCoordinate = new Vector2( u+0.5f, repeatpos );

          triangleIndex += 2;
        }

        points[triangleIndex+0].Position = ConvertPoint( left );
        points[triangleIndex+1].Position = ConvertPoint( right );

        points[triangleIndex+0].TextureCoordinate = new Vector2( u, repeatpos );
        points[triangleIndex+1].TextureCoordinate = new Vector2( u+0.5f, repeatpos );

        triangleIndex += 2;

        if ( cnt > 0 )
          repeatpos += Global.VectorToDist( ropepath[cnt] - ropepath[cnt-1] );
      }

      short[] indices = ModelHelp.CreateTriStripIndices( numpoints );

      effect.World = map.GetTranslation( Vector2.Zero );
      effect.Texture = GfxMain.Objects.magicrope[0].Tex;
      effect.Alpha = alpha;

      Global.graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

      foreach ( EffectPass pass in effect.CurrentTechnique.Passes )
      {
        pass.Apply();
        Global.graphics.GraphicsDevice.DrawUserIndexedPrimitives( 
          PrimitiveType.TriangleList, points, 0, points.Length, indices, 0, numpoints );
      }

      // The cog turns 0.5 per unit of rope length.
      source.CogAngle = 0.5f * RopeLength();
    }

  }
}
