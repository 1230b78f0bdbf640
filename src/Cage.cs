/*
 * Game objects for a caged gem, a tumbling cage and a switch that triggers linked objects. A caged
 * gem stays only while the map still reports a caged gem at its spot. A cage is a textured cube
 * whose vertices are built once into a shared buffer. It flies off spinning under gravity until a
 * move hits something. Then it splits into six faces that scatter and fade before the cage is
 * removed. An activator reads target ids from the level, resolves them to objects in Init and
 * forwards Activate calls to them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class CagedGem : GameObject
	{
		protected static Texture2D [] imgs=new Texture2D[2];

		public CagedGem(Vector2 pos,LevelData levdata) : base(levdata)
		{
			this.pos=pos;
			ab|=Flags.Unmovable;
			texstrip=GfxMain.Objects.cagedgem;
			// Next(2) yields 0 or 1, so each gem starts on one of two frames at random.
			frame=Global.rnd.Next(2);
		}

		public override UpdateAction Update(Map map,GameObjects objects)
		{
			// Once the map stops reporting a caged gem at this position, the object asks to be
			// removed.
			if(!map.CagedGem(pos))
				return(UpdateAction.Remove);

			return(base.Update(map,objects));
		}
	}

	class Cage : GameObject
	{
		/// <summary>
		/// Shared by every cage. Indices 0 to 35 hold the inward side of the six faces and 36 to 71
		/// the outward side, six vertices per face in each half.
		/// </summary>
		static VertexPositionNormalTexture [] vertices;
		static VertexBuffer vertexBuffer;
		/// <summary>
		/// Edge length of the cube, so corners sit at plus or minus 16 on each axis.
		/// </summary>
		static float CAGE_SIZE=32;

		float anglex;
		float angley;
		float anglez;
		float spinx;
		float spiny;
		float spinz;

		bool broken;
		/// <summary>
		/// Position and velocity of each of the six faces after the cage breaks, in the same face
		/// order as the vertex buffer.
		/// </summary>
		Vector2[]	bitspos=new Vector2[6];
		Vector2[]	bitsvector=new Vector2[6];

		/// <summary>
		/// Each cage has its own effect because Alpha fades per cage and World is reset on every
		/// draw.
		/// </summary>
		BasicEffect effect=ModelHelp.CreateBasicEffect();

		public Cage(Vector2 pos,Direction dirn,LevelData levdata) : base(levdata)
		{
			this.pos=pos;
			// Both speeds start between -0.2 and -0.1 per update. Right mirrors X to move the
			// other way, and Down drops the upward launch.
			vector.X=-0.1f*(float)(1.0+Global.rnd.NextDouble());
			vector.Y=-0.1f*(float)(1.0+Global.rnd.NextDouble());
			if((dirn&Direction.Right)!=0)
				vector.X=-vector.X;
			if((dirn&Direction.Down)!=0)
				vector.Y=0;

			// Each spin rate is 0.05 to 0.1 radians per update, with an independent random sign.
			spinx=0.05f*(float)(1.0+Global.rnd.NextDouble());
			spiny=0.05f*(float)(1.0+Global.rnd.NextDouble());
			spinz=0.05f*(float)(1.0+Global.rnd.NextDouble());
			if(Global.rnd.Next(2)==0) spinx=-spinx;
			if(Global.rnd.Next(2)==0) spiny=-spiny;
			if(Global.rnd.Next(2)==0) spinz=-spinz;

			effect.Texture=GfxMain.Objects.cage[0].Tex;
		}

		/// <summary>
		/// Writes one quad as two triangles, twice. The outward copy goes at id+36 with the given
		/// normal and V range. The inward copy goes at id with the normal negated, the winding
		/// reversed, U mirrored and V shifted by 0.5. Each call advances id by 6, so six calls fill
		/// 0-35 and 36-71.
		/// </summary>
		static void CreateFace(ref int id,Vector3 tl,Vector3 tr,Vector3 bl,Vector3 br,Vector3 normal,float ytexmin,float ytexmax)
		{
			vertices[id+36]=new VertexPositionNormalTexture(tl,normal,new Vector2(0,ytexmin));
			vertices[id+37]=new VertexPositionNormalTexture(tr,normal,new Vector2(1,ytexmin));
			vertices[id+38]=new VertexPositionNormalTexture(bl,normal,new Vector2(0,ytexmax));

			vertices[id+39]=new VertexPositionNormalTexture(tr,normal,new Vector2(1,ytexmin));
			vertices[id+40]=new VertexPositionNormalTexture(br,normal,new Vector2(1,ytexmax));
			vertices[id+41]=new VertexPositionNormalTexture(bl,normal,new Vector2(0,ytexmax));

			normal=Vector3.Negate(normal);
			ytexmin+=0.5f;
			ytexmax+=0.5f;
			vertices[id++]=new VertexPositionNormalTexture(tr,normal,new Vector2(0,ytexmin));
			vertices[id++]=new VertexPositionNormalTexture(tl,normal,new Vector2(1,ytexmin));
			vertices[id++]=new VertexPositionNormalTexture(br,normal,new Vector2(0,ytexmax));

			vertices[id++]=new VertexPositionNormalTexture(tl,normal,new Vector2(1,ytexmin));
			vertices[id++]=new VertexPositionNormalTexture(bl,normal,new Vector2(1,ytexmax));
			vertices[id++]=new VertexPositionNormalTexture(br,normal,new Vector2(0,ytexmax));
		}

		static Cage()
		{
			int		id=0;
			float	r=CAGE_SIZE/2;

			Vector3 tl=new Vector3(-r,r,r);
			Vector3 tr=new Vector3(r,r,r);
			Vector3 bl=new Vector3(-r,-r,r);
			Vector3 br=new Vector3(r,-r,r);

			Vector3 Tl=new Vector3(-r,r,-r);
			Vector3 Tr=new Vector3(r,r,-r);
			Vector3 Bl=new Vector3(-r,-r,-r);
			Vector3 Br=new Vector3(r,-r,-r);

			vertices=new VertexPositionNormalTexture[6*12];

			CreateFace(ref id,tl,tr,bl,br,Vector3.Backward,0,0.5f);
			CreateFace(ref id,tr,Tr,br,Br,Vector3.Right,0,0.5f);
			CreateFace(ref id,Tr,Tl,Br,Bl,Vector3.Forward,0,0.5f);
			CreateFace(ref id,Tl,tl,Bl,bl,Vector3.Left,0,0.5f);

			// Top and bottom span only 0 to 0.01 in V, so they sample a thin band of the texture
			// rather than the whole image.
			CreateFace(ref id,Tl,Tr,tl,tr,Vector3.Up,0,0.01f);
			CreateFace(ref id,bl,br,Bl,Br,Vector3.Down,0,0.01f);

			vertexBuffer=new VertexBuffer(Global.graphics.GraphicsDevice,typeof(VertexPositionNormalTexture),vertices.Length,BufferUsage.WriteOnly);
			vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
		}

		public override UpdateAction Update(Map map,GameObjects objects)
		{
			// Spin continues after breaking, and every piece shares these angles.
			anglex+=spinx;
			angley+=spiny;
			anglez+=spinz;

			if(!broken)
			{
				// Any blocked direction breaks the cage. Each face starts at the cage position
				// with a sideways speed of 0.05 to 0.1 either way and an upward speed of the same
				// size.
				if(Move(map,objects)!=Direction.None)
				{
					for(int i=0;i<6;i++)
					{
						bitspos[i]=pos;
						bitsvector[i].X=-0.05f*(float)(1.0+Global.rnd.NextDouble());
						bitsvector[i].Y=-0.05f*(float)(1.0+Global.rnd.NextDouble());
						if(Global.rnd.Next(2)==0)
							bitsvector[i].X=-bitsvector[i].X;
					}
					broken=true;
				}
				// Gravity adds 0.01 to the fall speed each update, including the update that broke
				// the cage.
				vector.Y+=0.01f;
			}
			else
			{
				for(int i=0;i<6;i++)
				{

					bitspos[i]+=bitsvector[i];
					bitsvector[i].Y+=0.01f;
				}
				// Opacity drops by 0.02 per update; from an alpha of 1 the pieces vanish after
				// about 50 updates and the cage is removed.
				effect.Alpha-=0.02f;
				if(effect.Alpha<=0)
					return(UpdateAction.Remove);
			}
			return(base.Update(map,objects));
		}

		public override void Draw(RenderOpts render,Map map)
		{
			if(!broken)
			{
				// Drawing 24 triangles from vertex 0 covers the whole buffer, both inner and outer
				// sides of all six faces.
				RenderCage(map.GetTranslation(Centre),0,6*4);
			}
			else
			{
				for(int i=0;i<6;i++)
				{
					// Each piece draws two triangles of face i's inner side and two of its outer
					// side, centred on the piece.
					RenderCage(map.GetTranslation(bitspos[i]+Size/2),6*i,2);
					RenderCage(map.GetTranslation(bitspos[i]+Size/2),36+6*i,2);
				}
			}
		}

		void RenderCage(Matrix pos,int vertid,int primcount)
		{
			effect.World=	Matrix.CreateRotationX(anglex)*
							Matrix.CreateRotationY(angley)*
							Matrix.CreateRotationZ(anglez)*
							pos;
			// The buffer is bound just before each draw and unbound right after it.
			foreach(EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();

				Global.graphics.GraphicsDevice.SetVertexBuffer(vertexBuffer);
				Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList,vertid,primcount);
				Global.graphics.GraphicsDevice.SetVertexBuffer(null);
			}
		}
	}

	class Activator : GameObject
	{
		/// <summary>
		/// Target object ids read from the level, resolved through objects.idmap in Init.
		/// </summary>
		private int[] activeid;
		private Activated[] activers;

		public Activator(LevelReader reader,LevelData levdata) : base(reader,levdata)
		{
			int count=reader.ReadInt32();

			activeid=new int[count];
			activers=new Activated[count];

			for(int i=0;i<count;i++)
			{
				activeid[i]=reader.ReadInt32();
			}
		}

		/// <summary>
		/// Each id is turned into an index into objects.all. Targets that are not Activated stay
		/// null and are skipped later; each found target is kicked once here.
		/// </summary>
		public override void Init(Map map,GameObjects objects)
		{
			for(int i=0;i<activeid.Length;i++)
			{
				int index=objects.idmap[activeid[i]];
				activers[i]=objects.all[index] as Activated;
				if(activers[i]!=null)
					activers[i].Kick();
			}
			base.Init(map,objects);
		}

		public void Activate(GameObjects objects)
		{
			for(int i=0;i<activers.Length;i++)
			{
				if(activers[i]!=null)
					activers[i].Activate();
			}
		}

		/// <summary>
		/// Replaces every level-given target with this one object; activeid is left as it was.
		/// </summary>
		public void SetActivated(Activated obj)
		{
			activers=new Activated[1];
			activers[0]=obj;
		}

		public Vector2 GetActivatedPos()
		{
			// When activers is empty, or its first target is not Activated, the result is the origin.
			if(activers.Length==0 || activers[0]==null)
				return(Vector2.Zero);
			return(activers[0].Centre);
		}
	}
}
