/*
 * Plays one comic page as a guided zoom. The constructor picks a texture index and a hard-coded
 * list of panel rectangles, then NextCell steps through them while Update eases the view toward
 * the current panel's target. Each Cell reports where the view should centre and how far to scale.
 * A panning cell also advances its own pan clock every time it is asked. The caption box for a
 * panel appears only after a 40-frame countdown and reveals one character per frame; a select
 * press first completes it, then moves on. Draw renders the page and caption into an off-screen
 * target that it hands back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    /// <summary>
    /// The scene ends by returning a Back result once select is pressed on the last panel while its
    /// caption is fully shown.
    /// </summary>
    class ComicView : GameScene
    {
        /// <summary>
        /// Margins in pixels taken off the screen size when fitting a panel, so a little of the
        /// surrounding page stays visible. In panning cells the horizontal one is also used as a
        /// texture-space overshoot past each side of the panel.
        /// </summary>
        private const int PACK_HOR = 64;
        private const int PACK_VER = 64;

        /// <summary>
        /// One panel of the page in texture pixel coordinates, plus its caption and which screen
        /// edge that caption is anchored to.
        /// </summary>
        class Cell
        {
            /// <summary>
            /// Still panels are fitted whole; PanRight panels are fitted by height and slid across
            /// from left to right.
            /// </summary>
            public enum Type
            {
                Still,
                PanRight
            }

            private Rectangle area;
            private Type type;
            /// <summary>
            /// Fraction of the full pan added on each advancing call.
            /// </summary>
            private float speed;
            /// <summary>
            /// Pan progress, 0 at the left end and clamped to 1 at the right end.
            /// </summary>
            private float dist;
            /// <summary>
            /// Number of CalcCellViewPos calls a panning cell holds at its left end before dist
            /// starts growing.
            /// </summary>
            private int delay = 60;

            private string text;
            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            /// <summary>
            /// When true the caption box is anchored near the top of the screen, otherwise near the
            /// bottom.
            /// </summary>
            private bool above;
            public bool Above
            {
                get { return above; }
                set { above = value; }
            }

            /// <summary>
            /// The rectangle arrives as left, top, right and bottom corners and is rebuilt into x,
            /// y, width and height; for example (72, 72, 1679, 809) becomes width 1607 and height
            /// 737.
            /// </summary>
            public Cell(Rectangle rect)
            {
                this.type = Type.Still;
                this.area = rect;

                area = new Rectangle(area.X, area.Y, area.Width - area.X, area.Height - area.Y);
            }

            /// <summary>
            /// With speed 0.003, dist goes from 0 to 1 in about 334 advancing calls after the
            /// delay.
            /// </summary>
            public void PanRight(float speed)
            {
                this.type = Type.PanRight;
                this.speed = speed;
            }

            /// <summary>
            /// Returns the texture point to put at the screen centre, and the zoom through scale.
            /// For panning cells every call also advances the pan, so calling it more than once per
            /// frame speeds the pan up.
            /// </summary>
            public Vector2 CalcCellViewPos(out float scale)
            {
                float x, y;
                if (type == Type.Still)
                {
                    // Compares how far each axis could be enlarged and uses the smaller factor so
                    // the whole panel fits, then takes the margin off that axis. On a 1280 by 720
                    // screen the 1607 by 737 panel gives 0.797 against 0.977, so scale becomes
                    // 1216 / 1607, about 0.757.
                    float hscale = (float)Global.screenWidth / area.Width;
                    float vscale = (float)Global.screenHeight / area.Height;
                    if (hscale < vscale)
                        scale = (float)(Global.screenWidth - PACK_HOR) / area.Width;
                    else
                        scale = (float)(Global.screenHeight - PACK_VER) / area.Height;
                    // Integer division centres the view on the panel's middle: 72 + 803 and 72 +
                    // 368 for the example panel.
                    x = area.X + area.Width / 2;
                    y = area.Y + area.Height / 2;
                }
                else
                {
                    // Panning cells always fit the height and leave the width to be covered by
                    // sliding.
                    scale = (float)(Global.screenHeight - PACK_VER) / area.Height;

                    // Half the screen width divided by scale is half the view's width in texture
                    // pixels. So pleft puts the view's left edge PACK_HOR pixels left of the
                    // panel, and pright puts its right edge the same distance past the panel's
                    // right side. For (74, 842, 1673, 1370) on a 1280 by 720 screen, scale is 656
                    // / 528 ≈ 1.242 and half the view is about 515, so x runs from about 525 to
                    // about 1222.
                    float pleft = area.Left - PACK_HOR + Global.screenWidth / 2 / scale;
                    float pright = area.Right + PACK_HOR - Global.screenWidth / 2 / scale;

                    x = pleft + (pright - pleft) * dist;
                    y = (area.Top + area.Bottom) / 2;

                    // dist grows by speed per call only after the delay has counted down, and
                    // stops at 1 so the view rests at the right end.
                    if (delay == 0)
                    {
                        if ((dist += speed) > 1f)
                            dist = 1f;
                    }
                    else
                        delay--;
                }

                return new Vector2(x, y);
            }
        }

        /// <summary>
        /// Used only for the page texture; the caption box draws with its own batch.
        /// </summary>
        private SpriteBatch batch;

        /// <summary>
        /// Selects both the cell layout in the constructor and the page texture in GfxMain.comics.
        /// </summary>
        private int comic;
        private List<Cell> cells;
        /// <summary>
        /// Index of the current cell; -1 until the constructor's NextCell call makes it 0.
        /// </summary>
        private int cell = -1;

        // movement & scaling
        private Vector2 centrepos = Vector2.Zero;
        /// <summary>
        /// Current zoom. Like centrepos, which is the texture point drawn at the screen centre, it
        /// is eased toward the cell's target each Update rather than set directly.
        /// </summary>
        private float scale = 1;

        // textbox stuff
        private ComicTextBox text;
        /// <summary>
        /// Frames left before the current cell's caption box is created. While it is above zero,
        /// any previous box is kept but is neither updated nor drawn.
        /// </summary>
        private int textdelay;

        /// <summary>
        /// The switch fills cells in reading order. An unknown comic number gets a single
        /// whole-page cell with no caption.
        /// </summary>
        public ComicView(int comic)
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            this.comic = comic;

            Cell c;
            // Rectangles are given as corner pairs (see Cell). Above moves a caption to the top
            // and PanRight makes a wide panel slide. The "..." captions are literal text rather
            // than looked up.
            switch (comic)
            {
                case 0:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 1679, 809)));
                    c.Text = TextMan.GetString("COMIC0_0");
                    cells.Add(c = new Cell(new Rectangle(72, 841, 858, 1342)));
                    c.Text = TextMan.GetString("COMIC0_1");
                    cells.Add(c = new Cell(new Rectangle(890, 841, 1679, 1342)));
                    c.Text = TextMan.GetString("COMIC0_2");
                    cells.Add(c = new Cell(new Rectangle(72, 1371, 1679, 2403)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC0_3");
                    break;

                case 1:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 584, 573)));
                    c.Text = TextMan.GetString("COMIC1_0");
                    cells.Add(c = new Cell(new Rectangle(616, 72, 1676, 573)));
                    c.Text = TextMan.GetString("COMIC1_1");
                    cells.Add(c = new Cell(new Rectangle(72, 605, 861, 1109)));
                    c.Text = TextMan.GetString("COMIC1_2");
                    cells.Add(c = new Cell(new Rectangle(890, 605, 1676, 1109)));
                    c.Text = "...";
                    cells.Add(c = new Cell(new Rectangle(72, 1135, 927, 1873)));
                    c.Text = TextMan.GetString("COMIC1_3");
                    cells.Add(c = new Cell(new Rectangle(956, 1135, 1676, 1873)));
                    c.Text = TextMan.GetString("COMIC1_4");
                    cells.Add(c = new Cell(new Rectangle(72, 1901, 1676, 2403)));
                    c.Text = TextMan.GetString("COMIC1_5");
                    break;

                case 2:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(78, 78, 747, 748)));
                    c.Text = TextMan.GetString("COMIC2_0");
                    cells.Add(c = new Cell(new Rectangle(786, 78, 1676, 748)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC2_1");
                    cells.Add(c = new Cell(new Rectangle(78, 780, 1676, 1580)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC2_2");
                    cells.Add(c = new Cell(new Rectangle(78, 1612, 630, 2408)));
                    c.Text = TextMan.GetString("COMIC2_3");
                    cells.Add(c = new Cell(new Rectangle(666, 1612, 1676, 2408)));
                    c.Text = "...";
                    break;

                case 3:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(74, 74, 924, 808)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC3_0");
                    cells.Add(c = new Cell(new Rectangle(959, 74, 1673, 809)));
                    c.Text = TextMan.GetString("COMIC3_1");
                    cells.Add(c = new Cell(new Rectangle(74, 842, 1673, 1370)));
                    c.Above = true; c.PanRight(0.003f);
                    c.Text = TextMan.GetString("COMIC3_2");
                    cells.Add(c = new Cell(new Rectangle(74, 1403, 956, 1844)));
                    c.Text = TextMan.GetString("COMIC3_3");
                    cells.Add(c = new Cell(new Rectangle(74, 1873, 956, 2406)));
                    c.Text = TextMan.GetString("COMIC3_4");
                    cells.Add(c = new Cell(new Rectangle(985, 1400, 1673, 2406)));
                    c.Text = TextMan.GetString("COMIC3_5");
                    break;

                case 4:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(74, 74, 1086, 692)));
                    c.Text = TextMan.GetString("COMIC4_0");
                    cells.Add(c = new Cell(new Rectangle(1120, 74, 1676, 692)));
                    c.Text = TextMan.GetString("COMIC4_1");
                    c.Above = true;
                    cells.Add(c = new Cell(new Rectangle(74, 724, 1676, 1636)));
                    c.Text = TextMan.GetString("COMIC4_2");
                    c.Above = true;
                    cells.Add(c = new Cell(new Rectangle(74, 1668, 910, 2402)));
                    c.Text = TextMan.GetString("COMIC4_3");
                    cells.Add(c = new Cell(new Rectangle(942, 1668, 1676, 2402)));
                    c.Text = "...";
                    break;

                case 5:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(74, 74, 732, 986)));
                    c.Text = TextMan.GetString("COMIC5_0");
                    cells.Add(c = new Cell(new Rectangle(766, 74, 1676, 514)));
                    c.Text = TextMan.GetString("COMIC5_1");
                    cells.Add(c = new Cell(new Rectangle(766, 548, 1676, 986)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC5_2");
                    cells.Add(c = new Cell(new Rectangle(74, 1020, 1086, 1754)));
                    c.Text = TextMan.GetString("COMIC5_3");
                    cells.Add(c = new Cell(new Rectangle(1120, 1020, 1676, 1754)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC5_4");
                    cells.Add(c = new Cell(new Rectangle(74, 1786, 1676, 2404)));
                    c.Text = TextMan.GetString("COMIC5_5");
                    break;

                case 6:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 691, 809)));
                    c.Text = TextMan.GetString("COMIC6_0");
                    cells.Add(c = new Cell(new Rectangle(726, 72, 1676, 455)));
                    c.Text = TextMan.GetString("COMIC6_1");
                    cells.Add(c = new Cell(new Rectangle(726, 486, 1676, 809)));
                    c.Text = TextMan.GetString("COMIC6_2");
                    cells.Add(c = new Cell(new Rectangle(72, 841, 691, 1636)));
                    c.Text = TextMan.GetString("COMIC6_3");
                    cells.Add(c = new Cell(new Rectangle(726, 841, 1028, 1636)));
                    c.Text = TextMan.GetString("COMIC6_4");
                    cells.Add(c = new Cell(new Rectangle(1060, 841, 1676, 1636)));
                    c.Text = TextMan.GetString("COMIC6_5");
                    cells.Add(c = new Cell(new Rectangle(72, 1668, 985, 2406)));
                    c.Text = TextMan.GetString("COMIC6_6");
                    cells.Add(c = new Cell(new Rectangle(1020, 1668, 1676, 2406)));
                    c.Text = TextMan.GetString("COMIC6_7");
                    break;

                case 7:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 732, 1165)));
                    c.Text = TextMan.GetString("COMIC7_0");
                    cells.Add(c = new Cell(new Rectangle(767, 72, 1676, 605)));
                    c.Text = TextMan.GetString("COMIC7_1");
                    cells.Add(c = new Cell(new Rectangle(767, 634, 1676, 1165)));
                    c.Text = TextMan.GetString("COMIC7_2");
                    cells.Add(c = new Cell(new Rectangle(72, 1200, 637, 2406)));
                    c.Text = TextMan.GetString("COMIC7_3");
                    cells.Add(c = new Cell(new Rectangle(672, 1200, 1676, 1699)));
                    c.Text = TextMan.GetString("COMIC7_4");
                    cells.Add(c = new Cell(new Rectangle(672, 1730, 1676, 2408)));
                    c.Text = TextMan.GetString("COMIC7_5");
                    break;

                case 8:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 1677, 870)));
                    c.Above = true; c.PanRight(0.003f);
                    c.Text = TextMan.GetString("COMIC8_0");
                    cells.Add(c = new Cell(new Rectangle(72, 901, 1677, 1463)));
                    c.PanRight(0.003f);
                    c.Text = TextMan.GetString("COMIC8_1");
                    cells.Add(c = new Cell(new Rectangle(72, 1489, 861, 2406)));
                    c.Text = TextMan.GetString("COMIC8_2");
                    cells.Add(c = new Cell(new Rectangle(890, 1492, 1677, 2406)));
                    c.Text = TextMan.GetString("COMIC8_3");
                    break;

                case 9:
                    cells = new List<Cell>();
                    cells.Add(c = new Cell(new Rectangle(72, 72, 1677, 752)));
                    c.PanRight(0.003f);
                    c.Text = TextMan.GetString("COMIC9_0");
                    cells.Add(c = new Cell(new Rectangle(72, 780, 749, 1227)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC9_1");
                    cells.Add(c = new Cell(new Rectangle(72, 1256, 749, 1815)));
                    c.Text = TextMan.GetString("COMIC9_2");
                    cells.Add(c = new Cell(new Rectangle(780, 783, 1677, 1815)));
                    c.Above = true;
                    c.Text = TextMan.GetString("COMIC9_3");
                    cells.Add(c = new Cell(new Rectangle(72, 1847, 749, 2406)));
                    c.Text = TextMan.GetString("COMIC9_4");
                    cells.Add(c = new Cell(new Rectangle(780, 1847, 1677, 2406)));
                    c.Text = TextMan.GetString("COMIC9_5");
                    break;

                default:
                    cells = new List<Cell>(1);
                    cells.Add(c = new Cell(new Rectangle(0, 0, 595, 842)));   // 72dpi version just to be different
                    break;
            }

            // Moves from -1 to the first cell, which snaps the view onto it and starts the caption
            // countdown.
            NextCell();
        }

        public override GameScene.Result Update()
        {
            // When UpdateBase reports true, this frame skips input, camera and text updates and
            // returns null.
            if (UpdateBase())
            {
                return null;
            }

            // accept input
            if (Input.GameKeyDown(0, Input.GameKey.MenuSelect, true))
            {
                // dump text stuff if needed
                while (textdelay > 0)
                    UpdateText();

                // if the text is finished, or there's no text
                if (text == null || text.Finish())
                {
                    // if the end of the cells has been reached
                    if (NextCell())
                    {
                        // The loop above runs out the caption countdown so the box exists before
                        // Finish is asked; a press during the countdown therefore shows the whole
                        // caption at once. Reaching here needs NextCell to run past the last cell,
                        // which only happens once that cell's caption is already complete.
                        return new Result(Result.Value.Back, Result.Transition.CircleIn);
                    }
                }
            }

            // destination and scale
            Vector2 vtarget;
            float striptargetscale;
            // cell stays in range here because NextCell steps back to the last cell when it runs
            // off the end.
            Cell c = cells[cell];

            // Called once per Update, which is also what drives the pan of a panning cell.
            vtarget = c.CalcCellViewPos(out striptargetscale);

            // Each frame closes one eighth of the remaining gap. Moving from 0 toward 800 gives
            // 100, then 187.5, slowing as the view nears the target; scale eases the same way.
            centrepos += (vtarget - centrepos) / 8.0f;
            scale += (striptargetscale - scale) / 8.0f;

            // Runs after input, so on a frame where a press moves to a new cell, that cell's
            // countdown already drops from 40 to 39.
            UpdateText();

            return base.Update();
        }

        /// <summary>
        /// Counts the caption delay down and creates the box when it reaches zero. Once it is zero,
        /// each call reveals one more character.
        /// </summary>
        private void UpdateText()
        {
            if (textdelay == 0)
            {
                // update the text
                if (text != null)
                    text.Update();
            }
            else
            {
                if (--textdelay == 0)
                {
                    Vector2 pos;

                    // Top-anchored captions sit 64 pixels below the top edge and the others 64
                    // pixels above the bottom, both centred horizontally.
                    if (cells[cell].Above)
                        pos = new Vector2(Global.screenWidth / 2, 64);
                    else
                        pos = new Vector2(Global.screenWidth / 2, Global.screenHeight - 64);

                    // The box gets five-sixths of the screen width and the negated Above flag, so
                    // a box anchored at the bottom grows upward and one at the top grows downward.
                    // A cell without text clears the old box.
                    if (cells[cell].Text != null)
                        text = new ComicTextBox(pos, cells[cell].Text, Global.screenWidth * 5 / 6, !cells[cell].Above);
                    else
                        text = null;
                }
            }
        }

        public override bool Draw(out Texture2D target)
        {
            // Draws into a shared off-screen target cleared to white, then hands that target back
            // through the out parameter.
            RenderTarget2D target2d = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            Global.graphics.GraphicsDevice.SetRenderTarget(target2d);
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.White, 0, 0);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            ShugTex tex = new ShugTex(GfxMain.comics[comic]);
            // centrepos is the origin and the screen centre is the position, so that texture point
            // lands in the middle and the page scales around it.
            tex.Draw(batch, Global.CentreScreen(), Color.White, 0, centrepos, scale, SpriteEffects.None, 1.0f);
            batch.End();

            // don't draw text until the box has slid into position
            if (textdelay == 0 && text != null)
            {
                // The caption box begins and ends its own sprite batch, so this must come after
                // batch.End above.
                text.Draw();
            }

            DrawBase();

            // Restores the back buffer before the target is handed out.
            Global.graphics.GraphicsDevice.SetRenderTarget(null);

            target = target2d;
            return true;
        }

        // Moves to the next cell;
        // it will return true at the end, and not change the viewing position anymore
        private bool NextCell()
        {
            // Stepping back keeps cell a valid index for later Update and Draw calls, and further
            // calls keep returning true.
            if (++cell == cells.Count)
            {
                cell--;
                return true;
            }
            else
            {
                // The first cell snaps the view straight onto its target instead of easing in from
                // the initial zero position and scale 1. This call also counts once toward a
                // panning cell's delay.
                if (cell == 0)
                    centrepos = cells[cell].CalcCellViewPos(out scale);
                // The caption box for the new cell appears 40 frames later.
                textdelay = 40;
                return false;
            }
        }
    }
}
