/*
 * Turns a string into a floating text object that moves, wobbles and fades. The constructor sizes
 * the text, renders it through a render target, and copies the pixels into data and into a
 * floating-point texture, texttex. It then marks outline layers in data for subclasses to read.
 * Start must be called to set the fade state. Update then moves the object according to its Type,
 * counts down to the fade-out and removes the object once alpha drops below zero, while
 * GetProjection and GetScale give subclasses what they need for drawing.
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
    class TextEffectBase : GameObject {
	    /// <summary>
	    /// Created when the class is first used, so the graphics device must exist by then.
	    /// </summary>
	    static SpriteBatch batch = new SpriteBatch(Global.graphics.GraphicsDevice);
	    public enum Type {OnMap, OnScreen, StartText};
	    Type type;
	    protected Texture2D texttex;
	    protected Color[] data;
	    protected int xsize, ysize;
	    Vector3 pos3d;
	    float angle, angspeed;
	    float swooppos;
	    float zbounce;
	    int fadeoutcount;
	    bool fadeout, fadein;
	    const float SWOOP_START_X = -3000f;
	    const float SWOOP_START_Y = -2500f;
	    const float SWOOP_END_Z = 4000f;

        public override bool Popable { get { return false; } }

	    /// <summary>
	    /// Reading tells whether the text has fully faded, not the flag. Setting true caps alpha at
	    /// 1 so start text at alpha 2 fades visibly at once.
	    /// </summary>
	    public bool FadeOut { get { return alpha == 0f; } 
		    set { 
			    fadeout = value;
			    if (fadeout && alpha > 1f)
				    alpha = 1f;
		    } 
	    }

	    public TextEffectBase(Type type, Vector2 pos, string text, float scale, float angspeed, LevelData levdata) : base(levdata) {
		    Vector2 textsize = scale*Global.gamefont.MeasureString(text);
		    // Four pixels of margin on each axis beyond the scaled text size.
		    xsize = (int) textsize.X+4;
		    ysize = (int) textsize.Y+4;				

		    ab |= Flags.Update|Flags.DontDrawInSpecialSequence|Flags.DontFreezeWithTagman;           

		    this.type = type;
		    this.pos = pos;
            this.angspeed = angspeed;
		    // A zero speed keeps the wobble at rest; otherwise it starts at a random phase.
		    if (angspeed == 0f) angle = 0f; else angle = 6.28318531f*Global.RndFloat();

		    //create the texture
     	    Texture2D target = CreateTexture(text, scale);

		    //write the color data from the texture to an array
		    data = new Color[xsize*ysize];
		    Rectangle area = new Rectangle(0,0,xsize,ysize);
		    target.GetData<Color>(0,area, data, 0, xsize*ysize);

   		    Vector4[] data4 = new Vector4[xsize*ysize];
		    for (int i=0; i<data.Length; i++)
                data4[i] = data[i].ToVector4();
				
		    // texttex is built before Outline runs, so it holds the plain text while data receives
		    // the outline marks.
		    texttex = new Texture2D(Global.graphics.GraphicsDevice, xsize, ysize, false, SurfaceFormat.Vector4);
		    texttex.SetData<Vector4>(data4);

		    Outline(data, scale);
	    }

	    public virtual void Start(int fadeoutdelay) {		
		    fadeoutcount = fadeoutdelay;
		    fadein = fadeout = false;
		    // Start text begins at alpha 2 with no fade-in. Draw caps alpha at 1, so a fade from 2
		    // stays fully opaque until alpha falls below 1.
		    if (type != Type.StartText) {
			    alpha = 0f;
			    fadein = true;
		    } else alpha = 2f;
	    }

	    Texture2D CreateTexture(string text, float scale) {
		    RenderTarget2D target = RenderTargetMan.GetTarget(RenderTargetMan.Type.Unused);
		    Global.graphics.GraphicsDevice.SetRenderTarget(target);
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);			

		    // Lines are centred on half the width, starting one pixel down.
		    Vector2 writepos = new Vector2(xsize/2, 1f);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
		    int newline;
		    do {
			    string currtext = text;
			    // Each loop draws the text up to the next newline and keeps the rest; the last
			    // line has no newline, which ends the loop.
			    newline = text.IndexOf('\n');

			    if (newline != -1) {
				    currtext = text.Substring(0, newline);
				    text = text.Substring(newline+1);
			    }

			    Vector2 linelength = Global.gamefont.MeasureString(currtext);
			    Vector2 middle = new Vector2(linelength.X/2f, 0f);
			    batch.DrawString(Global.gamefont, currtext, writepos, Color.White, 0f, middle, scale, SpriteEffects.None, 0f);
			    writepos.Y += linelength.Y*scale;
		    }  while (newline != -1);

   		    batch.End();
            Global.graphics.GraphicsDevice.SetRenderTarget(null);

		    return target;
	    }

	    void Outline(Color[] data, float scale) {		

		    // Marks edge layers in place, one per whole unit of scale. Layer 0 sets text pixels
		    // (red at least 128) that touch a non-text pixel to (255,0,255), and layer k sets
		    // green to k on text pixels next to a pixel with green below k. Marked pixels keep red
		    // 255 and never get green below k, so a pass does not cascade into itself; for
		    // example, scale 3 gives layers with green 0, 1 and 2. Neighbours outside the image
		    // are not tested, and scale below 1 marks nothing.
		    for (byte k=0; k<(int) scale; k++)			
			    for (int y=0; y<ysize; y++)
				    for (int x=0; x<xsize; x++) {	
					    int p = y*xsize+x;
					    Color c = data[p];
					    if (c.R >= 128 && c.G > k) {
						    if (k==0) {
							    if ((x > 0 && data[p-1].R < 128) || (x < xsize-1 && data[p+1].R < 128) || 
								    (y > 0 && data[p-xsize].R < 128) || (y < ysize-1 && data[p+xsize].R < 128))
							    data[p] = new Color(255,0,255);
						    } else if ((x > 0 && data[p-1].G < k) || (x < xsize-1 && data[p+1].G < k) || 
								       (y > 0 && data[p-xsize].G < k) || (y < ysize-1 && data[p+xsize].G < k))
						    data[p] = new Color(255,(int) k,255);
					    }
				    }
	    }

	    public override UpdateAction Update(Map map, GameObjects objects) {
		    angle += angspeed;

		    if (type == Type.StartText) {
			    // Over about 53 updates swooppos rises to π/2, moving X and Y from the start
			    // offsets to 0 and Z from 0 to SWOOP_END_Z, while zbounce records the last Z step.
			    if (swooppos < MathHelper.PiOver2) {
				    zbounce = pos3d.Z;
				    pos3d.X = SWOOP_START_X * (1f-(float) Math.Sin(swooppos));
				    pos3d.Y = SWOOP_START_Y * (1f-(float) Math.Sin(swooppos));
				    pos3d.Z = SWOOP_END_Z * (1f-(float) Math.Cos(swooppos));		
				    zbounce = pos3d.Z - zbounce;
				    if ((swooppos += 0.03f) >= MathHelper.PiOver2) swooppos = MathHelper.PiOver2;
			    } else {
				    // After the swoop, zbounce acts as a damped spring velocity toward
				    // SWOOP_END_Z, snapping Z there once it is slow and within 0.1.
				    zbounce += (SWOOP_END_Z - pos3d.Z) / 12f;
				    zbounce *= 0.9f;
				    pos3d.Z += zbounce;
				    if (zbounce < 0.01f)
					    if (Math.Abs(pos3d.Z - SWOOP_END_Z) < 0.1f) {
						    pos3d.Z = SWOOP_END_Z;
						    zbounce = 0f;
					    }
			    }
		    } else if (type == Type.OnMap)
			    pos.Y -= 0.05f;

		    // Fires once when the delay runs out; a delay of zero or less never reaches zero here,
		    // so only the FadeOut setter can start the fade.
		    if (--fadeoutcount == 0)
			    fadeout = true;

		    if (fadeout) {
			    float dec = 0.01f;
			    if (type == Type.OnScreen)
				    dec = 0.03f;

			    // Returning Remove skips base.Update for this update.
			    if (( alpha -= dec) < 0f) {
				    alpha = 0f;
				    return UpdateAction.Remove;
			    }
		    }

		    if (fadein)
			    if ((alpha += 0.05f) >= 1f) {
				    alpha = 1f;
				    fadein = false;
			    }				

		    return base.Update(map, objects);
	    }

	    protected Matrix GetProjection(Map map) {
		    Matrix proj;

		    if (type == Type.OnMap) {
            	proj = map.GetTranslation(pos) * ModelHelp.view;
			    proj *= ModelHelp.projection;		
		    }  else if (type == Type.OnScreen) {
			    // Y is scaled by the aspect ratio to keep text proportions; for example, 1280x720
			    // gives 0.002 and about 0.00356. After that scale, pos is used directly as the
			    // offset.
			    float pixel_ratio = (float) Global.screenWidth/(float) Global.screenHeight;
			    proj = Matrix.CreateScale(0.002f, 0.002f*pixel_ratio, 1f) 
				     * Matrix.CreateTranslation(pos.X, pos.Y, 0f);
		    } else {
			    proj = Matrix.CreateTranslation(pos3d) * ModelHelp.view;
			    // A 45 degree perspective whose far plane of 10000 contains SWOOP_END_Z.
			    proj *= Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), (float) Global.screenWidth / (float) Global.screenHeight, 1.0f, 10000.0f);
		    }
		
		    // In XNA's row-vector order the rotation applies first, so the text wobbles about its
		    // own centre by up to 0.2 radians.
		    return Matrix.CreateRotationZ(0.2f*(float) Math.Sin(angle))*proj;
	    }

	    protected float GetScale(Map map) {
		    if (type == Type.OnMap)
			    return map.Scale;
		    else
			    return 1f;
	    }
    }

}
