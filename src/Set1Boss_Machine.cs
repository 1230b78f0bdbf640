/*
 * Drives one half of the boss machine as a small state machine. In Normal it either starts a rare
 * blink or counts down to a robot spawn; CreateUp steps the frame up to 6, adds an EvilRobot and
 * hands over to CreateDown, which steps back to 0. Set1Boss_Bomb calls BombHit, and the third hit
 * switches to Exploding, which steps frames 10 to 20, then enters Dead and throws out
 * Set1Boss_ChuckBit pieces, while gems start dropping one by one. A rotating angle feeds the draw
 * origin so the sprite sways, and Complete reports Dead.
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
	// The machine in Chuck's chest.  This is rather complicated so I've made a whole class for it.
	// The top of the machine is drawn as a background layer, so it appears behind our rotating clockhands.
	// The bottom of the machine is drawn as a foreground layer, so stuff walks behind it.
	class Set1Boss_Machine : GameObject
	{
		/// <summary>
		/// Updates between animation frames; because the counters are tested with a post-decrement,
		/// a delay of 5 advances a frame every 6 updates.
		/// </summary>
		const int CREATE_FRAME_DELAY=5;
		const int BLINK_FRAME_DELAY=5;
		const int EXPLODE_FRAME_DELAY=3;
		enum State
		{
			Normal,
			CreateUp,
			CreateDown,
			Blinking,
			Exploding,
			Dead
		}
		/// <summary>
		/// Sway phase advanced by angchange every update; the right machine starts at Pi so its
		/// sine, and so its sway, is opposite to the left one.
		/// </summary>
		float angle;
		float angchange=0.04f;
		bool right;
		/// <summary>
		/// Shared countdown: robot spawn timer while alive, gem drop timer once destroyed.
		/// </summary>
		int createCount=200;
		int createDelay=CREATE_FRAME_DELAY;
		int blinkDelay=BLINK_FRAME_DELAY;
		int explodeDelay=EXPLODE_FRAME_DELAY;
		State state;
		int flashCount;
		int hits=3;

		/// <summary>
		/// Gems drop at x = gempos, sweeping 26 to 37 and back: 12 drops going right (26 to 37) and
		/// 11 coming back (36 to 26) use up all 23.
		/// </summary>
		int gemcount=23;
		float gempos=26f;
		bool gemright=true;

		Random rnd;

		SmokePlume[] smokes=new SmokePlume[3];

		public override bool Popable{ get{ return false; } }

		//--------------------------------------------------------------------------------------------------
		public Set1Boss_Machine( Vector2 pos, bool right, LevelData levdata ) : base( levdata )
		{
			texstrip=GfxSet1.Map.chuck;
			this.pos=pos;
			this.right=right;
			NormalSize=new Vector2(6,4);
			renderOffset=new Vector2(3,4);
			origin=new Vector2(texstrip[0].Width/2,texstrip[0].Height*9/10);
			depth=0.7f;
			// Both machines use the same fixed seed, so their first countdowns match and the extra
			// 400 on the right one staggers them.
			rnd=new Random(-13);
			createCount=50+rnd.Next(200);
			if( right == true )
			{
				effects=SpriteEffects.FlipHorizontally;
				createCount+=400;
				angle=MathHelper.Pi;		// 180 degrees
			}

			// Now add the smoke plumes...
			if( right == true )
			{
				smokes[0]=new SmokePlume( TopCentre );
				smokes[1]=new SmokePlume( new Vector2(pos.X+4,pos.Y+0.5f) );
				smokes[2]=new SmokePlume( new Vector2(pos.X+3,pos.Y+3f ) );
			}
			else
			{
				smokes[0]=new SmokePlume( TopCentre );
				smokes[1]=new SmokePlume( new Vector2(pos.X+2,pos.Y+0.5f) );
				smokes[2]=new SmokePlume( new Vector2(pos.X+3,pos.Y+3f ) );
			}
		}

		//--------------------------------------------------------------------------------------------------
		public override GameObject.UpdateAction Update( Map map, GameObjects objects )
		{
			// This is quite a complicated bit of code.  There are three things
			// we need to do :
			// 1. Decide whether to spawn a new robot.
			// 2. Spawn the robot, and animate all attached cogs when spawned.
			// 3. Once destroyed, spawn the gems.
			if( flashCount > 0 )
				flashCount--;
			if( hits <= 0 )
			{
				// Scales angchange down linearly across this quarter turn, 0.04 at Pi, 0.02 at
				// 5Pi/4 and near 0 at 3Pi/2, so the sway eases to a halt; the reduced value is
				// never restored.
				if( angle > MathHelper.Pi && angle < MathHelper.Pi*3/2 )		// 3/2 PI
				{
					// Gradually slow the machine to a stop.
					angchange=0.04f * ( (MathHelper.Pi*3/2) - angle ) / (MathHelper.Pi/2);
				}

				if( state == State.Exploding )
				{
					if( explodeDelay-- == 0 )
					{
						explodeDelay=EXPLODE_FRAME_DELAY;
						// From frame 10, ten advances at one every 4 updates make the explosion
						// last about 40 updates before the bits spawn.
						if( ++frame == 20 )
						{
							state=State.Dead;

							// Spawn lots of bits of Chuck.
							for( int i=0; i < Set1Boss_ChuckBit.BIT_COUNT; i++ )
								objects.all.Add( new Set1Boss_ChuckBit( pos, right, i, levdata ) );
							smokes[1].Increase();
							smokes[2].Increase();
						}
					}
				}
				if( gemcount > 0 )
				{
					// BombHit zeroes createCount, so the first gem drops on the very next update
					// and later ones every 9 updates.
					if( createCount-- == 0 )
					{
						Vector2 gempos=new Vector2(this.gempos,5);
						objects.all.Add( new Gem( gempos, Direction.Up, false, levdata ) );
						if( gemright == true )
						{
							this.gempos+=1;
							if( FltCmp.EQ( this.gempos, 37 ) )
								gemright=false;
						}
						else
						{
							this.gempos-=1;
							if( FltCmp.EQ( this.gempos, 26 ) )
								gemright=true;
						}
						createCount=8;
						gemcount--;
					}
				}
			}
			else if( state == State.CreateUp || state == State.CreateDown )
			{
				if( createDelay-- == 0 )
				{
					createDelay=CREATE_FRAME_DELAY;
					if( state == State.CreateUp )
					{
						if( ++frame == 6 )
						{
							Vector2 robotpos;
							if( right == true )
								robotpos=pos+new Vector2(3,3f);
							else
								robotpos=pos+new Vector2(1,3f);
							objects.all.Add( new EvilRobot( robotpos, right, rnd, levdata ) );
							state=State.CreateDown;
							Global.soundman.PlaySound( "RobotChicken_SpawnRobot" );
						}
					}

					// Not an else: the update that spawns the robot also steps the frame back from
					// 6 to 5.
					if( state == State.CreateDown )
					{
						if( --frame == 0 )
							state=State.Normal;
					}
				}
			}
			else if( state == State.Blinking )
			{
				if( blinkDelay-- == 0 )
				{
					blinkDelay=BLINK_FRAME_DELAY;
					if( ++frame == 10 )
					{
						frame=0;
						state=State.Normal;
					}
				}
			}
			else
			{
				// A 1 in 200 chance per Normal update; an update that starts a blink skips the
				// robot countdown.
				if( rnd.Next( 200 ) == 64 )
				{
					state=State.Blinking;
					frame=7;
				}
				else
				{
					if( createCount-- == 0 )
					{
						createCount=600+rnd.Next( 300 );
						state=State.CreateUp;
						frame=1;
					}
				}
			}

			angle+=angchange;
			angle=Global.AngleInRange( angle );

			for( int i=0; i < 3; i++ )
				smokes[i].Update( map );

			return base.Update( map, objects );
		}
		
		//--------------------------------------------------------------------------------------------------
		public override void Draw( RenderOpts render, Map map )
		{
			Color colour=Color.White;
			if( flashCount > 0 )
			{
				if( (flashCount & 1) == 0 )
					colour=new Color( 255,0,0,255 );
				else
					colour=new Color( 0,0,0,255 );
			}

			ShugTex tex=texstrip[0];
			// The origin moves up to 4 pixels with the sine of angle, making the machine bob.
			float originy=(float)( tex.Height+4.0*Math.Sin( angle ) );
			origin=new Vector2( texstrip[0].Width/2, originy );

			smokes[0].Draw( map );
			Draw( render, map, colour, Vector2.One, 0f );
		}

		//--------------------------------------------------------------------------------------------------
		// Draw the smoke plumes in the foreground.
		public override void DrawForeGround( RenderOpts render, Map map, bool overlay )
		{
			if( overlay == false )
			{
				smokes[1].Draw( map );
				smokes[2].Draw( map );
			}
		}

		//--------------------------------------------------------------------------------------------------
		public bool Complete()
		{
			return state == State.Dead;
		}

		//--------------------------------------------------------------------------------------------------
		public bool BombHit()
		{
			// Returning false tells the bomb the machine is already destroyed, so it does not stop
			// there.
			if( hits == 0 )
				return false;
			smokes[0].Increase();
			flashCount=32;
			if( --hits == 0 )
			{
				state=State.Exploding;
				frame=10;
				createCount=0;
				Global.soundman.PlaySound( "RobotChicken_Die" );
			}
			else
			{
				Global.soundman.PlaySound( "RobotChickenHit" );
			}
			return true;
		}
	}
}
