/*
 * Checks Map on a 6x6 chunk built in memory as LevelReader reads it (two Int32 sizes, then one
 * ushort tile id per square, row by row) and on level 8 as Level_Normal loads it. The first test
 * runs solidity, collision, exemption and death queries, then turns the inside a quarter clockwise
 * and back. The second checks where the level's first player starts.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// Tiles and themes need the loaded content (TilesInfo, GfxSet2, overlay textures), so these
    /// run with the game fixture.
    /// </summary>
    [Collection("Game")]
    public class MapTests
    {
        // 6x6 brick box holding a slope (17, bottom-right half) at 2,2, a spike at 4,2 and a
        // top-left mini brick (23) at 1,4.
        static readonly ushort[] tiles =
        {
            1, 1, 1, 1, 1, 1,
            1, 0, 0, 0, 0, 1,
            1, 0, 17, 0, 54, 1,
            1, 0, 0, 0, 0, 1,
            1, 23, 0, 0, 0, 1,
            1, 1, 1, 1, 1, 1,
        };

        static Map ReadMap()
        {
            MemoryStream chunk = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(chunk);
            writer.Write(6);
            writer.Write(6);
            foreach (ushort id in tiles)
                writer.Write(id);
            return new Map_Theme2(new LevelReader(chunk), new List<MapRotation>());
        }

        [Fact]
        public void CollisionQueriesAndAQuarterTurnOnASmallMapReadFromAMapChunk()
        {
            Map map = ReadMap();
            float newpos;
            Assert.Equal(6, map.MapWidth);
            Assert.Equal(6, map.MapHeight);

            // Squares outside the map count as solid, as -1,3 shows, and the slope's square counts
            // as solid as a whole.
            Assert.True(map.SolidSquare(0, 3));
            Assert.True(map.SolidSquare(-1, 3));
            Assert.True(map.SolidSquare(2, 2));
            Assert.False(map.SolidSquare(1, 1));
            // A tile side holds four mini squares. So 11,8 is column 3, row 0 of slope tile 2,2
            // and counts as solid, and 8,8 is that tile's empty top-left corner. 5,17 lies in tile
            // 1,4's top-left quarter, and 6,16 and 4,18 lie just right of it and below it.
            Assert.True(map.SolidMiniSquare(11, 8, false));
            Assert.False(map.SolidMiniSquare(8, 8, false));
            Assert.True(map.SolidMiniSquare(5, 17, false));
            Assert.False(map.SolidMiniSquare(6, 16, false));
            Assert.False(map.SolidMiniSquare(4, 18, false));

            // newpos is where the moving edge is pushed back to. The bottom at 4.5 enters the mini
            // brick in tile 1,4 and stops at 4, that tile's top. Likewise the right edge at 5.2
            // stops at the wall's 5, the left edge at 0.8 at 1, and the top at 0.9 at 1.
            Assert.True(map.Collide(new Vector2(1.2f, 3.5f), new Vector2(0.5f, 1), Direction.Down, out newpos));
            Assert.Equal(4f, newpos);
            Assert.True(map.Collide(new Vector2(4.3f, 1.2f), new Vector2(0.9f, 0.5f), Direction.Right, out newpos));
            Assert.Equal(5f, newpos);
            Assert.True(map.Collide(new Vector2(0.8f, 1.2f), new Vector2(0.5f), Direction.Left, out newpos));
            Assert.Equal(1f, newpos);
            Assert.True(map.Collide(new Vector2(3.2f, 0.9f), new Vector2(0.5f), Direction.Up, out newpos));
            Assert.Equal(1f, newpos);
            // A box exactly covering empty tile 1,1 overlaps no solid square, so there is no hit.
            Assert.False(map.Collide(new Vector2(1, 1), new Vector2(1, 1), Direction.Down, out newpos));
            // With BRICK exempted, the same leftward box that hit the wall passes it.
            map.AddExemption(TilesInfo.BRICK);
            Assert.False(map.Collide(new Vector2(0.8f, 1.2f), new Vector2(0.5f), Direction.Left, out newpos));
            map.AddExemption(-1);

            // The box at 4.2,2.2 lies inside the spike's tile 4,2, while one in empty tile 1,1
            // survives.
            Assert.True(map.AmIDead(new Vector2(4.2f, 2.2f), new Vector2(0.5f)));
            Assert.False(map.AmIDead(new Vector2(1.2f, 1.2f), new Vector2(0.5f)));

            // Clockwise, the 4x4 inside moves 2,2 to 3,2, 4,2 to 3,4 and 1,4 to 1,1; the slope turns
            // to the bottom-left half (18) and the mini brick to the top-right quarter (24).
            map.Rotate(new MapRotation(new Vector2(1, 1), new Vector2(5, 5), true));
            Assert.Equal(new[] { new Vector2(3, 2) }, map.GetIdList(18));
            Assert.Equal(new[] { new Vector2(3, 4) }, map.GetIdList(TilesInfo.SPIKE));
            Assert.Equal(new[] { new Vector2(1, 1) }, map.GetIdList(24));
            Assert.Null(map.GetIdList(17));
            // After the turn the spike kills at 3,4, and the mini brick's top-right quarter in
            // tile 1,1 covers mini square 7,4 but not 4,4.
            Assert.True(map.AmIDead(new Vector2(3.2f, 4.2f), new Vector2(0.5f)));
            Assert.True(map.SolidMiniSquare(7, 4, false));
            Assert.False(map.SolidMiniSquare(4, 4, false));

            map.Rotate(new MapRotation(new Vector2(1, 1), new Vector2(5, 5), false));
            Assert.Equal(new[] { new Vector2(2, 2) }, map.GetIdList(17));
            Assert.Equal(new[] { new Vector2(4, 2) }, map.GetIdList(TilesInfo.SPIKE));
            Assert.Equal(new[] { new Vector2(1, 4) }, map.GetIdList(23));
        }

        [Fact]
        public void ALevelFileLoadedByLevelGivesAMapThatItsPlayerStandsOn()
        {
            Level_Normal level = new Level_Normal(8, null);
            level.InitScene();
            Map map = level.map;
            List<Player> players = GameFixture.Field<List<Player>>(level, "players");
            Player player = players[0];
            float floor;

            // The player's own box overlaps nothing, but a strip 0.1 high under its feet hits the
            // floor. The floor's top matches the feet's y to two decimal places.
            Assert.False(map.Collide(player.Pos, player.Size, Direction.Down, out floor));
            Assert.True(map.Collide(player.Pos + new Vector2(0, player.Size.Y), new Vector2(player.Size.X, 0.1f), Direction.Down, out floor));
            Assert.Equal(player.Pos.Y + player.Size.Y, floor, 2);

            // The view starts on the player.
            Vector2 screen = map.WorldToScreen(player.Centre);
            Assert.InRange(screen.X, 0, Global.screenWidth);
            Assert.InRange(screen.Y, 0, Global.screenHeight);
        }
    }
}
