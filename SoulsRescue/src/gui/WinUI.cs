/*
 * Draws the four latest log lines in a 40 px frame at the bottom-left of the UI. The lines are
 * fetched from Log only when its last date is newer than the one seen before. Each line is a
 * sequence of text pieces. A piece starting with "|c|" followed by six hex digits sets the font
 * colour for the following pieces instead of being printed.
 */
using System;
using welleren.troll.gui;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using welleren.troll;
using System.Globalization;
using Frame = welleren.troll.gui.Frame;

namespace welleren.soulsrescue.roguelike.gui
{
    class WinUI : Frame
    {
        /// <summary>
        /// Starting at MinValue makes the first update fetch the log.
        /// </summary>
        DateTime last_log_date = DateTime.MinValue;
        List<Log.LogInfo> logs = null;
        public WinUI()
        {
            ForeColor = Color.White;
            Rect = new RectangleF(0, Troll.UIHeight - 40, Troll.UIWidth / 2, 40);
        }

        public override void update()
        {
            DateTime d = Log.get_last_date();
            if (d > last_log_date)
            {
                last_log_date = d;
                // Only the latest four entries are kept, matching the four 8 px rows that fit the
                // frame.
                logs = Log.get_last(4);
            }
            base.update();
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            if (logs != null && logs.Count > 0)
            {
                int offset = 0;
                foreach (Log.LogInfo tinfo in logs)
                {
                    // Each line starts 16 px in and 8 px lower than the previous one, and the font
                    // is reset to fore_color before it.
                    Font.set(tx + 16, ty + 4 + offset, w, h, 0, fore_color);
                    draw_log_line(tinfo);
                    offset += 8;
                }
            }
        }

        private void draw_log_line(Log.LogInfo info)
        {

            for (int i = 0; i < info.text.Length; i++)
            {
                string txt = info.text[i];
                // "|c|8a8a8a" splits into the hex pairs 8a, 8a and 8a, giving the opaque colour
                // 138,138,138; the piece itself is not printed.
                if (txt.StartsWith("|c|"))
                {
                    string color1 = txt.Substring(3, 2);
                    string color2 = txt.Substring(5, 2);
                    string color3 = txt.Substring(7, 2);
                    int rouge = int.Parse(color1, NumberStyles.HexNumber);
                    int vert = int.Parse(color2, NumberStyles.HexNumber);
                    int bleu = int.Parse(color3, NumberStyles.HexNumber);
                    Font.set(Color.FromNonPremultiplied(rouge, vert, bleu, 255));
                    continue;
                }
                else // print text
                {
                    Font.print(txt);
                }
            }
        }
    }
}
