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
	// When Chuck dies, these bits are chucked off and fly about chaotically.
	class Set1Boss_ChuckBit : GameObject
	{
		/// <summary>
		/// Must match the number of rows in the poses table in the constructor.
		/// </summary>
		public const int BIT_COUNT=16;		// 14 body bits and 2 cog bits.
		public override bool Popable{ get{ return false; } }

		//--------------------------------------------------------------------------------------------------
		public Set1Boss_ChuckBit( Vector2 pos, bool right, int frame, LevelData levdata ) : base( levdata )
		{
			// Individual co-ordinates for each texture.
			float[,] poses=new float[16,3]	// X,Y,angle (of vector)
			{
				// Body parts (pos and angle of vector)
				{  25,157, 3.14f },
				{  42,160, 3.14f },
				{ 218,158, 2.42f },
				{ 265,139, 1.65f },
				{ 273,105, 1.57f },
				{ 264, 73, 1.50f },
				{  59,115, -1.54f },
				{  73,156, -1.92f },
				{  73,134, -1.58f },
				{  85,157, -1.90f },
				{  56, 94, -1.57f },
				{  67, 97, -1.60f },
				{ 250, 36, 0.78f },
				{ 211, -2, 0.58f },
				// Cog parts
				{ 189,  2, 0.52f },
				{ 247,  7, 0.90f }
			};

			ab&=~Flags.Popable;
			ab|=Flags.BounceVector;

			// Set our texture and animation frame.
			if( frame >= 14 )
			{
				// Frames 14 and up are the two cog bits, which use their own strip starting at
				// frame 0.
				texstrip=GfxSet1.Map.chuckcogs;
				this.frame=frame-14;
			}
			else
			{
				texstrip=GfxSet1.Map.chuckbits;
				this.frame=frame;
			}
			this.depth=Global.RndFloat();
			// Each bit flies out at speed 0.2 in the direction listed for it.
			vector=Global.AngleDistToVector( poses[frame,2], 0.2f );

			Vector2 pospart=new Vector2( poses[frame,0], poses[frame,1] );
			if( right )
			{
				this.effects=SpriteEffects.FlipHorizontally;
				vector.X=-vector.X;
				ShugTex tex=GfxSet1.Map.chuck[0];
				// Mirrors the pixel X across Chuck's texture, allowing for the bit's own width, so
				// it lines up with the flipped body.
				pospart.X=tex.Width-this.texstrip[0].Width - pospart.X;	// Flip the X !
			}
			// The bit textures are quite big, based on the co-ordinates taken from
			// Chuck's texture, we need to set our top-left pos to here, but there's
			// a bit of black border that we need to stop our hit-testing.
			pospart-=new Vector2( 54,62 );
			// Pixel offsets become tiles at 32 pixels a tile.
			this.pos=pos+pospart/32;
			// Steps back one frame of motion, so the first Move lands on the listed spot.
			this.pos-=vector;
			if( frame < 14 )
			{
				this.NormalSize=new Vector2( 0.5f );
				// Body bits get a half-tile hit box centred in the tile.
				this.pos+=new Vector2( 0.25f );
			}
		}

		//--------------------------------------------------------------------------------------------------
		public override GameObject.UpdateAction Update( Map map, GameObjects objects )
		{
			vector.X=Global.TendToZero( vector.X, 0.004f );
			vector.Y+=0.01f;

			Direction dir=Move( map, objects );
			// Each wall hit keeps 60% of the speed along that axis, so bits settle.
			if( (dir & (Direction.Left | Direction.Right)) != 0 )
				vector.X*=0.6f;
			if( (dir & (Direction.Up | Direction.Down)) != 0 )
				vector.Y*=0.6f;

			return base.Update( map, objects );
		}
	}
}
