/*
 * Sets up the graphics set 4 theme: both constructors share one initialiser that selects the set's
 * black base colour, opaque mask and platform, tendril and border textures. Background drawing
 * pastes the set-4 pattern into the masked layer and then defers to the base drawing. Edge
 * calculation lets the base class run first, then gives each brick tile an overlay built from its
 * 4x4 block of collision cells.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using shugcom;

namespace Shuggy
{
    class Map_Theme4 : Map_Theme
    {
        public Map_Theme4() { Init(); }
        public Map_Theme4(LevelReader reader, List<MapRotation> rotates)
            : base(reader,rotates) { Init(); }

        /// <summary>
        /// Both constructors call this, so the set-4 values are in place whichever constructor is
        /// used.
        /// </summary>
        void Init()
        {
            gfxset = 4;
            basecolor = Color.Black;
            maskalpha = 255;
            masktex = GfxSet4.Map.plattex[0];
            tendriltex = GfxSet4.Map.tendril[0];
            bordertex = GfxSet4.Map.borders;
        }

        public override void DrawBackGround( RenderOpts render, bool vomit )
        {
            // set mask to the pattern
            PasteBackground( render.masked, GfxSet4.Map.background[0] );
            base.DrawBackGround( render, vomit );
        }

        protected override void CalcThemeEdges( bool[,] collmap, int x0, int y0, int x1, int y1 )
        {
            // The loops skip the region's outer ring of tiles. Starting at x0+1 and y0+1 makes x2
            // and y2 at least 4, so the lookups at x2-1 and y2-3 never go below zero. Each inner
            // tile's overlay is cleared first, so non-brick tiles, and bricks whose cells get no
            // edge code, end up with none.
            base.CalcThemeEdges( collmap, x0, y0, x1, y1 );

            // calculate mini brick diagonals
            for( int y = y0 + 1; y < y1 - 1; y++ )
            for( int x = x0 + 1; x < x1 - 1; x++ )
            {
                // clear the overlay tile
                Grid(x,y).Overlay = null;

                if( !TilesInfo.Tile( Grid( x, y ).Id ).Brick ) continue;
                // One code per collision cell, indexed [column,row]; 7 stays for empty cells and
                // for solid cells that none of the tests match.
                ushort[,] n = new ushort[4,4];
                bool apply = false;
                for( int a = 0; a < 4; a++ )
                for( int b = 0; b < 4; b++ )
                {
                    n[b,a] = 7;
                    // Each tile spans four collision cells per side, measured from the region
                    // origin; for example, tile x0+2 at column b=1 gives x2 = 9.
                    int x2 = (x-x0) * 4 + b;
                    int y2 = (y-y0) * 4 + a;
                    if( !collmap[ x2, y2 ] ) continue;
                    // Tests run in order and the first match wins. Shapes read from the x2-1 side
                    // (0, 3) therefore beat their x2+1 mirrors (2, 5), and codes 1 and 4, which
                    // check only the y2-1 and y2-2 cells, apply only when no side test matches.
                    // Example: a solid cell whose x2-1 and y2-1 neighbours are both clear gets 0.
                    if( !collmap[ x2 - 1, y2 ] && !collmap[ x2, y2 - 1 ] )
                    {
                        n[b,a] = 0;
                    }
                    else
                    if(  collmap[ x2, y2 - 1 ] && !collmap[ x2 - 1, y2 - 1 ] &&
                        !collmap[ x2, y2 - 2 ] )
                    {
                        n[b,a] = 3;
                    }
                    else
                    if( !collmap[ x2, y2 - 1 ] &&  collmap[ x2 - 1, y2 - 2 ] )
                    {
                        n[b,a] = 0;
                    }
                    else
                    if(  collmap[ x2, y2 - 1 ] && !collmap[ x2, y2 - 2 ] &&
                         collmap[ x2 - 1, y2 - 3 ] )
                    {
                        n[b,a] = 3;
                    }
                    else
                    if( !collmap[ x2 + 1, y2 ] && !collmap[ x2, y2 - 1 ] )
                    {
                        n[b,a] = 2;
                    }
                    else
                    if(  collmap[ x2, y2 - 1 ] && !collmap[ x2 + 1, y2 - 1 ] &&
                        !collmap[ x2, y2 - 2 ] )
                    {
                        n[b,a] = 5;
                    }
                    else
                    if( !collmap[ x2, y2 - 1 ] && collmap[ x2 + 1, y2 - 2 ] )
                    {
                        n[b,a] = 2;
                    }
                    else
                    if(  collmap[ x2, y2 - 1 ] && !collmap[ x2, y2 - 2 ] &&
                         collmap[ x2 + 1, y2 - 3 ] )
                    {
                        n[b,a] = 5;
                    }
                    else
                    if( !collmap[ x2, y2 - 1 ] )
                    {
                        n[b,a] = 1;
                    }
                    else
                    if(  collmap[ x2, y2 - 1 ] && !collmap[ x2, y2 - 2 ] )
                    {
                        n[b,a] = 4;
                    }
                    if( n[ b, a ] != 7 ) apply = true;
                }
                // A single non-7 cell is enough to give the tile an overlay, built from the whole
                // code grid and the mini-brick set.
                if( apply )
                {
                    ShugTex diag = GetTexture( n, GfxSet4.minibrick );
                    Grid( x, y ).Overlay = diag;
                }
            }
        }
    }
}
