/*
 * Builds and draws a ring of coloured quads around a text texture. The constructor binds the
 * shared circle sparkle effect and its blob texture, and it picks a random starting rotation.
 * Create must then be called once to size the ring from the text dimensions and fill a vertex
 * buffer, because Draw reads that buffer and sparklecount. Update turns the ring slowly. Draw
 * passes the projection, text size, text texture, angle and capped alpha from the base class to
 * the shader.
 */
using Microsoft.Xna.Framework.Storage;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Shuggy
{
    class GlowBlobText : TextEffectBase {
	    public enum TextColorType {MultiColored, Black, Specified};
	    public const float GreenText = 84f, YellowText = 60f;

	    Effect effect;
	    VertexBuffer vertices;
	    int sparklecount;
	    float circleangle;
	    /// <summary>
	    /// Radians added to circleangle per update; at 0.002 a full turn takes about 3142 updates.
	    /// </summary>
	    float circlespeed = 0.002f;

	    public GlowBlobText(Type type, Vector2 pos, string text, float scale, float angspeed, LevelData levdata = null) : 
		    base(type, pos, text, scale, angspeed, levdata) {
            circleangle = 6.28318531f * Global.RndFloat();

		    effect = GfxMain.Effects.sparkletextcircle;
           	effect.CurrentTechnique = effect.Techniques["SparkleTextCircle"];
            effect.Parameters["Texture"].SetValue(GfxMain.Effects.whiteblob);
	    }

	    /// <summary>
	    /// bitquantity is sparkles per square unit of ring area; hue is read only in Specified
	    /// mode.
	    /// </summary>
	    public void Create(TextColorType textcolor, float hue, float bitquantity) {
		    //Determine radius of that circle
		    float start_radius = xsize/2;
		    // The ring runs from half the text width out to the distance of a point half a width
		    // across and half a width plus the text height down. For example, width 100 and height
		    // 20 give radii 50 and sqrt(50²+70²) ≈ 86.0; odd widths round down in the integer
		    // halving.
		    float end_radius = (float) Math.Sqrt(start_radius*start_radius + (start_radius+ysize)*(start_radius+ysize));		    

		    float end_area = MathHelper.Pi * end_radius*end_radius;
		    float start_area = MathHelper.Pi * start_radius*start_radius;

		    // Ring area times density, truncated: those radii give about 23248 − 7854 ≈ 15394, so
		    // bitquantity 0.01 yields 153 sparkles, each stored as six vertices.
		    sparklecount = (int) ((end_area-start_area)*bitquantity);

		    VertexPositionColorTexture[] verts = new VertexPositionColorTexture[sparklecount*6];

		    //the normalized coordinates are the width and distance to the center, as corrected from the circle
		    for (int i=0; i<sparklecount; i++) {
			    // x is an angle within a quarter turn and y a radius inside the ring; both go to
			    // the shader as the texture coordinate, and x also picks the colour below.
			    float x = (float) (Math.PI/2f) * (float) Global.rnd.NextDouble();
			    float y = start_radius + Global.RndFloat()*(end_radius - start_radius);

			    Color c;
			    if (textcolor == TextColorType.MultiColored) {				  
				    // Hue sweeps the whole colour wheel once across the quarter turn.
				    c = Global.HSVtoColor(360f*x/(float) (Math.PI/2f), 1f, 1f);
			    } else if (textcolor == TextColorType.Black) {	
				    // Grey ramps from black up to value 0.25 at π/4 and back down to black.
				    if (x < Math.PI/4f) {
					    float d = x / (float) (Math.PI/4f);
					    c = Global.HSVtoColor(100f, 0f, 0.25f*d);
				    } else {
					    float d = (x-(float) (Math.PI/4f)) / (float) (Math.PI/4f);
					    c = Global.HSVtoColor(100f, 0f, 0.25f - 0.25f*d);
				    }
			    } else {
 				    // Specified splits the quarter into four π/8 bands, with d running from 0 to
 				    // 0.5 inside each. Saturation falls to 0.5 and back, then value falls to 0.5
 				    // and back, so colours meet at band edges. For example, x = 3π/16 lies midway
 				    // in the second band, giving d = 0.25 and saturation 0.75.
 				    float d = (x%(float) (Math.PI/8f) / (float) (Math.PI/8f));
				    d *= 0.5f;

				    if (x < Math.PI/4f) {				
					    if (x < Math.PI/8f)
						    c = Global.HSVtoColor(hue, 1f-d, 1f);	
					    else
						    c = Global.HSVtoColor(hue, 0.5f+d, 1f);
				    } else if (x < 3f*Math.PI/8f)
					    c = Global.HSVtoColor(hue, 1f, 1f-d);
				    else
					    c = Global.HSVtoColor(hue, 1f, 0.5f+d);
			    }
			
			    Vector2 tex_coord = new Vector2(x,y);			
			    VertexPositionColorTexture vertex;
			    Vector3 coord;


			    // The six corners form two triangles of a unit quad centred on the origin; every
			    // corner carries the same colour and ring coordinate, so each sparkle's placement
			    // comes from the shader.
			    coord = new Vector3(-0.5f, -0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6] = vertex;

			    coord = new Vector3(-0.5f, 0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6+1] = vertex;

			    coord = new Vector3(0.5f, -0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6+2] = vertex;

			    coord = new Vector3(0.5f, -0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6+3] = vertex;

			    coord = new Vector3(-0.5f, 0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6+4] = vertex;

			    coord = new Vector3(0.5f, 0.5f, 0f); 
			    vertex = new VertexPositionColorTexture(coord, c, tex_coord); 
			    verts[i*6+5] = vertex;
		    }

		    vertices = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexPositionColorTexture), sparklecount*6, BufferUsage.WriteOnly);
		    vertices.SetData(verts);
	    }

	    public override UpdateAction Update(Map map, GameObjects objects) {
            circleangle += circlespeed;
		   return base.Update(map, objects);
	    }

	    public override void Draw(RenderOpts render, Map map) {
		    Matrix proj = GetProjection(map);
		    float scale = GetScale(map);

            effect.Parameters["Projection"].SetValue(proj);
		    effect.Parameters["Scale"].SetValue(scale);
            effect.Parameters["TextWidth"].SetValue(xsize);
		    effect.Parameters["TextHeight"].SetValue(ysize);
            // Integer division, so an odd sum rounds down.
            effect.Parameters["YOffset"].SetValue((xsize+ysize)/2);
		    effect.Parameters["TextTex"].SetValue(texttex);
		    effect.Parameters["Angle"].SetValue(circleangle);
            // Alpha is capped at 1 because Start gives start text an alpha of 2.
            if (alpha >= 1f)
			    effect.Parameters["Alpha"].SetValue(1f);
            else
			    effect.Parameters["Alpha"].SetValue(alpha);

            Global.graphics.GraphicsDevice.SetVertexBuffer(vertices);

		    // Each sparkle is two triangles, so sparklecount*2 primitives cover every vertex from
		    // the start of the buffer.
		    foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
			    pass.Apply();

			    // MonoGame's OpenGL device has no vertex sampler slots to set point sampling on,
			    // so the vertex texture lookup of texttex uses the texture's own sampler.

			    Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 
				    sparklecount*2);
		    }

            Global.graphics.GraphicsDevice.SetVertexBuffer(null);
            Global.graphics.GraphicsDevice.Indices = null;
	    }
    }
}
