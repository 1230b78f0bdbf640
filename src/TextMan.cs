using System;
using System.Globalization;
using System.IO;
using System.Collections;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    /// <summary>
    /// Multi-lingual text renderer
    /// </summary>
    internal static class TextMan {
        /// <summary>
        /// Alignment flags
        /// </summary>
        public enum ButtonAlign {
            /// <summary>
            /// No button, just text
            /// </summary>
            None,
            /// <summary>
            /// Left-aligned button
            /// </summary>
            Left,
            /// <summary>
            /// Centre-aligned button
            /// </summary>
            Centre,
            /// <summary>
            /// Right-aligned button
            /// </summary>
            Right
        }

        [Flags]
        public enum DrawFlags {
            None = 0,
            /// <summary>
            /// Adjust text position so it appears centred at its given position
            /// </summary>
            HorCentre = 1,
            /// <summary>
            /// Adjust text position so it appears right-aligned
            /// </summary>
            HorRight = 2,
            /// <summary>
            /// Adjust text position so it appears vertically centred
            /// </summary>
            VerCentre = 4,
            /// <summary>
            /// Adjust text position so it appears bottom-aligned
            /// </summary>
            VerBottom = 8,
            // Other spellings the callers use
            Left = None, Right = HorRight, XRight = HorRight, VertCentre = VerCentre, YMid = VerCentre, VertBottom = VerBottom,
            HorAndVertCentre = HorCentre | VerCentre, HorCentreVertCentre = HorCentre | VerCentre
        }

        private const string TEXTFILE = @"text\Text.txt";


        /// <summary>
        /// "Magic space" between keys
        /// </summary>
        private const float KEY_SPACE = 36;

        private static Hashtable[] strings;
        private static string[] languages;


        private static int current;

        public static int LangID { get { return current; } }

        /// <summary>
        /// Load the text file
        /// </summary>
        public static void Load() { 
            TextReader treader;

            treader = new StreamReader(TEXTFILE.Replace('\\', System.IO.Path.DirectorySeparatorChar));

            string[] tokens;
            string str;

            int idcolumn = -1;

            str = treader.ReadLine();
            tokens = str.Split('\t');         
            // The header row is assumed to hold six non-language columns after the first language
            // in column 1, so columns 7 onward are languages 1, 2 and so on. A header with 10
            // columns gives 4 languages.
            strings = new Hashtable[tokens.Length - 6];
            languages = new string[tokens.Length - 6];

            for (int i = 0; i < tokens.Length; i++) {
                if (tokens[i] == "LABEL ID") {
                    idcolumn = i;
                }
            }

            strings[0] = new Hashtable();
            languages[0] = tokens[1];

            // Column i maps to language slot i - 6, leaving slot 0 for the column 1 language
            // filled above.
            for (int i = 7; i < tokens.Length; i++) {
                strings[i - 6] = new Hashtable();
                languages[i - 6] = tokens[i];
            }

            // The check runs after the tables are built, so a missing "LABEL ID" column still
            // fails before any row is read.
            if (idcolumn == -1) {
                throw new Exception("Couldn't find \"LABEL ID\" column.");
            }

            // The language is chosen from the system culture before any rows load. Only the header
            // names are needed for this.
            SetLanguage(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            while ((str = treader.ReadLine()) != null) {
                tokens = str.Split('\t');
                string label = tokens[idcolumn];
                // Rows with an empty label, such as blank or comment rows, are skipped.
                if (label == "") {
                    continue;
                }
                GetFromRow(label, tokens, 1, 0);

                // Each row fills every language, so all tables end up with the same set of labels.
                for (int i = 1; i < languages.Length; i++) {
                    GetFromRow(label, tokens, 6 + i, i); 
                }
            }

            treader.Close();
        }

        /// <summary>
        /// Get the label from the text file
        /// </summary>
        private static void GetFromRow(string label, string[] columns, int column, int langid) {
            // A row too short to reach this language's column stores this placeholder instead of
            // failing.
            string text = "text missing";

            if (column < columns.Length) {
                text = columns[column];
            }

            // A doubled quote is the escaped quote in the table. It is parked as a backtick so the
            // next line can strip the surrounding quotes, then it is restored as one quote. Any
            // literal backtick in the text also turns into a quote.
            text = text.Replace("\"\"", "`");
            text = text.Replace("\"", "");
            text = text.Replace("`", "\"");
            // The two characters backslash and n in the table become a real line break.
            text = text.Replace("\\n", "\n");
             
            if (text == "") {
                text = "text missing";
            }

            // A label may appear only once per language, and a duplicate stops the load.
            if (strings[langid].Contains(label)) {
                throw new Exception(label + " label is duplicated");
            }

            strings[langid].Add(label, text);
        }

        /// <summary>
        /// Sets the current language
        /// </summary>
        /// <param name="twoletter">Two letter language abbreviation</param>
        public static void SetLanguage(string twoletter) {
            // This is dumb. Is it not possible to convert two letter to full language
            // with standard .NET functions?

            string lang = "English";

            if (twoletter == "fr") {
                lang = "French";
            }
            if (twoletter == "it") {
                lang = "Italian";
            }
            if (twoletter == "de") {
                lang = "German";
            }
            if (twoletter == "es") {
                lang = "Spanish";
            }

            // If the culture's language has no column, current keeps its previous value, which is
            // 0 on first load.
            for (int i = 0; i < languages.Length; i++) {
                if (languages[i] == lang) {
                    current = i;
                    return;
                }
            }            
        }

        /// <summary>
        /// Gets the current language
        /// </summary>
        public static string GetLanguage() {
            return languages[current];
        }

        /// <summary>
        /// Loads the next language
        /// </summary>
        public static void NextLanguage() {
            // Cycles through the languages and wraps from the last back to the first.
            if (++current == languages.Length) { 
                current = 0;
            }
        }

        /// <summary>
        /// Return the text for a label
        /// </summary>
        public static string GetString(string label) {
            // An unknown label returns null, because Hashtable gives null for missing keys.
            return (string)strings[current][label];
        }

        /// <summary>
        /// Draws text
        /// </summary>
        public static void DrawText(SpriteBatch batch, Vector2 pos, string text, Color color, float scale, float depth, DrawFlags flags = DrawFlags.None, bool drop = false) {
            // Measuring is skipped when no alignment is asked for. The offsets are in scaled
            // pixels, so centring text 100 wide at scale 2 moves it left by 100.
            if (flags != DrawFlags.None) {
                Vector2 size = scale * Global.gamefont.MeasureString(text);
                if ((flags & DrawFlags.HorCentre) != 0) {
                    pos.X -= size.X / 2;
                }
                if ((flags & DrawFlags.HorRight) != 0) {
                    pos.X -= size.X;
                }
                if ((flags & DrawFlags.VerCentre) != 0) {
                    pos.Y -= size.Y / 2;
                }
                if ((flags & DrawFlags.VerBottom) != 0) {
                    pos.Y -= size.Y;
                }
            }
            if (drop) {
                // The shadow is drawn first in black, keeping the text's alpha, at a slightly
                // greater depth so it sorts behind the text. The text is then shifted 3 scaled
                // pixels down and right.
                batch.DrawString(Global.gamefont, text, pos, new Color(0, 0, 0, (int)color.A), 0, Vector2.Zero,  scale,  SpriteEffects.None,  depth + 0.01f);
                pos += scale * new Vector2(3, 3);
            }

            batch.DrawString(Global.gamefont, text, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, depth);
        }

        /// <summary>
        /// Draws text in the middle of the screen around the render position
        /// </summary>
        public static void DrawCentreText(SpriteBatch batch, Vector2 pos, string text, Color color, float scale = 1, float depth = 0) {
            string[] tokens = text.Split('\n');
            // Raises the block by half its total height so the lines straddle pos vertically. For
            // example, 3 lines with a line spacing of 20 at scale 1 start 30 pixels up.
            pos.Y -= tokens.Length * scale * Global.gamefont.LineSpacing / 2;

            for (int i = 0; i < tokens.Length; i++) {
                DrawText(batch, pos, tokens[i], color, scale, depth, DrawFlags.HorCentre, false);
                pos.Y += scale * Global.gamefont.LineSpacing;
            }
        }

        /// <summary>
        /// Draws a representation of a key
        /// </summary>
        public static void DrawKey(SpriteBatch batch, Vector2 pos, Color color, float scale, Keys key) { 
            ShugTex button = GfxMenu.Tutorial.key[0];
            button.Draw(batch, pos, color, 0, button.Centre, scale, SpriteEffects.None, 0);

            // Lifts the caption 4 scaled pixels to sit on the key cap image.
            pos.Y -= 4 * scale;
            string str = key.ToString();

            if (key == Keys.None) {
                str = "";
            } else if (key == Keys.Escape) {
                str = "Esc";
            } else if (str.Length > 3 && str.Substring(0, 3) == "Oem") {
                str = str.Substring(3);
            }

            Vector2 siz = MeasureText(str);

            // Shrinks the caption so it fits about 48 pixels of cap width. A 96-wide name is drawn
            // at half scale.
            if (siz.X > 48) {
                scale *= 48 / siz.X;
            }

            DrawText(batch, pos, str, Color.Black, scale, 0, DrawFlags.HorCentre | DrawFlags.VerCentre, false);
        }

        /// <summary>
        /// Checks if the current font contains all the characters to
        /// be rendered. Used to skip minilevel titles for example that
        /// are too complex to be rendered.
        /// </summary>
        private static bool CanRenderString(string str) {
            for (int i = 0; i < str.Length; i++) {
                if (!Global.gamefont.Characters.Contains(str[i])) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws a time
        /// </summary>
        public static void DrawTime(SpriteBatch batch, Vector2 pos, TimeSpan? time, Color color, DrawFlags flags) {
            string a, b, c;

            float bmh = 32;

            // Outside live multiplayer, the time shows hundredths and is wider, so the centring
            // offset doubles.
            bool fed = !MultiplayerService.liveMultiPlayer;

            if (time != null) {
                // Minutes only shows the 0 to 59 part, so times of an hour or more lose their
                // hours.
                a = time.Value.Minutes.ToString("00");
                b = time.Value.Seconds.ToString("00");
                // Milliseconds / 10 gives hundredths, so 987 ms shows as "98".
                c = (time.Value.Milliseconds / 10).ToString("00");
            } else {
                a = "--";
                b = "--";
                c = "--";
            }

            if ((flags & DrawFlags.HorCentre) != 0) {
                if (fed) {
                    pos.X -= bmh * 2;
                } else {
                    pos.X -= bmh;
                }
            }

            DrawTimeBit(batch, pos, a, color);
            pos.X += bmh;

            DrawTimeBit(batch, pos, ":", color);
            pos.X += bmh;

            DrawTimeBit(batch, pos, b, color);

            if (fed) {
                pos.X += bmh;

                DrawTimeBit(batch, pos, ".", color);
                pos.X += bmh;

                DrawTimeBit(batch, pos, c, color);
            }
        }

        /// <summary>
        /// Draws a section of the time
        /// </summary>
        private static void DrawTimeBit(SpriteBatch batch, Vector2 pos, string str, Color color) {
            // Black time text is drawn at scale 1 without a drop shadow or depth, and is centred
            // by hand.
            if (color == Color.Black) {
                Vector2 size = Global.gamefont.MeasureString(str);
                pos.X -= size.X / 2;

                batch.DrawString(Global.gamefont, str, pos, color);
                return;
            }

            DrawText(batch, pos, str, color, 1, 0.5f, DrawFlags.HorCentre, true);
        }

        /// <summary>
        /// Draws text
        /// </summary>
        public static void DrawText(SpriteBatch batch, string str, Vector2 pos, Color color, float scale) {            
            int index;
            do {
                // "$" starts a 3-character token: "$" followed by a two-digit image index. "Press
                // $01 to jump" draws a key or icon in place of "$01". The text must have two
                // characters after each "$".
                index = str.IndexOf('$');

                if (index != -1) {
                    string a = str.Substring(0, index);
                    string b = str.Substring(index+1, 2);

                    Vector2 size = Global.gamefont.MeasureString(a);

                    batch.DrawString(Global.gamefont, a, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    pos.X += size.X * scale;

                    // With keyboard input, only tokens 01 (Jump) and 03 (ActionPrimary) draw a
                    // key. Other tokens leave a blank KEY_SPACE gap.
                    if (Input.keysused) {
                        Vector2 kpos = pos + new Vector2(16, 20);
                        if (b == "01") {
                            DrawKey(batch, kpos, Color.White, 0.5f, Input.GetMappedKey(Input.GameKey.Jump, 0));
                        }
                        if (b == "03") {
                            DrawKey(batch, kpos, Color.White, 0.5f, Input.GetMappedKey(Input.GameKey.ActionPrimary, 0));
                        }
                        
                        pos.X += KEY_SPACE;
                    } else {
                        // With other input, the token's digits index the tutorial icon images.
                        ShugTex tex = GfxMenu.Tutorial.images[int.Parse(b)];
                        tex.Draw(batch, pos, Color.White);

                        pos.X += tex.Width;
                    }
                    str = str.Substring(index+3, str.Length - (index+3));
                }
            } while (index != -1);

            batch.DrawString(Global.gamefont, str, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Measures a a string, taking into account keypresses
        /// </summary>
        public static Vector2 MeasureText(string str) {
            // This must follow the same token rules as DrawText so that measured and drawn widths
            // agree. Here icon width is not scaled and there is no scale parameter.
            Vector2 size = Vector2.Zero;

            int index;
            do {
                index = str.IndexOf('$');

                if (index != -1) {
                    string a = str.Substring(0, index);

                    Vector2 siz = Global.gamefont.MeasureString(a);
                    size.X += siz.X;
                    if (size.Y < siz.Y) {
                        size.Y = siz.Y;
                    }

                    string b = str.Substring(index + 1, 2);
                    if (Input.keysused) {
                        size.X += KEY_SPACE;
                    } else {
                        ShugTex tex = GfxMenu.Tutorial.images[int.Parse(b)];
                        size.X += tex.Width;
                        if (size.Y < tex.Height) {
                            size.Y = tex.Height;
                        }
                    }
                    str = str.Substring(index + 3, str.Length - (index + 3));
                }
            } while (index != -1);

            Vector2 mysize = Global.gamefont.MeasureString(str);
            size.X += mysize.X;
            if (size.Y < mysize.Y) {
                size.Y = mysize.Y;
            }

            return size;
        }

        /// <summary>
        /// Breaks up a string so that all lines are below the specified distance
        /// </summary>
        public static string LineBreak(string text, float maxwidth, bool even = false) {
            string output = "";
            string[] lines = text.Split('\n');

            for (int i = 0; i < lines.Length; i++) {
                if (even) {
                    int splits = 0;
                    string split;
                    Vector2 size;

                    // Tries 1, 2, 3 and so on equal-width lines until the widest fits, or until
                    // no further split is possible.
                    do {
                        splits++;
                        split = LineSplit(lines[i], splits);
                        size = Global.gamefont.MeasureString(split);
                    } while (size.X > maxwidth && split.Split('\n').Length == splits);

                    lines[i] = split;
                } else {
                    lines[i] = UnevenBreak(lines[i], maxwidth);
                }
            }

            foreach (string l in lines) {                
                output += l + '\n';
            }

            // Drops the trailing newline added after the last line.
            output = output.Remove(output.Length-1, 1);

            return output;
        }

        /// <summary>
        /// Convert a string to an array of lines using new line character
        /// </summary>
        public static string[] NewLinesToArray(string text) {
            string[] retval;

            // Calculate how many new lines
            int num = 1;
            for (int i = 0; i < text.Length; i++) {
                if (text[i] == '\n') {
                    num++;
                }
            }

            retval = new string[num];

            int index;
            int j = 0;

            do {
                index = text.IndexOf('\n');

                if (index != -1) {
                    retval[j++] = text.Substring(0, index);
                    text = text.Substring(index + 1, text.Length - (index + 1));
                }
            } while (index != -1);
            retval[j] = text;

            return retval;
        }

        /// <summary>
        /// Convert a string array to a string with each element seperataed by a new line
        /// </summary>
        public static string ArrayToNewLines(string[] lines) {
            string text = "";

            for (int i = 0; i < lines.Length; i++) {
                if (i > 0) {
                    text += '\n';
                }
                text += lines[i];                
            }

            return text;
        }


        /// <summary>
        /// Breaks up a line so that no line is greater than a width at the cost of uneven line widths
        /// </summary>
        private static string UnevenBreak(string line, float maxwidth) {
            int indexleft = -1;
            int indexright;

            Vector2 size = Global.gamefont.MeasureString(line);
            // A line strictly narrower than maxwidth is returned as is.
            if (size.X < maxwidth) {
                return line;
            }

            string chunk;
            // Extends the chunk a word at a time until it reaches maxwidth. indexright then holds
            // the last space that still fit.
            do {
                indexright = indexleft;

                do {
                    indexleft++;
                } while (indexleft < line.Length && line[indexleft] != ' ');

                chunk = line.Substring(0, indexleft);
                size = Global.gamefont.MeasureString(chunk);
            } while (size.X < maxwidth);

            // If even the first word is too wide, there is no earlier space to break at, and the
            // line is returned whole.
            if (indexright != -1) {
                chunk = line.Substring(0, indexright);
                string restline = line.Substring(indexright + 1);
                restline = UnevenBreak(restline, maxwidth);

                return chunk + '\n' + restline;
            }

            return line;
        }

        /// <summary>
        /// Break a line up into a specific number of lines of equal length
        /// </summary>
        private static string LineSplit(string line, int count) {
            string chopped;
            string rest;

            if (count == 1) {
                return line;
            }

            int leftindex = -1;
            float lefttrim = 0;
            float leftresttrim = 1000;

            int rightindex = -1;
            float righttrim = 0;
            float rightresttrim = 1000;
            
            // Start looking from the estimated middle space character
            // This way it finds a halfway split quickly
            // And is slightly more efficient
            int midindex = line.Length / count;

            // Search direction: true moves right, false moves left
            bool first = true;

            // Walks spaces outward until there is both a split whose left part is wider and one
            // whose right part is wider, then keeps the more balanced of the two.
            while (midindex >= 0 && midindex < line.Length && (leftindex == -1 || rightindex == -1)) {
                while (midindex >= 0 && midindex < line.Length && line[midindex] != ' ') {
                    if (first) {
                        midindex++;
                    } else {
                        midindex--;
                    }
                }

                // Running off either end stops the outer loop, because it has the same bounds
                // check.
                if (midindex < 0 || midindex >= line.Length) {
                    continue;
                }

                chopped = line.Substring(0, midindex);
                rest = line.Substring(midindex + 1);

                rest = LineSplit(rest, count - 1);

                chopped.Trim();
                rest.Trim();

                Vector2 choppedsize = Global.gamefont.MeasureString(chopped);
                Vector2 restsize = Global.gamefont.MeasureString(rest);

                if (choppedsize.X > restsize.X) {
                    leftindex = midindex;
                    lefttrim = choppedsize.X;
                    leftresttrim = restsize.X;
                    first = false;
                    midindex--;
                } else {
                    rightindex = midindex;
                    righttrim = choppedsize.X;
                    rightresttrim = restsize.X;
                    first = true;
                    midindex++;
                }
            }

            // If one side was never found, its trims stay 0 and 1000, a difference of 1000, so the
            // other side is normally chosen. If neither was found, the line is returned unsplit.
            if (leftindex == -1 && rightindex == -1) {
                return line;
            }
            if (Math.Abs(lefttrim - leftresttrim) < Math.Abs(righttrim - rightresttrim)) {
                chopped = line.Substring(0, leftindex);
                rest = line.Substring(leftindex + 1);
            } else {
                chopped = line.Substring(0, rightindex);
                rest = line.Substring(rightindex + 1);
            }

            rest = LineSplit(rest, count - 1);

            chopped.Trim();
            rest.Trim();

            return chopped + '\n' + rest;
        }
    }
}
