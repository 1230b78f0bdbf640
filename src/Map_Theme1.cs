using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Theme for graphics set 1, the clock tower: staircase mini-brick edging over brick tiles, and
    /// on the clock boss level a big cog turning behind the clock hands.
    /// </summary>
    class Map_Theme1 : Map_Theme
    {
        // Level_Normal puts the boss's clock hands at 32,15.
        static readonly Vector2 BOSS_COG = new Vector2(32, 15);
        const float COG_SPEED = 0.005f;
        bool boss;

        public Map_Theme1() { Init(); }
        public Map_Theme1(LevelReader reader, List<MapRotation> rotates) : base(reader, rotates) { Init(); }

        void Init()
        {
            gfxset = 1;
            basecolor = Color.Black;
            maskalpha = 255;
            masktex = GfxSet1.Map.plattex[0];
            tendriltex = GfxSet1.Map.tendril[0];
            bordertex = GfxSet1.Map.borders;
        }

        public bool Boss { set { boss = value; } }

        public override void DrawBackGround(RenderOpts render, bool vomit)
        {
            PasteBackground(render.masked, GfxSet1.Map.background[0]);
            if (boss)
            {
                render.masked.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Map.RenderArgs args = new Map.RenderArgs(render.masked);
                args.shugtex = GfxSet1.Map.bgcog[0];
                args.pos = BOSS_COG;
                args.origin = args.shugtex.Value.Centre;
                args.angle = time * COG_SPEED;
                DrawNoRotate(ref args);
                render.masked.End();
            }
            base.DrawBackGround(render, vomit);
        }

        /// <summary>
        /// Staircase edging: a cell open above takes TL, TR or T, one open below BL, BR or B; the
        /// three cells under a step's top (open on its left or right at the top row) take that
        /// side's step piece by depth. Everything else is SPACE, the base tile.
        /// </summary>
        protected override void CalcThemeEdges(bool[,] collmap, int x0, int y0, int x1, int y1)
        {
            base.CalcThemeEdges(collmap, x0, y0, x1, y1);
            for (int y = y0 + 1; y < y1 - 1; y++)
            {
                for (int x = x0 + 1; x < x1 - 1; x++)
                {
                    Grid(x, y).Overlay = null;
                    if (!TilesInfo.Tile(Grid(x, y).Id).Brick)
                        continue;
                    ushort[,] data = new ushort[4, 4];
                    bool anyhits = false;
                    for (int i = 0; i < 16; i++)
                    {
                        int mx = (x - x0) * 4 + (i & 3), my = (y - y0) * 4 + (i >> 2);
                        GfxSet1.MiniBrick piece = collmap[mx, my] ? Piece(collmap, mx, my) : GfxSet1.MiniBrick.SPACE;
                        data[i & 3, i >> 2] = (ushort)piece;
                        anyhits |= piece != GfxSet1.MiniBrick.SPACE;
                    }
                    if (anyhits)
                        Grid(x, y).Overlay = GetTexture(data, GfxSet1.minibrick);
                }
            }
        }

        static GfxSet1.MiniBrick Piece(bool[,] c, int mx, int my)
        {
            bool left = c[mx - 1, my], right = c[mx + 1, my];
            if (!c[mx, my - 1])
                return !left ? GfxSet1.MiniBrick.TL : !right ? GfxSet1.MiniBrick.TR : GfxSet1.MiniBrick.T;
            if (!c[mx, my + 1])
                return !left ? GfxSet1.MiniBrick.BL : !right ? GfxSet1.MiniBrick.BR : GfxSet1.MiniBrick.B;
            for (int depth = 1; depth < 4; depth++)
            {
                if (c[mx, my - depth - 1])
                    continue;
                if (!c[mx - 1, my - depth])
                    return GfxSet1.MiniBrick.STEPL0 + depth - 1;
                if (!c[mx + 1, my - depth])
                    return GfxSet1.MiniBrick.STEPR0 + depth - 1;
                break;
            }
            return GfxSet1.MiniBrick.SPACE;
        }
    }
}
