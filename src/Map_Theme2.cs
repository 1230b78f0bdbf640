/*
 * Gives levels that use graphics set 2 their look and adds brick shaping where solid ground meets
 * open space. CalcThemeEdges first runs the base edge pass. It then scans the inner tiles of the
 * region and turns each brick tile's share of the collision map, four sub-cells per tile side,
 * into a 4x4 grid of piece codes. Any tile whose grid differs from all-unchanged gets a composite
 * overlay, built by GetTexture from the minibrick pieces.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class Map_Theme2 : Map_Theme
    {
        public Map_Theme2() { Init(); }
        public Map_Theme2(LevelReader reader, List<MapRotation> rotates) : base(reader, rotates) { Init(); }
        private void Init()
        {
            gfxset = 2;
            basecolor = Color.Black;
            maskalpha = 255;
            masktex = GfxSet2.Map.plattex[0];
            tendriltex = GfxSet2.Map.tendril[0];
            bordertex = GfxSet2.Map.borders;
        }
        public override void DrawBackGround(RenderOpts render, bool vomit)
        {
            PasteBackground(render.masked, GfxSet2.Map.background[0]);

            base.DrawBackGround(render, vomit);
        }
        protected override void CalcThemeEdges(bool[,] collmap, int x0, int y0, int x1, int y1)
        {
            base.CalcThemeEdges(collmap, x0, y0, x1, y1);
            // Brick edge shaping
            for (int y = y0+1; y < y1-1; y++)
            {
                for (int x = x0+1; x < x1-1; x++)
                {
                    // The overlay is cleared before the brick test, so tiles that are not brick
                    // end this pass with no overlay.
                    Grid(x, y).Overlay = null;
                    // connected blocks may have full brick pieces which would 
                    // cause seams if we just replace them with overlays
                    if (!TilesInfo.Tile(Grid(x, y).Id).Brick)
                        continue;
                    ushort[,] data = new ushort[4, 4];
                    bool anyhits = false;
                    for (int by = 0; by < 4; by++)
                    {
                        for (int bx = 0; bx < 4; bx++)
                        {
                            data[bx, by] = 7; // no change
                            // Sub-cell coordinates are counted from the region origin. For
                            // example, tile x=x0+2 with bx=3 gives miniX 11.
                            int miniX = (x - x0) * 4 + bx;
                            int miniY = (y - y0) * 4 + by;
                            // normal
                            if (!collmap[miniX, miniY])
                                continue;
                            else if (!collmap[miniX - 1, miniY] && !collmap[miniX, miniY - 1]) // full brick
                                data[bx, by] = 0;
                            else if (collmap[miniX, miniY - 1] && !collmap[miniX - 1, miniY - 1] && !collmap[miniX, miniY - 2]) // 1/3 from bottom
                                data[bx, by] = 3;
                            else if (!collmap[miniX, miniY - 1] && collmap[miniX - 1, miniY - 2]) // 1/4 from top
                                data[bx, by] = 0;
                            else if (collmap[miniX, miniY - 1] && !collmap[miniX, miniY - 2] && collmap[miniX - 1, miniY - 3]) // 1/3 from bottom
                                data[bx, by] = 3;
                            // steps left/right
                            else if (!collmap[miniX + 1, miniY] && !collmap[miniX, miniY - 1]) // full brick
                                data[bx, by] = 2;
                            else if (collmap[miniX, miniY - 1] && !collmap[miniX + 1, miniY - 1] && !collmap[miniX, miniY - 2]) // 1/3 from bottom
                                data[bx, by] = 5;
                            else if (!collmap[miniX, miniY - 1] && collmap[miniX + 1, miniY - 2]) // 1/4 from top
                                data[bx, by] = 2;
                            else if (collmap[miniX, miniY - 1] && !collmap[miniX, miniY - 2] && collmap[miniX + 1, miniY - 3]) // 1/3 from bottom
                                data[bx, by] = 5;
                            // one up
                            else if (!collmap[miniX, miniY - 1])
                                data[bx, by] = 1;
                            // one up, different direction
                            else if (collmap[miniX, miniY - 1] && !collmap[miniX, miniY - 2])
                                data[bx, by] = 4;

                            // Code 7 means the sub-cell is left as is. A tile whose 16 cells are
                            // all 7 gets no overlay.
                            if (data[bx, by] != 7)
                                anyhits = true;
                        }
                    }
                    if (anyhits)
                    {
                        ShugTex ottex = GetTexture(data, GfxSet2.minibrick);
                        Grid(x, y).Overlay = ottex;
                    }
                }
            }
        }
    }
}
