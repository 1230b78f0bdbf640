/*
 * A rack that a cog can drive along its length. When a cog finds the rack in range, the rack
 * records how far it may travel from its start. Cog turns become a velocity, which the next Update
 * applies through Move and then clears. Unwind reports which way the rack lies from its start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class Rack:GameObject
	{
		float	uplimit,downlimit;

		public override bool Popable { get { return false; } }

		public Rack(LevelReader reader,LevelData levdata) : base(reader,levdata)
		{
			ab|=Flags.Unmovable|Flags.Solid|Flags.Platform|Flags.Carrier;
			texstrip=GfxMain.Objects.rack;
			startpos=pos;
			NormalSize=new Vector2(1,8);
		}

		public bool CanJoin(CogBase cog)
		{
			if(Up==Direction.Up || Up==Direction.Down)
			{
				float hdist=Math.Abs(cog.Centre.X-Centre.X);
				if(hdist < cog.Size.X+Size.X*0.6f &&
				   FltCmp.GT(Pos.Y-1+Size.Y,cog.Pos.Y) &&
				   FltCmp.LT(Pos.Y+1,cog.Pos.Y+cog.Size.Y))
				{
					// Travel stops when either end of the rack comes within 1 unit of the cog
					// centre. Example: start 10, top 10, bottom 18 and cog centre 12 give uplimit
					// 5 and downlimit 11.
					uplimit  =startpos.Y-(BottomRight.Y-cog.Centre.Y-1);
					downlimit=startpos.Y+(cog.Centre.Y-TopLeft.Y-1);
					return(true);
				}
			}
			else
			{
				float vdist=Math.Abs(cog.Centre.Y-Centre.Y);
				if(vdist < cog.Size.Y+Size.Y*0.6f &&
				   FltCmp.GT(Pos.X-1+Size.X,cog.Pos.X) &&
				   FltCmp.LT(Pos.X+1,cog.Pos.X+cog.Size.X))
				{
					uplimit  =startpos.X-(BottomRight.X-cog.Centre.X-1);
					downlimit=startpos.X+(cog.Centre.X-TopLeft.X-1);
					return(true);
				}
			}
			return(false);
		}

		public void SetLimits(float up,float down)
		{
			uplimit=startpos.Y-(up-1);
			downlimit=startpos.Y+(down-1);
		}

		public bool Pinioned(CogBase cog,float turn,bool check)
		{
			// The cog's side of the rack sets the sign. A turn that would pass a limit blocks, and
			// nothing moves.
			if(Up==Direction.Up || Up==Direction.Down)
			{
				if(cog.Centre.X>Centre.X)
					turn=-turn;
				if(pos.Y+turn<uplimit || pos.Y+turn>downlimit)
					return(true);
				if(Up==Direction.Down)
					turn=-turn;
				if(!check)
					vector.Y=turn;
			}
			else
			{
				if(cog.Centre.Y<Centre.Y)
					turn=-turn;
				if(pos.X+turn<uplimit || pos.X+turn>downlimit)
					return(true);
				if(Up==Direction.Right)
					turn=-turn;
				if(!check)
					vector.X=turn;
			}
			return(false);
		}

		public float Unwind(CogBase cog)
		{
			float turn=0;

			if(Up==Direction.Up || Up==Direction.Down)
			{
				// The result is plus or minus 1 toward the start, or 0 within 0.1 of it; the sign
				// flips for a cog on the far side, as in Pinioned.
				if(pos.Y<startpos.Y-0.1f) turn= 1;
				if(pos.Y>startpos.Y+0.1f) turn=-1;
				if(cog.Centre.X>Centre.X) turn=-turn;
			}
			else
			{
				if(pos.X<startpos.X-0.1f) turn= 1;
				if(pos.X>startpos.X+0.1f) turn=-1;
				if(cog.Centre.Y<Centre.Y) turn=-turn;
			}
			return(turn);
		}
		public override UpdateAction Update(Map map,GameObjects objects)
		{
			Move(map,objects);
			// Velocity lasts one update, so the rack stops as soon as the cogs stop driving it.
			vector=Vector2.Zero;
			return(base.Update(map,objects));
		}
	}
}
