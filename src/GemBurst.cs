/*
 * Draws a cloud of textured blobs in one vertex-buffer draw. It runs either as a one-off burst
 * that lasts 61 updates or as a suck-in that follows a target and counts down. Load must run once
 * before any GemBurst is built. It fills three shared small buffers and one big buffer with random
 * blob offsets, and each instance only points at one of them. Update moves the time counter, and
 * Draw hands time, scale, alpha and a translation to pos to the gemburst effect along with the
 * per-vertex data.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class GemBurst : GameObject
	{
		const int SMALL_COUNT = 256;
		const int BIG_COUNT = 4096;

		const int MAX_TIME = 60;
		/// <summary>
		/// tan(π/2 - 0.3) is about 3.23. Dividing by it maps the tangent of any angle up to
		/// MAX_ANGLE into the range 0..1.
		/// </summary>
		static float maxvalue = (float)Math.Tan(MAX_ANGLE);
		const float MAX_ANGLE = 1.5707963267949f - 0.3f;

		public enum Type
		{
			SmallBurst,
			BigBurst,
			SuckIn,
		}

		static VertexBuffer[] normbursts;
		static VertexBuffer bigburst;

		VertexBuffer pointbuf;

		GameObject target;
		int time;
		int blobcount;
		public override bool Popable { get { return false; } }

		public GemBurst(GameObject target, Type type, LevelData levdata)
			: base(levdata)
		{
			ab |= Flags.AlwaysRun | Flags.NotSparkly | Flags.DieWithDataReset;
			ab &= ~Flags.AllowSuckIn;
			pos = target.Centre;
			scale = target.Scale;
			this.levdata = levdata;
			if (type == Type.SuckIn)
			{
				this.target = target;
				// A suck-in starts at 60 and counts down while following the target. Plain bursts
				// count up from 0.
				time = MAX_TIME;
			}
			if (type == Type.BigBurst)
			{
				pointbuf = bigburst;
				blobcount = BIG_COUNT;
				alpha = 0.25f;
			}
			else
			{
				// A random choice among three prebuilt buffers, so small bursts do not all look
				// the same.
				pointbuf = normbursts[Global.rnd.Next(3)];
				blobcount = SMALL_COUNT;
			}
		}

		public static void Load()
		{
			normbursts = new VertexBuffer[3];
			normbursts[0] = CreateBurst(Type.SmallBurst);
			normbursts[1] = CreateBurst(Type.SmallBurst);
			normbursts[2] = CreateBurst(Type.SmallBurst);
			bigburst = CreateBurst(Type.BigBurst);
		}

		static VertexBuffer CreateBurst(Type type)
		{
			float maxpos = 8;
			float zero = 5;
			int count = SMALL_COUNT;
			if (type == Type.BigBurst)
			{
				count = BIG_COUNT;
				maxpos = 20;
				zero = 10;
			}
			// Each blob uses six vertices, forming two triangles of one quad.
			VertexGemBurst[] vertices = new VertexGemBurst[count * 6];
			for (int w = 0; w < count; w++)
			{
				Vector2 vec = Vector2.Zero;
				Vector2 info = Vector2.Zero;
				float angle1 = (float)Global.rnd.NextDouble() * MAX_ANGLE;
				float angle2 = (float)Global.rnd.NextDouble() * MAX_ANGLE;
				// Tangent spacing clusters most blobs near the middle with a sparse tail. An angle
				// near 0 gives about 0, and MAX_ANGLE gives the full maxpos (8, or 20 for big
				// bursts).
				vec.X = maxpos * (float)Math.Tan(angle1) / maxvalue;
				vec.Y = maxpos * (float)Math.Tan(angle2) / maxvalue;
				if (Global.rnd.Next(2) == 0) vec.X = -vec.X;
				if (Global.rnd.Next(2) == 0) vec.Y = -vec.Y;
				// Shifts the whole cloud down by zero (5, or 10 for big bursts) units on Y.
				vec.Y += zero;
				// info.Y is a per-blob value from 10 to 29, shared by all six vertices of that
				// blob.
				info.Y = 10 + Global.rnd.Next(20);
				// Quad corners sit at ±0.5, and all six vertices carry the same offset and info.
				vertices[w * 6] = new VertexGemBurst(
					new Vector2(-0.5f, -0.5f), new Vector2(0, 0), vec, info);
				vertices[w * 6 + 1] = new VertexGemBurst(
					new Vector2(0.5f, -0.5f), new Vector2(0, 1), vec, info);
				vertices[w * 6 + 2] = new VertexGemBurst(
					new Vector2(-0.5f, 0.5f), new Vector2(1, 0), vec, info);
				vertices[w * 6 + 3] = new VertexGemBurst(
					new Vector2(0.5f, 0.5f), new Vector2(1, 1), vec, info);
				vertices[w * 6 + 4] = new VertexGemBurst(
					new Vector2(-0.5f, 0.5f), new Vector2(0, 1), vec, info);
				vertices[w * 6 + 5] = new VertexGemBurst(
					new Vector2(0.5f, -0.5f), new Vector2(1, 0), vec, info);
			}
			VertexBuffer pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice,
				typeof(VertexGemBurst), count * 6, BufferUsage.WriteOnly);
			pointbuf.SetData<VertexGemBurst>(vertices);
			return pointbuf;
		}

		public override UpdateAction Update(Map map, GameObjects objects)
		{
			// Plain bursts are cleared on the level's first frame. Suck-ins are kept.
			if (levdata.gameFrame == 0 && target == null)
				return UpdateAction.Remove;
			if (target == null)
			{
				// Time runs 0..60 and the burst is removed on the 61st update.
				if (time++ == MAX_TIME)
					return UpdateAction.Remove;
			}
			else
			{
				pos = target.Centre;
				// The post-decrement removes the suck-in on the update where time was already 0.
				if (time-- == 0)
					return UpdateAction.Remove;
			}
			return UpdateAction.None;
		}

		public override void Draw(RenderOpts render, Map map)
		{
			// Sets the device blend state on every draw and leaves it set afterwards.
			Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
			Effect effect = GfxMain.Effects.gemburst;
			effect.CurrentTechnique = effect.Techniques["GemBurst"];
			effect.Parameters["Projection"].SetValue(map.GetTranslation(pos) * ModelHelp.view * ModelHelp.projection);
			effect.Parameters["Texture"].SetValue(GfxMain.Effects.gemburstblob);
			effect.Parameters["Scale"].SetValue(scale);
			effect.Parameters["Time"].SetValue(time);
			effect.Parameters["Alpha"].SetValue(alpha);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();

				Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);
				Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList,
					0, blobcount * 2);
				Global.graphics.GraphicsDevice.SetVertexBuffer(null);
			}
		}


		struct VertexGemBurst : IVertexType
		{
			Vector2 pos;
			Vector2 tex;
			Vector2 vector;
			Vector2 info;

			static VertexDeclaration vertexdecl;
			public static VertexElement[] Elements;
			public static int SizeInBytes;

			public VertexDeclaration VertexDeclaration { get { return vertexdecl; } }

			public VertexGemBurst(Vector2 pos, Vector2 tex, Vector2 vector, Vector2 info)
			{
				this.pos = pos;
				this.tex = tex;
				this.vector = vector;
				this.info = info;
			}

			static VertexGemBurst()
			{
				// The four Vector2 fields sit at byte offsets 0, 8, 16 and 24. The offset and info
				// values travel as PointSize usage indices 0 and 1.
				Elements = new VertexElement[] {
					new VertexElement(0, VertexElementFormat.Vector2,
						VertexElementUsage.Position, 0),
					new VertexElement(8, VertexElementFormat.Vector2,
						VertexElementUsage.TextureCoordinate, 0),
					new VertexElement(16, VertexElementFormat.Vector2,
						VertexElementUsage.PointSize, 0),
					new VertexElement(24, VertexElementFormat.Vector2,
						VertexElementUsage.PointSize, 1),
				};
				SizeInBytes = 24;
				vertexdecl = new VertexDeclaration(Elements);
			}

		}

	}
}
