/*
 * Scatters spinning sparkle sprites over the pixels of a rendered text and draws them with the
 * sparkle effect. The constructor passes the outlined pixel array kept by the base class to
 * CreatePrims. FindPoints samples text pixels, and CreatePrims turns each sample into a
 * four-vertex sprite with indices, filling both buffers once. Update advances a shared angle that
 * Draw hands to the shader along with the projection, scale and capped alpha.
 */
using Microsoft.Xna.Framework.Storage;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Shuggy
{
    class SparkleText : TextEffectBase {
	    Effect effect;
	    VertexBuffer vertices;
	    IndexBuffer indices;
	    int sparklecount;
	    /// <summary>
	    /// Shared rotation passed to the shader; it grows by 0.02 per update.
	    /// </summary>
	    float sparkangle;

       	public SparkleText(Type type, Vector2 pos, string text, float scale, float angspeed, LevelData levdata) : 
		    base(type, pos, text, scale, angspeed, levdata) {
		    sparkangle = 6.28318531f * Global.RndFloat();
		
		    // Needs only data and the sizes set by the base constructor, so it can run before the
		    // effect is set up.
		    CreatePrims(data);

		    effect = GfxMain.Effects.sparkletext;
		    effect.CurrentTechnique = effect.Techniques["SparkleText"];
		    effect.Parameters["Texture"].SetValue(GfxMain.Effects.sparkle);
	    }

	    void CreatePrims(Color[] data) {

		    //count the pixels of the string
		    Vector2[] sparkpos = FindPoints(data);

		    VertexPositionNormalTexture[] spriteverts; spriteverts = new VertexPositionNormalTexture[sparkpos.Length*4];	

		    short[] ib; ib = new short[sparkpos.Length*6];

            int spriteindex = 0;		

		    // Two passes write interior sparkles (green at least 128) first and outline sparkles
		    // after. The tests are exclusive, so each sample is written exactly once and
		    // spriteindex ends at sparkpos.Length, filling both arrays.
		    for (int pass=0; pass<2; pass++) {
			    for (int k=0; k<sparkpos.Length; k++) {
			    	float on = 1f;
				    Color c = data[(int) sparkpos[k].Y*xsize+(int) sparkpos[k].X];
				    // Outline lowers green on edge layers, so outline pixels get the off flag
				    // here.
				    if (c.G < 128) on = 0f;

				    if ((pass==0 && on==1f) || (pass==1 && on==0f)) {
  					    // Each sprite gets a random start angle and a spin rate of 1 plus twice
  					    // RndFloat, with a random sign.
  					    float startangle = (float) (2*Math.PI*Global.rnd.NextDouble());
					    float angvel = 1f+2f*Global.RndFloat();
					    // Position is relative to the text centre with Y flipped so up is
					    // positive. All four corners share it and differ in the normal, which
					    // packs the corner angle (a quarter turn apart), the on flag and the spin
					    // rate.
					    Vector3 spritepos = new Vector3(sparkpos[k].X-xsize/2,-(sparkpos[k].Y-ysize/2), 0f);
					    if (Global.rnd.Next(2)==0)
						    angvel = -angvel;
					    Vector3 coords;
					    coords = new Vector3(startangle, on, angvel);
					    spriteverts[spriteindex*4+0] = new VertexPositionNormalTexture( spritepos, coords, new Vector2(0f, 0f));
					    coords = new Vector3(startangle+MathHelper.PiOver2, on, angvel);
					    spriteverts[spriteindex*4+1] = new VertexPositionNormalTexture( spritepos, coords, new Vector2(1, 0));
					    coords = new Vector3(startangle+MathHelper.Pi, on, angvel);
					    spriteverts[spriteindex*4+2] = new VertexPositionNormalTexture( spritepos, coords, new Vector2(1, 1f));
					    coords = new Vector3(startangle+MathHelper.Pi+MathHelper.PiOver2, on, angvel);
					    spriteverts[spriteindex*4+3] = new VertexPositionNormalTexture( spritepos, coords, new Vector2(0, 1f));

					    // The indices form two triangles, 0-1-2 and 3-0-2. Sixteen-bit indices
					    // reach vertex 32767, which limits this layout to 8192 sprites.
					    ib[spriteindex*6+0] = (short) (spriteindex*4);
					    ib[spriteindex*6+1] = (short) (spriteindex*4+1);
					    ib[spriteindex*6+2] = (short) (spriteindex*4+2);
					    ib[spriteindex*6+3] = (short) (spriteindex*4+3);
					    ib[spriteindex*6+4] = (short) (spriteindex*4);
					    ib[spriteindex*6+5] = (short) (spriteindex*4+2);

					    spriteindex++;
				    }
			    }
		    }

		    sparklecount = sparkpos.Length;

		    vertices = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexPositionNormalTexture), spriteverts.Length,BufferUsage.WriteOnly);
		    vertices.SetData<VertexPositionNormalTexture>(spriteverts);		

		    indices = new IndexBuffer(Global.graphics.GraphicsDevice, IndexElementSize.SixteenBits, ib.Length, BufferUsage.WriteOnly);
		    indices.SetData(ib);
	    }
            
	    /// <summary>
	    /// Counts pixels with red at least 128, which includes outline pixels because Outline keeps
	    /// red at 255, and keeps one eighth of that count; for example, 800 such pixels give 100
	    /// points. Positions are then drawn at random and rejected until they land on such a pixel,
	    /// so repeats are possible, and a count of zero returns an empty array.
	    /// </summary>
	    Vector2[] FindPoints(Color[] data) {
		    //count the pixels of the string
		    int count = 0;
		    for (int y=0; y<ysize; y++) {				
			    for (int x=0; x<xsize; x++) {
				    int p = y*xsize+x;
				    Color c = data[p];
				    if (c.R >= 128)							
					    count++;						
			    }			
		    }		

            count /= 8;
		    Vector2[] points = new Vector2[count];
		    int index=0;
		    while (index<count) {
			    int x = Global.rnd.Next(xsize);
			    int y = Global.rnd.Next(ysize);
			    if (data[y*xsize+x].R < 128) continue;

			    points[index] = new Vector2(x, y);
			    index++;
		    }
		    return points;
	    }

	    public override UpdateAction Update(Map map, GameObjects objects) {
		    sparkangle += 0.02f;
		    return base.Update(map, objects);
	    }

	    public override void Draw(RenderOpts render, Map map) {
		    Matrix proj = GetProjection(map);
		    effect.Parameters["Projection"].SetValue(proj);
		    effect.Parameters["Scale"].SetValue(GetScale(map));
		    effect.Parameters["Angle"].SetValue(sparkangle);

            if (alpha >= 1f)
                effect.Parameters["Alpha"].SetValue(1f);
            else
                effect.Parameters["Alpha"].SetValue(alpha);

            // Non-premultiplied blending is set here and left in place after drawing.
            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            Global.graphics.GraphicsDevice.SetVertexBuffer(vertices);
            Global.graphics.GraphicsDevice.Indices = indices;

		    foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
			    pass.Apply();

			    // Four vertices and two triangles per sprite.
			    Global.graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 
				    sparklecount*4, 0, sparklecount*2);
		    }

            Global.graphics.GraphicsDevice.SetVertexBuffer(null);
            Global.graphics.GraphicsDevice.Indices = null;
	    }
    }
}
