using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
	//------------------------------------------------------------------------------------------------------
	// Represents one of the clockhands that spin in Chuck's chest.
	// We draw them as a background layer so they appear behind the machine thingy.
	class Set1Boss_Hand : CogBase
	{
		bool bighand;
		int flashcount;

		public override bool Popable{ get{ return false; } }

		//--------------------------------------------------------------------------------------------------
		public Set1Boss_Hand( Vector2 pos, bool bighand, LevelData levdata ) : base( null, levdata )
		{
			ab&=~Flags.ForeGround;		// Draw hands in the background layer so they appear behind the machine.
			ab|=Flags.BackGround;
			startpos=this.pos=pos;
			origin=new Vector2(24,24);
			renderOffset=new Vector2( 0,0 );
			NormalSize=new Vector2( 1,4 );
			depth=0.4f;					// Behind machine.
			this.bighand=bighand;
		}

		//--------------------------------------------------------------------------------------------------
		// Clockhands always return back to a standard clock position.
		public override float Unwind()
		{
			// Within 0.01 radians of upright counts as wound back, so it doesn't creep forever.
			if( FltCmp.LT( angle, 0.01f ) == true && FltCmp.GT( angle, -0.01f ) == true )
			{
				return 0;
			}
			// Winds back by the whole offset, taking the hand to angle 0.
			return -angle;
		}

		//------------------------------------------------------------------------------------------------------
		// Returns true and the bounce angle if we collide with the hand.
		public bool Intersect( Vector2 oldcentre, Vector2 centre, float radius, out float bounceangle )
		{
			Vector2?[] hit=new Vector2?[4];
			Vector2 pt1,pt2;
			float handlength=4.5f;

			if( bighand == true )
				handlength=5.5f;

			bounceangle=0f;
			// Check the two long edges of the hand, back first then front.
			// Back face first.
			pt1=pos + Global.AngleDistToVector2( -(angle-MathHelper.PiOver2), 0.25f );
			pt2=pt1 + Global.AngleDistToVector2( -angle, handlength );
			hit[0]=CheckLine( pt1, pt2, centre, radius );
			// Front face second.
			pt1=pos + Global.AngleDistToVector2( -(angle+MathHelper.PiOver2), 0.25f );
			pt2=pt1 + Global.AngleDistToVector2( -angle, handlength );
			hit[1]=CheckLine( pt1, pt2, centre, radius );

			// Only hits within 1 unit (squared) of the old centre count; the nearer face decides
			// the bounce.
			float dist=1.0f;
			int choice=-1;
			for( int i=0; i < 2; i++ )
			{
				if( hit[i].HasValue == true )
				{
					float newdist=(oldcentre-hit[i].Value).LengthSquared();
					if( newdist < dist )
					{
						dist=newdist;
						choice=i;
					}
				}
			}
			if( choice == -1 )
				return false;
			if( choice == 0 )
				bounceangle=angle-MathHelper.PiOver2;
			if( choice == 1 )
				bounceangle=angle+MathHelper.PiOver2;
			return true;
		}

		//--------------------------------------------------------------------------------------------------
		public override void Draw( RenderOpts render, Map map )
		{
			if( flashcount == 0 )
			{
				if( bighand == true )
					texstrip=GfxSet1.Map.bighand;
				else
					texstrip=GfxSet1.Map.smallhand;
			}
			else
			{
				if( bighand == true )
					texstrip=GfxSet1.Map.bighandflash;
				else
					texstrip=GfxSet1.Map.smallhandflash;
			}
			base.Draw( render, map );
		}

		//--------------------------------------------------------------------------------------------------
		public override GameObject.UpdateAction Update( Map map, GameObjects objects )
		{
			if( flashcount > 0 )
				flashcount--;
			return base.Update( map, objects );
		}

		//--------------------------------------------------------------------------------------------------
		// Returns the collision location if the line (pt1-pt2) intersects the given circle.
		public Vector2? CheckLine( Vector2 pt1, Vector2 pt2, Vector2 centre, float radius )
		{
			Vector2 vec=pt2-pt1;
			float u1=( (centre.X-pt1.X)*(pt2.X-pt1.X) + (centre.Y-pt1.Y)*(pt2.Y-pt1.Y) );
			// u1 is where the centre projects onto the segment, 0 at pt1 and 1 at pt2; pt1 and pt2
			// must differ or this divides by zero.
			u1/=vec.LengthSquared();
			if( u1 < 0 || u1 > 1 )
				return null;		// outside the line.
			Vector2 loc=pt1+u1*(pt2-pt1);
			Vector2 locdist=centre-loc;
			if( locdist.LengthSquared() < radius*radius )
			{
				// Any hit, even on the face that loses, makes the hand flash for 6 updates.
				flashcount=6;
				return loc;
			}
			return null;
		}
	}
}
