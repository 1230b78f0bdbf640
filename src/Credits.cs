/*
 * Scrolls the credit list up the screen, over either the running demo or a final comic. The comic
 * is used when the constructor gets the pause flag, and it first scrolls into place. Update
 * advances a shared line position (topline), which DrawOver turns into screen rows. In comic mode
 * Update first runs three timed phases before that scroll starts: a delay, the comic slide, then a
 * hold. Draw picks the backdrop, overlays the credits and hands back the Other render target. The
 * constructor saves the global demo pause flag and YoureDone restores it, so the two must be
 * paired.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Screen scrolls with credits and then shows a final comic.  
    /// </summary>
    class Credits : DemoScene
    {
        /// <summary>
        /// Updates to hold after the comic has reached its final position, before the credits begin
        /// to scroll.
        /// </summary>
        int creditstart = 100;
        /// <summary>
        /// Scroll position in lines: credit line i is drawn (i - topline) line spacings below the
        /// top of the screen. Starting at -45 means the title plates at lines -26 to -6 scroll in
        /// before the first text line.
        /// </summary>
        float topline = -45f;
        /// <summary>
        /// Position at which the scroll stops, set so that the last credit line sits about half a
        /// screen down.
        /// </summary>
        float endline;

        /// <summary>
        /// Vertical pixel offset of the comic; it starts at 0 and moves up to comictarget.
        /// </summary>
        float comicpos;
        float comictarget;
        /// <summary>
        /// Scale that fits the comic's width to the screen, used both for drawing and for the
        /// target offset.
        /// </summary>
        float comicscale;
        /// <summary>
        /// Updates to wait before the comic starts to slide.
        /// </summary>
        int comicstart = 100;

        /// <summary>
        /// True when the final comic backdrop is shown; it also parks the scroll at endline instead
        /// of leaving when the scroll ends.
        /// </summary>
        bool comic;
        /// <summary>
        /// DemoScene.demopause value on entry, restored by YoureDone.
        /// </summary>
        bool prevpause;

        public Credits(bool demopause)
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);

            // Screen height in lines, negated. For example, a 720-pixel screen with 40-pixel line
            // spacing gives -18, so endline is the last index minus 9.
            float blank = -((float)Global.screenHeight / (float)Global.gamefont.LineSpacing);

            endline = credits.Length-1+( blank /2f); 
 
            ShugTex comic = new ShugTex(GfxMain.comics[10]);
            comicscale = (float)Global.screenWidth / (float)comic.Width;
            // Offset at which the comic's bottom, less 64 source pixels, meets the screen bottom.
            // For example, a 1000-pixel-tall comic at scale 2 on a 720-pixel screen gives -(936*2
            // - 720) = -1152.
            comictarget = -((comic.Height - 64) * comicscale - Global.screenHeight);

            // Saved before being overwritten below, so that YoureDone can put it back.
            prevpause = DemoScene.demopause;

            if (demopause)
                DemoScene.demopause = true;
            this.comic = demopause;
        }

        /// <summary>
        /// titles, names and iconids are parallel arrays indexed by the person number computed in
        /// DrawIcon.
        /// </summary>
        string[] titles = new string[] { "CREDIT_HEADHONCHO", "CREDIT_ARTDUDE", "CREDIT_BOOKKEEPER", "CREDIT_COMICBOOKGUY", "CREDIT_MUSICMAESTRO" };
        string[] names = new string[] { "Daniel Whitfield",    "Morgan \"Starlight\" Fairbairn", "Laura Whitfield", "Oliver Penrose",     "Casey Moreland" };
        int[] iconids = new int[] { 0,                      1,                              3,              4,                  5 };

        /// <summary>
        /// Lines starting with '#' are string-table keys looked up through TextMan; empty strings
        /// are blank rows that space the sections apart.
        /// </summary>
        string[] credits = new string[]{
                                     "#CREDIT_SOUNDEFFECTS",
                                     "Helen Ashby & Ingrid Falk (Audio Example Studio)",
                                     "",
                                     "",
                                     "#CREDIT_GAMEPLAY",
                                    "Tom Barker",
                                    "Ryan Castell Brook",
                                    "Peter Dunmore",
                                    "Simon Ellery",
                                    "Mark Fenwick",
                                    "",
                                    "",
                                    "#CREDIT_TESTERS",
                                    "Leo Garrard",
                                    "Ian Hollis",
                                    "Sean Ingram",
                                    "Kyle Jarvis",
                                    "Neil Kendrick",
                                    "Owen Lawley",
                                    "Paul Marsden",
                                    "Ross Norcott",
                                    "Dean Oakes",
                                    "Gary Prentice-Quill",
                                    "",
                                    "",
                                    "#CREDIT_SPECIALTHANKS",
                                    "Adrian Radley",
                                    "Karen Stowe",
                                    "",
                                    "",
                                    "#CREDIT_BUSINESSDEV",
                                    "Example Ventures llp (Springfield)",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "#CREDIT_THEEND"
                             };

        public override GameScene.Result Update()
        {
            base.Update();

            // Comic phases: wait comicstart updates, slide the comic up 2 pixels per update until
            // it reaches comictarget, then wait creditstart updates. Each phase returns early, so
            // the credits neither scroll nor accept the exit keys until all three are done.
            if (comic)
            {
                if(comicstart>0)
                {
                    comicstart--;
                    return null;
                }
                else
                {
                    comicpos -= 2f;
                    if (comicpos <= comictarget)
                    {
                        comicpos = comictarget;
                        if (creditstart > 0)
                        {
                            creditstart--;
                            return null;
                        }
                    }
                    else
                        return null;
                }
            }

            // The scroll moves 0.025 lines per update, so each line takes 40 updates to pass.
            topline +=0.025f;
            // Without the comic the scene leaves once the end is reached. With it, the scroll
            // parks at endline so the last heading stays on screen until a key is pressed.
            if (topline > endline)
            {
                if (!comic)
                    return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
                else
                    topline = endline;
            }

            // Either key leaves at any time once scrolling is running.
            if (Input.GameKeyUp(player, Input.GameKey.Back, true) || Input.GameKeyUp(player, Input.GameKey.MenuSelect, true))
            {
                return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
            }

            return null;
        }

        public override bool Draw(out Texture2D target)
        {
            // DrawOver sets no render target of its own, so it draws into whatever target the
            // chosen backdrop left bound.
            if (comic)
                DrawFinalComic();
            else
                DrawDemo();

            DrawOver();

            // Unbinding the Other target lets it be returned and sampled as a texture.
            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            target = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            return true;
        }

        private void DrawFinalComic()
        {
            // The comic is drawn into the Other target, which Draw later returns.
            RenderTarget2D target = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            Global.graphics.GraphicsDevice.SetRenderTarget(target);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            ShugTex comic = new ShugTex(GfxMain.comics[10]);
            // Only the vertical offset moves; the comic always spans the full screen width at
            // comicscale.
            Vector2 comicpos = new Vector2(0,this.comicpos);
            comic.Draw(batch, comicpos, Color.White, 0f, Vector2.Zero, comicscale, SpriteEffects.None, 0);
            batch.End();
        }

        public override void DrawOver()
        {
            SpriteSheetStrip strip = GfxMenu.Tutorial.creditplate;

            ShugTex tex = strip[0];

            int ibase = (int)topline;
            float ypos = -( (topline-ibase)*Global.gamefont.LineSpacing);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The extra plate height keeps drawing past the bottom edge, because plates are
            // anchored by their bottom and reach up into view from below the screen.
            while (ypos < Global.screenHeight + tex.Height)
            {
                Vector2 pos = new Vector2(Global.screenWidth / 2f, ypos);

                // Every fifth line from -26 to -1 is a plate row. DrawIcon turns it into a person
                // index and ignores -1, which maps past the five entries.
                if (ibase == -1 || ibase == -6 || ibase == -11 || ibase == -16 || ibase == -21 || ibase == -26)
                {
                    DrawIcon(ibase, pos);
                }

                if (ibase >= 0 && ibase < credits.Length)
                {
                    string str=credits[ibase];
                    // Headings drop the '#' and are looked up in the string table. The THE END
                    // heading is only shown in comic mode, where the scroll stops on it.
                    if (str.Length > 0 && str[0] == '#')
                        if (comic==false && str=="#CREDIT_THEEND")
                            str = "";
                        else
                            str = TextMan.GetString(str.Substring(1));
                    TextMan.DrawText(batch, pos, str, Global.shuggygreen, 1f, 0.5f, TextMan.DrawFlags.HorCentre, true);
                }

                ypos += Global.gamefont.LineSpacing;
                ibase++;
            }

            batch.End();

        }

        private void DrawIcon(int line,Vector2 pos)
        {
            SpriteSheetStrip backstrip = GfxMenu.Tutorial.creditplate;
            SpriteSheetStrip icons = GfxMenu.Tutorial.crediticons;

            // Maps plate lines -26, -21, -16, -11 and -6 to persons 0 to 4; -1 gives 5 and returns
            // below.
            int person = (line + 26) / 5;

            if (person >= titles.Length)
                return;

            ShugTex backtex = backstrip[0];

            // The bottom-centre origin puts the plate's lower edge on the line position, so the
            // plate fills the space above it.
            Vector2 origin = new Vector2(backtex.Width / 2, backtex.Height);
            backtex.Draw(batch, pos, Color.White, 0f, origin, 1f, SpriteEffects.None, 0);

            // Moves to the plate's vertical middle; the title is drawn 20 pixels above it and the
            // name 20 below.
            pos.Y -= backtex.Height / 2;

            Vector2 iconpos = pos;
            Vector2 textpos = pos;

            //the icons go one way and the text goes the other
            if ((person & 1) == 0)
            {
                // Even persons put the icon 200 left of centre with the text starting 100 left.
                // Odd persons put the icon 200 right with the text 240 left, so the sides
                // alternate down the list.
                iconpos.X -= 200;
                textpos.X -= 100;
            }
            else
            {
                iconpos.X += 200;
                textpos.X -= 240;
            }

            string str = TextMan.GetString(titles[person]);
            TextMan.DrawText(batch, textpos + new Vector2(0, -20), str, Color.Black, 1f, 0f,TextMan.DrawFlags.VerCentre,false);
            TextMan.DrawText(batch, textpos + new Vector2(0, 20), names[person], Color.Black, 0.8f, 0f, TextMan.DrawFlags.VerCentre,false);
            // iconids selects the picture, so the icon strip does not have to follow the person
            // order.
            ShugTex icontex = icons[iconids[person]];
            //note that we are using the origin for the rectangle not the icons - the icons have to draw in a fixed position
            icontex.Draw(batch, iconpos, Color.White, 0f, icons[person].Centre, 1f, SpriteEffects.None, 0);
        }

        public override void YoureDone()
        {
            // Restores the pause flag saved by the constructor.
            DemoScene.demopause = prevpause;
        }

    }
}
