/*
 * Describes each tile's solidity as a 16-bit mask over a 4x4 grid of cells, and builds a static
 * table of tile kinds indexed by tile number. The TilesInfo static constructor fills the table
 * from GfxMain.Map textures on first use, and slots it never assigns stay null. Callers test one
 * cell with Solid(x, y), or test whether any cell is solid with Solid().
 */
using System;

namespace Shuggy
{
    class TileInfo
    {
        public const int SIZE = 32;
        Nullable<ShugTex> tex;
        public Nullable<ShugTex> Tex { get { return tex; } }
        bool brick;
        public bool Brick { get { return brick; } }
        int collision;
        public TileInfo(Nullable<ShugTex> tex, bool masked, int collision, bool brick)
        {
            this.tex = tex;
            this.collision = collision;
            this.brick = brick;
        }
        /// <summary>
        /// Cell (x, y) maps to bit y*4+x, so rows run top to bottom with four bits each. For
        /// example, x=1, y=2 tests bit 9.
        /// </summary>
        public bool Solid(int x, int y)
        {
            int ind = y * 4 + x;
            return (collision & (1 << ind)) != 0;;
        }
        public bool Solid()
        {
            return collision != 0;
        }
    }
    static class TilesInfo
    {
        public const int BRICK = 1;
        public const int INV_WALL = 2;
        public const int MINI_BRICKS = 23;
        public const int MINI_BRICK_BASE = 22;
        public const int LAVA_FRAMES = 8;
        public const int BLACK = 37;
        public const int LAVA_0 = 38;
        public const int LAVATOP_0 = 46;
        public const int SPIKE = 54;
        public const int CAGED_GEM = 55;
        public const int CLEAR_SOLID = 56;
        public const int UPDRAFT = 57;
        static int TILE_COUNT = 62;
        static TileInfo[] tiles;
        static TilesInfo()
        {
            tiles = new TileInfo[TILE_COUNT];
            tiles[0] = new TileInfo(null, true, 0, false);
            tiles[BRICK] = new TileInfo(GfxMain.Map.brick[0], false, 0xFFFF, true);
            tiles[INV_WALL] = new TileInfo(null, true, 0xFFFF, false);
            tiles[17] = new TileInfo(GfxMain.Map.brick[16], true, 0xFEC8, true);
            tiles[18] = new TileInfo(GfxMain.Map.brick[17], true, 0xF731, true);
            tiles[19] = new TileInfo(GfxMain.Map.brick[18], true, 0x8CEF, true);
            tiles[20] = new TileInfo(GfxMain.Map.brick[19], true, 0x137F, true);
            
            // The value i+1 runs from 1 to 14, and its four bits each turn on one 2x2 quadrant: 51
            // is top-left, 204 top-right, 0x3300 bottom-left and 0xCC00 bottom-right. For example,
            // i=2 gives 3, which is 51|204 = 0xFF, a solid top half.
            for (int i = 0; i < 14; i++)
            {
                int collision = 0;
                if (((i+1) & 1) != 0)
                {
                    collision |= 51;
                }
                if (((i + 1) & 2) != 0)
                {
                    collision |= 204;
                }
                if (((i + 1) & 4) != 0)
                {
                    collision |= 0x3300;
                }
                if (((i + 1) & 8) != 0)
                {
                    collision |= 0xCC00;
                }
                tiles[MINI_BRICKS + i] = new TileInfo(GfxMain.Map.brick[1 + i], true, collision, true);
            }
            tiles[BLACK] = new TileInfo(GfxMain.Map.brick[15], false, 0xFFFF, true);
            // Lava body tiles take the second half of the lava frames and lava tops take the first
            // half. Both kinds have no solid cells.
            for (int i = 0; i < LAVA_FRAMES; i++)
            {
                tiles[LAVA_0 + i] = new TileInfo(GfxMain.Map.lava[LAVA_FRAMES + i], false, 0, false);
            }
            for (int i = 0; i < LAVA_FRAMES; i++)
            {
                tiles[LAVATOP_0 + i] = new TileInfo(GfxMain.Map.lava[i], true, 0, false);
            }
            tiles[SPIKE] = new TileInfo(GfxMain.Map.spike[0], true, 0, false);
            tiles[CLEAR_SOLID] = new TileInfo(null, true, 0xFFFF, false);
            tiles[CAGED_GEM] = new TileInfo(null, true, 0xFFFF, false);
            tiles[UPDRAFT] = new TileInfo(null, true, 0x0, false);
        }
        /// <summary>
        /// The index is not range-checked, so values outside 0..61 throw. Slots never assigned,
        /// such as 3 through 16, return null.
        /// </summary>
        public static TileInfo Tile(int index)
        {
            return tiles[index];
        }
    }
}
