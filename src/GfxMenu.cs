/*
 * Loads the menu artwork from one content-pipeline sprite sheet and exposes each piece as a public
 * static SpriteSheetStrip for drawing code to read. GfxMenu.LoadGraphicsContent loads the sheet
 * first. It then has the nested Tutorial class build its strips against that same sheet, and
 * finally builds the menu strips. Every strip field is null until that call finishes, so it must
 * run before any menu or tutorial drawing. Calling it again replaces the sheet and all strips with
 * newly built objects.
 */
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class GfxMenu
    {
        /// <summary>
        /// Menu strips, assigned only inside LoadGraphicsContent and read directly by drawing code
        /// elsewhere.
        /// </summary>
        public static SpriteSheetStrip textborder_back;
        public static SpriteSheetStrip textborder_back_alt;
        public static SpriteSheetStrip textborder_fore;
        public static SpriteSheetStrip menu_selected;
        public static SpriteSheetStrip topper_exit;
        public static SpriteSheetStrip topper_help;
        public static SpriteSheetStrip topper_main;
        public static SpriteSheetStrip topper_pause;
        public static SpriteSheetStrip topper_general;
        public static SpriteSheetStrip topper_leaderboard;
        public static SpriteSheetStrip text_banner;
        public static SpriteSheetStrip cantfind_banner;
        public static SpriteSheetStrip button_banner;
        public static SpriteSheetStrip menu_buttons;
        public static SpriteSheetStrip volumebar;
        public static SpriteSheetStrip volumeicons;
        public static SpriteSheetStrip menutab;
        public static SpriteSheetStrip menuheads;
        public static SpriteSheetStrip menuheadnums;
        public static SpriteSheetStrip menudivider;
        public static SpriteSheetStrip menutimer;
        public static SpriteSheetStrip menuwaiting;
        public static SpriteSheetStrip linebreaker;
        public static SpriteSheetStrip tickbox;

        /// <summary>
        /// The single sheet that every strip in both GfxMenu and Tutorial is cut from. Tutorial
        /// reads this field directly, so it has to be set before Tutorial loads.
        /// </summary>
        public static SpriteSheet sheet;

        public static void LoadGraphicsContent(ContentManager content)
        {
            // ContentManager caches loaded assets by name, so a repeat call with the same manager
            // gets back the already loaded sheet rather than reading the file again.
            sheet = content.Load<SpriteSheet>("gfx/menusheet");

            // This call sits after the sheet assignment above because Tutorial's strips read
            // GfxMenu.sheet. Moving it earlier would hand them a null sheet on the first load.
            GfxMenu.Tutorial.LoadGraphicsContent(content);

            // The two trailing integers here and on several later strips are passed straight to
            // the SpriteSheetStrip constructor. Strips given only an entry name use the overload
            // without them.
            textborder_back = new SpriteSheetStrip(content, sheet, "border_back", 3, 3);
            textborder_back_alt = new SpriteSheetStrip(content, sheet, "border_back_alt");
            textborder_fore = new SpriteSheetStrip(content, sheet, "border_fore", 3, 3);
            menu_selected = new SpriteSheetStrip(content, sheet, "menu_selected");
            topper_exit = new SpriteSheetStrip(content, sheet, "topper_exit");
            topper_help = new SpriteSheetStrip(content, sheet, "topper_help");
            topper_main = new SpriteSheetStrip(content, sheet, "topper_main");
            topper_pause = new SpriteSheetStrip(content, sheet, "topper_pause");
            topper_general = new SpriteSheetStrip(content, sheet, "topper_general");
            topper_leaderboard = new SpriteSheetStrip(content, sheet, "topper_leaderboard");
            text_banner = new SpriteSheetStrip(content, sheet, "text_banner");
            cantfind_banner = new SpriteSheetStrip(content, sheet, "cantfind_banner");
            button_banner = new SpriteSheetStrip(content, sheet, "button_banner", 1, 3);
            menu_buttons = new SpriteSheetStrip(content, sheet, "buttons", 2, 3);
            volumebar = new SpriteSheetStrip(content, sheet, "volumebar");
            volumeicons = new SpriteSheetStrip(content, sheet, "volumeicons", 2, 1);
            menutab = new SpriteSheetStrip(content, sheet, "tab", 1, 3);
            menuheads = new SpriteSheetStrip(content, sheet, "heads", 3, 2);
            menuheadnums = new SpriteSheetStrip(content, sheet, "numbers", 3, 2);
            menudivider = new SpriteSheetStrip(content, sheet, "divider");
            menutimer = new SpriteSheetStrip(content, sheet, "timer");
            menuwaiting = new SpriteSheetStrip(content, sheet, "waiting", 2, 1);
            linebreaker = new SpriteSheetStrip(content, sheet, "linebreaker", 1, 2);
            // Built from three separately named sheet entries instead of one entry with counts, so
            // this one strip gathers the empty, selected and tick images together.
            tickbox = new SpriteSheetStrip(content, sheet, "tickbox_empty", "tickbox_selected", "tickbox_tick");
        }

        /// <summary>
        /// Tutorial and credits artwork. It owns no sheet of its own and draws every strip from
        /// GfxMenu.sheet.
        /// </summary>
        public class Tutorial
        {
            public static SpriteSheetStrip bordertex;
            public static SpriteSheetStrip images;
            public static SpriteSheetStrip controller;
            public static SpriteSheetStrip keys;
            public static SpriteSheetStrip key;
            public static SpriteSheetStrip volumeblob;
            public static SpriteSheetStrip volumebracket;
            public static SpriteSheetStrip startplate;
            public static SpriteSheetStrip levelselect;
            public static SpriteSheetStrip gameplay;
            public static SpriteSheetStrip crediticons;
            public static SpriteSheetStrip creditplate;
            public static SpriteSheetStrip shugtutorial;

            /// <summary>
            /// Precondition: GfxMenu.sheet must already be loaded. GfxMenu.LoadGraphicsContent
            /// meets this by calling here right after it loads the sheet.
            /// </summary>
            public static void LoadGraphicsContent(ContentManager content)
            {
                bordertex = new SpriteSheetStrip(content, GfxMenu.sheet, "border", 3, 3);
                // Nine named controller entries are passed, in this sequence, to a single strip
                // rather than each getting its own field.
                images = new SpriteSheetStrip(content, GfxMenu.sheet,
                    "stick_left", "button_a", "trigger_left",
                    "trigger_right", "button_b", "button_x",
                    "button_y", "button_back", "button_start");
                controller = new SpriteSheetStrip(content, GfxMenu.sheet, "controller");
                keys = new SpriteSheetStrip(content, GfxMenu.sheet, "keys");
                key = new SpriteSheetStrip(content, GfxMenu.sheet, "key");
                volumeblob = new SpriteSheetStrip(content, GfxMenu.sheet, "volumeblob");
                volumebracket = new SpriteSheetStrip(content, GfxMenu.sheet, "volumebracket");
                startplate = new SpriteSheetStrip(content, GfxMenu.sheet, "startplate");
                levelselect = new SpriteSheetStrip(content, GfxMenu.sheet, "levelselect");
                gameplay = new SpriteSheetStrip(content, GfxMenu.sheet, "gameplay");
                // Like the menu strips with counts, the 4 and 2 are passed through unchanged to
                // the SpriteSheetStrip constructor.
                crediticons = new SpriteSheetStrip(content, GfxMenu.sheet, "crediticons", 4, 2);
                creditplate = new SpriteSheetStrip(content, GfxMenu.sheet, "creditplate");
                shugtutorial = new SpriteSheetStrip(content, GfxMenu.sheet, "shuggy_tutorial");
            }
        }
    }
}
