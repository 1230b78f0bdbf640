/*
 * Sets up the graphics set 5 theme with its own platform, tendril, border and background textures,
 * and draws extra foreground fences and pillars placed symmetrically about the bottom centre of
 * the map. FindGemPositions scans the grid twice, first counting open tiles next to solid ones and
 * then filling an array of exactly that size with each position and the way it faces.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using shugcom;

namespace Shuggy
{
    class Map_ThemeHeadToHead : Map_Theme
    {
        public Map_ThemeHeadToHead() { Init(); }
        public Map_ThemeHeadToHead( LevelReader reader, List<MapRotation> rotates)
            : base( reader, rotates ) { Init(); }

        void Init()
        {
            gfxset = 5;
            basecolor = Color.Black;
            maskalpha = 255;
            masktex = GfxSetHeadToHead.Map.plattex[0];
            tendriltex = GfxSetHeadToHead.Map.tendril[0];
            bordertex = GfxSetHeadToHead.Map.borders;
        }

        protected override void RenderForegroundBits( SpriteBatch batch )
        {
            // the head-to-head level has fences on both left and right which don't
            // actually reach the edge of the map.
            // they dissapear into an "eyeball"

            Map.RenderArgs renderargs = new Map.RenderArgs(batch);
            // Pieces are placed as offsets from the bottom centre. The left group sits at -3 and
            // -13 with its pillar at -8, and the right group mirrors it at +3 and +13 with its
            // pillar at +7.5.
            renderargs.pos = new Vector2( mapWidth/2, mapHeight );
            renderargs.pos.X -= 3;
            RenderForegroundBit( renderargs, GfxMain.Map.fence[1] ); //middle fence
            renderargs.pos.X -= 10;
            RenderForegroundBit( renderargs, GfxMain.Map.fence[1] ); //left  fence
            renderargs.pos.X += 5;
            RenderForegroundBit( renderargs, GfxMain.Map.pillars[gfxset][0] );

            renderargs.pos = new Vector2( mapWidth/2, mapHeight );
            renderargs.pos.X += 3;
            RenderForegroundBit( renderargs, GfxMain.Map.fence[1] ); //middle fence
            renderargs.pos.X += 10;
            RenderForegroundBit( renderargs, GfxMain.Map.fence[1] ); //right fence
            renderargs.pos.X -= 5.5f;
            RenderForegroundBit( renderargs, GfxMain.Map.pillars[gfxset][1] );
        }

        void RenderForegroundBit( Map.RenderArgs renderargs, ShugTex tex )
        {
            renderargs.shugtex = tex;
            // With the origin at the bottom middle of the texture, pos is where the texture's base
            // is centred, so each piece stands on the given line.
            renderargs.origin.X = renderargs.shugtex.Value.Width/2;
            renderargs.origin.Y = renderargs.shugtex.Value.Height;
            DrawNoRotate( ref renderargs );
        }

        public override void DrawBackGround( RenderOpts render, bool vomit )
        {
            // set mask to the pattern
            PasteBackground( render.masked, GfxSetHeadToHead.Map.background[0] );
            base.DrawBackGround( render, vomit );
        }


        /*
         * Head to head specific methods
         */
        public struct GemPosInfo
        {
            public Vector2 pos;
            public Direction up; //gems are rendered vertically in this mode. Thus this is an up/down flag

            public GemPosInfo( int x, int y, Direction up )
            { pos = new Vector2( x, y ); this.up = up; }
        }

        /// <summary>
        /// Both passes must apply identical tests so that the first pass's count matches the second
        /// pass's writes. A tile gets one entry per solid neighbour, so a tile with solid tiles at
        /// y+1 and x+1 yields two entries, Up then Left.
        /// </summary>
        public GemPosInfo[] FindGemPositions()
        {
            GemPosInfo[] info = null;
            int i = 0;

            for (int e = 0; e < 2; e++)
            {
                i = 0;

                // Scanning from 1 to size-2 keeps the y-1, y+1, x-1 and x+1 lookups inside the
                // grid.
                for (int y = 1; y < MapHeight - 1; y++)
                    for (int x = 1; x < MapWidth - 1; x++)
                    {
                        if (!TilesInfo.Tile(Grid(x, y).Id).Solid())
                        {
                            // Each direction faces away from the solid neighbour: y+1 gives Up,
                            // y-1 Down, x+1 Left and x-1 Right.
                            if (TilesInfo.Tile(Grid(x, y + 1).Id).Solid())
                            {
                                if (e == 1) info[i] = new GemPosInfo(x, y, Direction.Up);
                                i++;
                            }
                            if (TilesInfo.Tile(Grid(x, y - 1).Id).Solid())
                            {
                                if (e == 1) info[i] = new GemPosInfo(x, y, Direction.Down);
                                i++;
                            }
                            if (TilesInfo.Tile(Grid(x + 1, y).Id).Solid())
                            {
                                if (e == 1) info[i] = new GemPosInfo(x, y, Direction.Left);
                                i++;
                            }
                            if (TilesInfo.Tile(Grid(x - 1, y).Id).Solid())
                            {
                                if (e == 1) info[i] = new GemPosInfo(x, y, Direction.Right);
                                i++;
                            }
                        }
                    }

                // The array is allocated only after the counting pass; with no matches the result
                // is an empty array, not null.
                if (e == 0) info = new GemPosInfo[i];
            }

            return info;
        }
    }
}
