/*
 * Collectable object with the lift block graphic that is also solid, drawn on the map and masked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    class LiftBlock : Collectable
    {
        public LiftBlock(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            texstrip = GfxMain.Objects.liftblock;
            ab |= Flags.Solid | Flags.MapOn | Flags.Mask;
        }
    }
}
