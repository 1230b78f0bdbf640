/*
 * A level object that draws a swirling particle cloud and charges up while the player touches it,
 * firing its activation once fully charged. The constructor reads the zone type from the level
 * data and uploads a buffer of particles with random motion that the shader animates from Time.
 * PlayerHit only raises alpha and sets flags. The next Update consumes those flags, calling
 * Activate and returning GemBlobs once; otherwise it fades alpha back toward its floor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
	class HotZone : Activator {
		public enum Type {
			Repeat,
			Continual
		}
		
		struct VertexHotZone : IVertexType {
			public static VertexElement[] Elements = new VertexElement[] {
				new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
				new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
			};
			
			private static VertexDeclaration vertexdecl = new VertexDeclaration(Elements);
			
			/* xy contain the r and theta, while z contains speed */
			Vector3 movement;
			Vector2 tex;
			
			public VertexHotZone(Vector3 movement, Vector2 tex) {
				this.movement = movement;
				this.tex = tex;
			}
			
			public VertexDeclaration VertexDeclaration {
				get { return vertexdecl; }
			}
		}
		
		/// <summary>
		/// Particle count; each one becomes six vertices, so the buffer holds 49140.
		/// </summary>
		private static int BITCOUNT = 4095 * 2;
		private static float MIN_ALPHA = 0.2f;
		private static float ALPHA_CHANGE = 0.0075f;
		
		private VertexBuffer pointbuf;
		private int time;
		
		private bool starburst;
		private bool activate;
		
		private Type type;
		
		public override bool Popable {
			get { return false; }
		}

		public HotZone(LevelReader reader, LevelData levdata) : base(reader, levdata) {
			VertexHotZone[] hvert = new VertexHotZone[BITCOUNT * 6];
			
			ab |= Flags.Update | Flags.Draw;
			ab &= ~Flags.SolidUpdate;
			
			alpha = MIN_ALPHA;
			
			type = (Type) reader.ReadInt32();
			
			NormalSize = new Vector2(4, 4);
			
			for (int i = 0; i < BITCOUNT; i++) {
				Vector3 moveprop = Vector3.Zero;
				// The product of two uniform draws leans toward small values, so radii cluster
				// near 64; for example 0.5 * 0.5 gives 64 - 16 = 48.
				moveprop.X = (float) (64.0 - 64.0 * (Global.rnd.NextDouble() * Global.rnd.NextDouble()));
				moveprop.Y = (float) Global.rnd.NextDouble() * MathHelper.TwoPi;
				// Speed lies between 0.01 and 0.03.
				moveprop.Z = (float) (0.01 * (1.0 + 2.0 * Global.rnd.NextDouble()));
				
				// Two triangles form each particle's quad. All six vertices share one movement
				// value and differ only in their texture corner.
				hvert[i * 6 + 0] = new VertexHotZone(moveprop, new Vector2(0, 0));
				hvert[i * 6 + 1] = new VertexHotZone(moveprop, new Vector2(0, 1));
				hvert[i * 6 + 2] = new VertexHotZone(moveprop, new Vector2(1, 0));
				hvert[i * 6 + 3] = new VertexHotZone(moveprop, new Vector2(1, 0));
				hvert[i * 6 + 4] = new VertexHotZone(moveprop, new Vector2(0, 1));
				hvert[i * 6 + 5] = new VertexHotZone(moveprop, new Vector2(1, 1));
			}
			
			pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexHotZone), BITCOUNT * 6, BufferUsage.WriteOnly);
			pointbuf.SetData(hvert);
		}
		
		public override GameObject.UpdateAction Update(Map map, GameObjects objects) {
			time += 1;
			
			// A pending activation skips the fade for that frame.
			if (activate) {
				activate = false;
				Activate(objects);
			} else {
				alpha -= ALPHA_CHANGE;
				if (alpha <= MIN_ALPHA) {
					alpha = MIN_ALPHA;
				}
			}
			
			if (starburst) {
				starburst = false;
				return UpdateAction.GemBlobs;
			}
			
			return UpdateAction.None;
		}
		
		public override void Draw(RenderOpts render, Map map) {
			Effect fx = GfxMain.Effects.hotzone;
			
			fx.CurrentTechnique = fx.Techniques["HotZone"];
			fx.Parameters["Projection"].SetValue(map.GetTranslation(this.pos) * ModelHelp.view * ModelHelp.projection);
			fx.Parameters["Texture"].SetValue(GfxMain.Effects.dusttex[0]);
			fx.Parameters["Time"].SetValue(time);
			fx.Parameters["Alpha"].SetValue(this.alpha);
			foreach (EffectPass pass in fx.CurrentTechnique.Passes) {
				pass.Apply();
				
				Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);
				// 2 * BITCOUNT triangles use all 6 * BITCOUNT vertices.
				Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, BITCOUNT * 2);
				Global.graphics.GraphicsDevice.SetVertexBuffer(null);
			}
		}
		
		public override GameObject.HitAction PlayerHit() {
			float oldalpha = alpha;
			// A hit adds twice the per-frame fade. Touching every frame nets +0.0075, so charging
			// from 0.2 to 1 takes about 107 frames.
			alpha += ALPHA_CHANGE * 2f;
			if (alpha >= 1f) {
				if (type == Type.Repeat) {
					starburst = true; alpha = MIN_ALPHA;
				} else {
					// Continual zones burst only when alpha was not already full.
					if (FltCmp.NE(oldalpha, 1f))
						starburst = true;
					alpha = 1f;
				}
				activate = true;
			}
			
			return HitAction.None;
		}
	}
}
