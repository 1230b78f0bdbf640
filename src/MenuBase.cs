/*
 * Base class for vertical text menus. Init measures the option strings and the optional title to
 * size a backing box centred on menupos, lowered according to the topper type. UpdateMenu reads
 * input, moves the selection with wrapping while skipping GreyCantSelect rows, and reports
 * Selected, Back or Pause. DrawOver draws the backing with a highlight band on the selected row,
 * then the title, the coloured options and the topper.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class MenuBase : DemoScene
    {
        protected TopperType toptype;
        protected string topstring;
        protected string title;
        protected float titley;
        protected Option[] options;
        /// <summary>
        /// Index into options. DrawOver reads options[selected], so it must stay within 0 to
        /// options.Length-1.
        /// </summary>
        protected int selected;
        BackingBox backing;
        float starty;

        /// <summary>
        /// Starts at screen centre; Init adds the topper offset to it.
        /// </summary>
        protected Vector2 menupos = Global.CentreScreen();
        protected float scale = 1f;
        protected bool showselected = true;

        public int Selected { set { selected = value; } }

        public MenuBase()
        {
        }

        /// <summary>
        /// Reads toptype, title and scale, so subclasses must set those before calling it. Each
        /// call adds the topper offset to menupos again.
        /// </summary>
        protected void Init(string[] strings)
        {
            Vector2 titlesize = Vector2.Zero;
            float width = 0f;
            float height = 0f;

            if (toptype == TopperType.Exit)
            {
                menupos.Y += 96f;
            }
            if (toptype == TopperType.Help)
            {
                menupos.Y += 48f;
            }
            if (toptype == TopperType.Pause)
            {
                menupos.Y += 48f;
            }

            options = new Option[strings.Length];
            for (int i = 0; i < strings.Length; i++)
            {
                // Options are measured at the menu scale, while the title is measured through
                // TextMan without it.
                Vector2 size = scale * Global.gamefont.MeasureString(strings[i]);
                options[i] = new Option(strings[i], size);
                height += options[i].size.Y;
                if (width < size.X)
                {
                    width = size.X;
                }
            }

            if (title != null)
            {
                titlesize = TextMan.MeasureText(title);
                height += titlesize.Y;
                if (width < titlesize.X)
                {
                    width = titlesize.X;
                }
            }

            // Centres the title-plus-options block on menupos.Y, with the options starting below
            // the title. Example: two 30-high options and no title at Y 360 give titley and starty
            // 330 and a backing 92 high, which includes 32 of padding.
            titley = menupos.Y - height / 2f;
            starty = titley + titlesize.Y;
            height += 32f;
            backing = new BackingBox(menupos, new Vector2(width, height), true);
        }

        protected MenuOut UpdateMenu()
        {
            if (UpdateBase())
            {
                return MenuOut.Pause;
            }

            Direction dirn = Input.MenuDirn(false, player, true);
            MenuMove(dirn);

            if (Input.GameKeyUp(player, Input.GameKey.MenuSelect, true))
            {
                SelectSound();
                // The select sound plays even on a GreyCantSelect row, but Selected is not
                // reported for it.
                if (options[selected].type != Option.Type.GreyCantSelect)
                {
                    return MenuOut.Selected;
                }
            }
            if (Input.GameKeyUp(player, Input.GameKey.Back, true))
            {
                return MenuOut.Back;
            }
            return MenuOut.None;
        }

        private void MenuMove(Direction dirn)
        {
            bool allgrey = true;
            for (int i = 0; i < options.Length; i++)
            {
                if (options[i].type != Option.Type.GreyCantSelect)
                {
                    allgrey = false;
                }
            }
            // If every row is GreyCantSelect, the loop below could never find a row to stop on, so
            // the selection is left unchanged.
            if (allgrey)
            {
                return;
            }

            if (dirn == Direction.Up || dirn == Direction.Down)
            {
                MoveSound();
            }

            // Steps at least once in the given direction, wrapping from 0 to the last row and from
            // the last row back to 0, and keeps stepping past GreyCantSelect rows. Example: with
            // three rows, selected 0 and row 1 greyed, Down lands on 2.
            do
            {
                if (dirn == Direction.Up)
                {
                    if (selected == 0)
                    {
                        selected = options.Length;
                    }
                    selected--;
                }
                if (dirn == Direction.Down)
                {
                    selected++;
                    if (selected == options.Length)
                    {
                        selected = 0;
                    }
                }
            } while (options[selected].type == Option.Type.GreyCantSelect);
        }

        public override void DrawOver()
        {
            Vector2 pos = Vector2.Zero;
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Adds the heights of all rows above the selected one plus half of its own height,
            // giving the row's vertical centre. Example: with 30-high rows, starty 330 and
            // selected 2, this gives 330 + 60 + 15 = 405.
            float highlight = starty;
            for (int i = 0; i < selected; i++)
            {
                highlight += options[i].size.Y;
            }
            highlight += options[selected].size.Y / 2f;

            if (showselected)
            {
                backing.Draw(batch, highlight);
            }
            else
            {
                backing.Draw(batch, null);
            }

            if (title != null)
            {
                Vector2 titlepos = new Vector2(menupos.X, titley + Global.gamefont.LineSpacing);
                TextMan.DrawCentreText(batch, titlepos, title, Color.Black, 1f, 0f);
            }

            pos.Y = starty;
            for (int i = 0; i < options.Length; i++)
            {
                Color colour = ITEM_NORM;
                if (selected == i && showselected)
                {
                    colour = ITEM_HIGH;
                }
                // Any type other than Normal overrides the highlight colour, so GreyCanSelect rows
                // also look disabled.
                if (options[i].type != Option.Type.Normal)
                {
                    colour = ITEM_DISABLED;
                }
                pos.X = menupos.X - options[i].size.X / 2f;
                TextMan.DrawText(batch, pos, options[i].text, colour, scale, 0.5f, TextMan.DrawFlags.None, false);
                pos.Y += options[i].size.Y;
            }

            Vector2 toppos = menupos;
            // The topper is drawn centred on the backing's top edge.
            toppos.Y -= backing.Height / 2f;
            RenderTopper(toptype, toppos, topstring);
            batch.End();
        }

        protected class Option
        {
            public string text;
            public Vector2 size;
            public Type type;

            public Option(string text, Vector2 size)
            {
                this.text = text;
                this.size = size;
                type = Type.Normal;
            }

            public enum Type
            {
                Normal = 0,
                GreyCantSelect = 1,
                GreyCanSelect = 2,
            }
        }

        /// <summary>
        /// Per-frame result of UpdateMenu: None when no action was taken.
        /// </summary>
        protected enum MenuOut
        {
            None = 0,
            Selected = 1,
            Pause = 2,
            Back = 3,
        }
    }
}
