using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A crackling electric barrier: a Door that stays in place and fades out as it opens.
    /// </summary>
    class ZappyDoor : Door
    {
        public ZappyDoor(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            texstrip = GfxMain.Objects.zappydoor;
            opensound = "ZapGhost";
            slide = false;
        }

        /// <summary>
        /// True once the zapping has died away, so something can walk through.
        /// </summary>
        public bool Open()
        {
            return opening >= 1;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // Three frames of crackle, four updates each.
            frame = (levdata.gameFrame / 4) % 3;
            return base.Update(map, objects);
        }
    }
}
