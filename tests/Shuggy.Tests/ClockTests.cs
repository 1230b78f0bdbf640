using Microsoft.Xna.Framework;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// The rope the clock boss is fought with, as MagicRope swings a player round its last hook.
    /// </summary>
    [Collection("Game")]
    public class ClockTests
    {
        public ClockTests(GameFixture fixture)
        {
        }

        [Fact]
        public void ASwingOnTheRopeComesToRestStraightBelowItsHook()
        {
            MagicRope rope = new MagicRope(new Vector2(10, 10), new RopeBlock(null, new LevelData()));
            Vector2 pos = new Vector2(14, 13);
            float speed = 0;
            for (int i = 0; i < 600; i++)
                pos = rope.SwingRound(pos, Direction.None, ref speed);
            Assert.True(Vector2.Distance(pos, new Vector2(10, 15)) < 0.5f, pos.ToString());
        }
    }
}
