/*
 * Runs the bomb attack of the clock boss. Set1Boss_Bomber counts down a random delay, then adds a
 * Set1Boss_Bomb near the top of the arena, alternating between two x positions, and lends each
 * bomb one of its own two Explosion objects. Each bomb falls, bounces off walls, both clockhands
 * (via Set1Boss_Hand.Intersect) and the two machines (via Set1Boss_Machine.BombHit), and once it
 * has bounced and slowed it starts its explosion and removes itself.
 */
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
	// Drops bombs close to the big clockhand.
	class Set1Boss_Bomber : Activated
	{
		/// <summary>
		/// Base gap in updates between bombs; a random 0 to 99 is added each time, and because the
		/// counter is tested with a post-decrement a gap lasts 201 to 300 updates.
		/// </summary>
		const int BOMB_FRAME_DELAY=200;

		Set1Boss_Hand[] clockhands;
		Set1Boss_Machine[] machines;
		int createDelay=BOMB_FRAME_DELAY;
		Explosion[] explosions=new Explosion[2];
		int explosion;
		Random rnd;

		public override bool Popable{ get{ return false; } }
		
		//--------------------------------------------------------------------------------------------------
		public Set1Boss_Bomber( Set1Boss_Hand bighand, Set1Boss_Hand smallhand, Set1Boss_Machine[] machines,
									LevelData levdata ) : base( levdata )
		{
			ab|=Flags.ForeGround;
			clockhands=new Set1Boss_Hand[2];
			clockhands[0]=bighand;
			clockhands[1]=smallhand;
			this.machines=machines;
			explosions[0]=new Explosion();
			explosions[1]=new Explosion();
			// Fixed seed, so bomb timings follow the same sequence on every run; the first bomb
			// comes after 101 to 200 updates.
			rnd=new Random( -5 );
			createDelay=100+rnd.Next( 100 );
		}

		//--------------------------------------------------------------------------------------------------
		public override GameObject.UpdateAction Update( Map map, GameObjects objects )
		{
			if( createDelay-- == 0 )
			{
				createDelay=BOMB_FRAME_DELAY+rnd.Next( 100 );
				float x=29;
				// The explosion index picks both the spawn column and the Explosion: index 0 drops
				// at x 35, index 1 at x 29, then the index flips, so back-to-back bombs never
				// share a blast.
				if( explosion == 0 )
					x=35;
				Explosion expl=explosions[explosion];
				explosion=1-explosion;
				Vector2 pos=new Vector2( x, 5 );
				objects.all.Add( new Set1Boss_Bomb( pos, clockhands, machines, expl, levdata ) );
			}

			// Explosions are updated here rather than by the bomb, because the bomb removes itself
			// in the same update that it starts its explosion, and the blast has to keep running
			// after that.
			explosions[0].Update( map );
			explosions[1].Update( map );

			return base.Update( map, objects );
		}

		//--------------------------------------------------------------------------------------------------
		public override void Draw( RenderOpts render, Map map )
		{
			// Just draw the explosion if there is one going.
			explosions[0].Draw( map );
			explosions[1].Draw( map );
		}
	}

	//------------------------------------------------------------------------------------------------------
	class Set1Boss_Bomb : GameObject
	{
		const float SPEED_KILL=0.65f;

		Set1Boss_Hand[] clockhands;
		Set1Boss_Machine[] machines;
		Explosion explosion;

		//--------------------------------------------------------------------------------------------------
		public Set1Boss_Bomb( Vector2 pos, Set1Boss_Hand[] hands, Set1Boss_Machine[] machines,
									Explosion explosion, LevelData levdata ) : base( levdata )
		{
			ab&=~Flags.Popable;
			ab|=Flags.BounceVector;
			this.pos=pos-new Vector2( 0.5f );
			this.texstrip=GfxSet1.Map.bomb;
			this.frame=Global.rnd.Next( 3 );
			this.clockhands=hands;
			this.machines=machines;
			this.explosion=explosion;
		}

		//--------------------------------------------------------------------------------------------------
		public override GameObject.UpdateAction Update( Map map, GameObjects objects )
		{
			// Fall to the ground under gravity, bounce off the sides.
			Vector2 oldpos=pos;
			Vector2 oldcentre=Centre;
			bool bounce=false;
			vector.Y+=0.01f;
			Direction dir=Move( map, objects );
			if( (dir & (Direction.Up | Direction.Down )) != 0 )
			{
				// Each wall hit keeps 65% of the speed on that axis, e.g. a fall speed of 0.2
				// becomes 0.13.
				vector.Y*=SPEED_KILL;
				bounce=true;
			}
			if( (dir & (Direction.Left | Direction.Right)) != 0 )
			{
				vector.X*=SPEED_KILL;
				bounce=true;
			}
			vector.X=Global.TendToZero( vector.X, 0.001f );

			// We've also got to bounce off the big hands.
			for( int i=0; i < 2; i++ )
			{
				float bounceangle;
				if( clockhands[i].Intersect( oldcentre, Centre, 0.5f, out bounceangle ) == true )
				{
					float angle=Global.VectorToAngle( vector );
					float dist=Global.VectorToDist( vector );
					// Reflects the travel angle about the normal that Intersect returned for
					// whichever long edge of the hand was struck, and the speed is cut by the same
					// 65%.
					angle=bounceangle-angle;
					dist*=SPEED_KILL;
					vector=Global.AngleDistToVector( angle, dist );
					pos=oldpos;
					bounce=true;
				}
			}

			if( bounce == true )
				Global.soundman.PlaySound( "BombBounce" );

			// Or off the machine.
			for( int i=0; i < 2; i++ )
			{
				// BombHit is only called on overlap and returns false once that machine has no
				// hits left, so a destroyed machine no longer stops bombs.
				if( Hit( machines[i] ) == true && machines[i].BombHit() == true )
				{
					bounce=true;
					// A zero vector makes the slow-speed test below pass, so a bomb that hits a
					// live machine always explodes in this same update.
					vector=Vector2.Zero;
					// Note that normally you can jump off the rope floating in the air by using the bomb.
					// But we don't want the player doing that with this dude :v)
					objects.players[0].BreakRope();
				}
			}

			// If we bounced and are slow moving then blow ourselves up.
			if( bounce == true && vector.LengthSquared() < 0.01f )
			{
				Global.soundman.PlaySound( "BombExplode" );
				map.ShakeIt( 30, 0.5f );
				explosion.Start( Centre );
				return GameObject.UpdateAction.Remove;
			}

			return base.Update( map, objects );
		}
	}
}
