using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shuggy.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        public ContentTests(GameFixture fixture)
        {
        }

        [Fact]
        public void StripsAreCutFromTheLoadedSpriteSheet()
        {
            // The zappy door is a 3 by 1 grid cut from the main sheet: three frames side by side.
            SpriteSheetStrip door = GfxMain.Objects.zappydoor;
            Rectangle whole = GfxMain.sheet.SourceRectangle("zapdoortiles");
            Assert.Equal(whole.Width / 3, door[0].Width);
            Assert.Equal(whole.Height, door[2].Height);
            Assert.Same(GfxMain.sheet.Texture, door[1].Tex);

            // Named frames come from the sheet's names; an unknown name fails as a lookup does.
            Assert.Equal(GfxMenu.sheet.SourceRectangle("tickbox_tick"), GfxMenu.tickbox[2].Rect.Value);
            Assert.Throws<KeyNotFoundException>(() => new SpriteSheetStrip(null, GfxMenu.sheet, "no_such_frame"));
        }
    }
}
