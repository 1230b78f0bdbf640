/*
 * Sets up a map theme with a moon backdrop, half-transparent tendrils and a rain effect. Both
 * constructors run Init, which fills a fixed vertex array with rain quads and builds a float
 * texture marking brick tiles. Each Update advances rainstep, and Draw passes it, the brick
 * texture and the map size to the rain effect before drawing every quad and then the base map.
 * Init reads mapWidth and mapHeight, so in the reader constructor it runs only after the base
 * constructor has done its work.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Map_Theme3 : Map_Theme
  {
    const int RAIN_DROPS = 0x2000;

    /// <summary>
    /// Six vertices, or two triangles, per drop: 0x2000 drops make 49152 vertices.
    /// </summary>
    VertexPositionNormalColor[] vertices = new VertexPositionNormalColor[RAIN_DROPS * 6];
    float rainstep;

    Texture2D maptexture;

    public Map_Theme3()
    {
      Init();
    }

    public Map_Theme3(LevelReader reader, List<MapRotation> rotates)
      : base(reader, rotates)
    {
      Init();
    }

    void Init()
    {
      gfxset = 3;
      basecolor = Color.Black;
      maskalpha = 0xFF;
      masktex = GfxSet3.Map.plattex[0];
      tendriltex = GfxSet3.Map.tendril[0];

      for ( int i = 0; i < RAIN_DROPS; ++ i )
      {
        float x, y, z;

        x = mapWidth * (float) Global.rnd.NextDouble();
        // z lies in [0.05, 0.95). It scales the range of starting heights and sets the depth
        // sqrt(z*z+1), which runs from about 1.001 to 1.38.
        z = (float) (0.05 + 0.9 * Global.rnd.NextDouble());
        y = (mapHeight + 8) * z * (float) Global.rnd.NextDouble();

        float depth = (float) System.Math.Sqrt( z * z + 1.0f );

        float flick;

        // Drops fall into three z bands, each with its own flick value.
        if ( z < 0.35f )
          flick = 0.5f;
        else if ( z < 0.65f )
          flick = 1.5f;
        else
          flick = 2.5f;


        Vector3 pos = new Vector3( x, y, depth );
        // The colour carries z in red and flick/64 in green for the effect.
        Color color = new Color( new Vector3( z, flick/64.0f, 0.0f ) );

        float hsize = 8;

        // All six vertices of a drop share its centre in the normal slot and differ only in their
        // ±8 corner offset in position.
        vertices[i*6+0] = new VertexPositionNormalColor( new Vector3(-hsize, -hsize, 0.0f), pos, color );
        vertices[i*6+1] = new VertexPositionNormalColor( new Vector3(-hsize,  hsize, 0.0f), pos, color );
        vertices[i*6+2] = new VertexPositionNormalColor( new Vector3( hsize, -hsize, 0.0f), pos, color );
        vertices[i*6+3] = new VertexPositionNormalColor( new Vector3( hsize,  hsize, 0.0f), pos, color );
        vertices[i*6+4] = new VertexPositionNormalColor( new Vector3( hsize, -hsize, 0.0f), pos, color );
        vertices[i*6+5] = new VertexPositionNormalColor( new Vector3(-hsize,  hsize, 0.0f), pos, color );
      }

      maptexture = new Texture2D( Global.graphics.GraphicsDevice, (int) mapWidth, (int) mapHeight, false, SurfaceFormat.Single );
      CreateCollisionTexture();
    }

    public override void DrawBackGround( RenderOpts render, bool vomit )
    {
      PasteBackground( render.masked, GfxSet3.Map.background[0] );

      render.masked.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );

      Map.RenderArgs args = new Map.RenderArgs( render.masked );
      args.shugtex = GfxSet3.moon[0];
      args.pos = new Vector2( 24.0f, 10.0f );
      args.origin = args.shugtex.Value.Centre;
      DrawNoRotate( ref args );

      render.masked.End();

      base.DrawBackGround( render, vomit );
    }

    public override void Draw( RenderOpts render )
    {
      Effect effect = GfxMain.Effects.rain;

      Matrix view = GetTranslation( Vector2.Zero ) * ModelHelp.view * ModelHelp.projection;
      effect.Parameters["Projection"].SetValue( view );
      effect.Parameters["Map"].SetValue( maptexture );
      effect.Parameters["RainDrops"].SetValue( GfxMain.Effects.raindrops );
      effect.Parameters["MapWidth"].SetValue( (int) mapWidth );
      effect.Parameters["MapHeight"].SetValue( (int) mapHeight );
      effect.Parameters["RainStep"].SetValue( rainstep );
      effect.Parameters["MaxStep"].SetValue( mapHeight * 0.8f );
      effect.Parameters["XMove"].SetValue( 0.8f );

      effect.CurrentTechnique.Passes[0].Apply();

      // The map texture is read in the vertex stage. MonoGame's OpenGL device has no vertex
      // sampler slots to set point sampling with clamping on, so the texture's own sampler is used.
      Global.graphics.GraphicsDevice.DrawUserPrimitives( PrimitiveType.TriangleList, vertices, 0, vertices.Length/3);

      base.Draw( render );
    }

    protected override void DrawTendrils( RenderOpts render, float alpha )
    {
      // Tendrils are always drawn at alpha 0.5, whatever alpha is passed in.
      base.DrawTendrils( render, 0.5f );
    }


    public override void Update()
    {
      // rainstep grows by 0.4 per update with no upper limit and is passed to the effect on each
      // Draw.
      rainstep += 0.4f;
      base.Update();
    }


    void CreateCollisionTexture()
    {
      // One float per tile in row-major order, y*mapWidth+x: 1 for brick and 0 otherwise. This
      // matches the Single format and size given to the texture in Init.
      float[] data = new float[mapWidth*mapHeight];

      for ( int y = 0; y < mapHeight; ++ y )
        for ( int x = 0; x < mapWidth; ++ x )
        {
          if ( TilesInfo.Tile( Grid( x, y ).Id ).Brick )
            data[ y * mapWidth + x ] = 1.0f;
          else
            data[ y * mapWidth + x ] = 0.0f;
        }

      maptexture.SetData( data );
    }
  }
}
