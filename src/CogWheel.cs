/*
 * Gear trains turned by a player's rope. A large cog links at init to each nearby cog not yet
 * claimed, recursively, and to a rack it meshes with, forming a tree. While a rope is wrapped
 * round the large cog, the change in rope length turns the tree. Each link reverses direction and
 * scales by size. A blocked rack stops the turn, and the blocked amount is held back. With no
 * wrap, the cogs ask the rack which way it lies from its start and turn 0.01 per update that way.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Shuggy
{
	class CogBase : GameObject
	{
		public override bool Popable { get { return(false); } }

		/// <summary>
		/// Links go one way, from the cog that found another to the cog it found.
		/// </summary>
		protected List<CogBase> connected=new List<CogBase>();
		protected Rack	rack;
		protected int		flashCount;
		/// <summary>
		/// Set before a cog's search starts, so the recursion visits each cog once and never loops
		/// back.
		/// </summary>
		public bool			adjfound;
		protected float angle;

		public CogBase(LevelReader reader,LevelData levdata) : base(reader,levdata)
		{
			ab|=Flags.Interactive|Flags.Unmovable;
		}

		/// <summary>
		/// A rack that accepts this cog becomes its rack, with the last match winning; CanJoin also
		/// sets that rack's limits. Cogs touch when their centres are closer than the sum of both
		/// widths, so two 2-wide cogs join within 4 units.
		/// </summary>
		public void FindAdjacent(GameObjects objects)
		{
			adjfound=true;
			for(int i=0;i<objects.all.Count;i++)
			{
				Rack rack=objects.all[i] as Rack;
				if(rack!=null && rack.CanJoin(this))
				{
					this.rack=rack;
				}

				CogBase cog=objects.all[i] as CogBase;
				if(cog!=null && !cog.adjfound)
				{
					float	distsq=(this.Centre-cog.Centre).LengthSquared();
					float	size=this.Size.X+cog.Size.X;

					if(distsq < size*size)
					{
						connected.Add(cog);

						cog.FindAdjacent(objects);
					}
				}
			}
		}

		/// <summary>
		/// Children are turned first, each the opposite way scaled by size: 0.1 on a 2-unit cog
		/// gives -0.4 on a 0.5-unit one. True means a rack is at its limit. With check false, cogs
		/// already visited keep their turn even if a later one blocks, so callers check first.
		/// </summary>
		public bool Turn(float anglediff,bool check)
		{
			for(int i=0;i<connected.Count;i++)
			{
				if(connected[i].Turn(-anglediff*Size.Y/connected[i].Size.Y,check))
					return(true);
			}

			if(rack!=null && rack.Pinioned(this,anglediff,check))
			{
				return(true);
			}

			if(!check)
			{
				angle+=anglediff;
			}
			return(false);
		}
		
		/// <summary>
		/// Depth-first search for a rack; the answer's sign flips at each cog, matching the
		/// reversal between meshed gears.
		/// </summary>
		public virtual float Unwind()
		{
			float dir;
			foreach(CogBase cog in connected)
			{
				dir=cog.Unwind();
				if(dir!=0)
					return(-dir);
			}
			if(rack!=null)
			{
				return(rack.Unwind(this));
			}
			return(0);
		}

		public bool Flash { set { if(value) { flashCount=100; } } }

		public override UpdateAction Update(Map map,GameObjects objects)
		{
			if(flashCount>0)
				flashCount--;

			return(base.Update(map,objects));
		}

		public override void Draw(RenderOpts render,Map map)
		{
			Microsoft.Xna.Framework.Color	col=Color.White;
			// Bit 2 of the countdown toggles every four updates, so a flash blinks grey and white
			// until the count reaches zero.
			if((flashCount&4)!=0)
				col=Color.Gray;

			Draw(render,map,col,Vector2.One,angle);
		}
	}

	class CogWheel : CogBase
	{
		MagicRope.WrapType		currentwrap;
		float 						ropelength;

		/// <summary>
		/// Turn held back while blocked; later turns the other way pay this off before the wheel
		/// moves again.
		/// </summary>
		float							extraturn;
		SoundEffect soundeffect;

		public CogWheel(LevelReader reader,LevelData levdata) : base(reader,levdata)
		{
			texstrip=GfxMain.Objects.maincog;
			NormalSize=new Vector2(2,2);
			// The sound starts paused and resumes only on updates where the wheel actually turns.
			soundeffect=Global.soundman.PlaySound("CogsBig");
			if(soundeffect!=null)
				soundeffect.Pause();
		}

		public override UpdateAction Update(Map map,GameObjects objects)
		{
			bool	madeAWrap=false;
			bool	anymoved=false;
			// Corners of the 2x2 wheel, pushed 0.01 outward, for each player's wrap test.
			Vector2	[] points={ pos+new Vector2(-0.01f,-0.01f),
								pos+new Vector2(2.01f,-0.01f),
								pos+new Vector2(2.01f,2.01f),
								pos+new Vector2(-0.01f,2.01f)
					  };

			for(int i=0;i<objects.players.Count;i++)
			{
				Player player=objects.players[i];
				MagicRope.WrapType wrap=player.CheckRopeWrap(points);

				if(wrap==MagicRope.WrapType.Clockwise || wrap==MagicRope.WrapType.AntiClockWise)
				{
					float 		ropelen=player.RopeLength();
					// The turn is a sixteenth of the rope length change since the last update.
					float		turn=(ropelen-ropelength)/16.0f;

					// On a wrap's first update there is no earlier length to compare, so the
					// length is only recorded.
					if(currentwrap==MagicRope.WrapType.Clockwise || currentwrap==MagicRope.WrapType.AntiClockWise)
					{
						if(wrap==MagicRope.WrapType.AntiClockWise)
							turn=-turn;
						// Example: blocked turns left extraturn at -0.3. A +0.1 turn takes it to
						// -0.2 without moving the wheel; a later +0.5 clamps it to 0 and the rest
						// is dropped.
						if(turn>0 && extraturn<0)
						{
							extraturn+=turn;
							if(extraturn>0)
								extraturn=0;
						}
						else if(turn<0 && extraturn>0)
						{
							extraturn+=turn;
							if(extraturn<0)
								extraturn=0;
						}
						else
						{
							if(!Turn(turn,true))			// check for pinioning
							{
								// Tiny turns do not count as movement for the sound.
								if(Math.Abs(turn)>0.001f)
									anymoved=true;
								Turn(turn,false);
							}
							else	// pinioned
							{
								extraturn+=turn;
							}
						}

					}

					madeAWrap=true;
					currentwrap=wrap;
					ropelength=ropelen;
				}
			}
			if(soundeffect!=null)
			{
				if(anymoved)
					soundeffect.Resume();
				else
					soundeffect.Pause();
			}
			if(!madeAWrap)
			{
				float dir=0;

				// Losing the wrap also forgets any held-back turn.
				currentwrap=MagicRope.WrapType.None;
				extraturn=0;
				// The last connected cog with a non-zero answer sets the direction for a fixed
				// 0.01 turn.
				foreach(CogBase cog in connected)
				{
					float tmp=cog.Unwind();
					if(tmp!=0)
						dir=-tmp;
				}
				if(dir>0)
					Turn(0.01f,false);
				if(dir<0)
					Turn(-0.01f,false);
			}
			return(base.Update(map,objects));
		}

		public override void Init(Map map,GameObjects objects)
		{
			// Cogs already claimed by another wheel's search are left out of this tree.
			FindAdjacent(objects);
			base.Init(map,objects);
		}

		public void Connect(CogBase cog)
		{
			connected.Add(cog);
		}
	}

	class MiniCog : CogBase
	{
		public MiniCog(LevelReader reader,LevelData levdata) : base(reader,levdata)
		{
			texstrip=GfxMain.Objects.minicogs;
			// The level frame picks the size: frame 1 is 1.5 units and frame 2 is 0.5; any other
			// frame keeps the default.
			frame=reader.ReadInt32();
			if(frame==1)
				NormalSize=new Microsoft.Xna.Framework.Vector2(1.5f);
			if(frame==2)
				NormalSize=new Microsoft.Xna.Framework.Vector2(0.5f);
		}
	}
}
