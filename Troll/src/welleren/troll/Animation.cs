/*
 * Builds an animation's frame list from comma-separated grid indices over a texture sheet, and
 * stores its playback rate. Each Frame is a w×h cell placed at the base point bx,by plus an index
 * times the grid step gx,gy. AnimationController then steps through the frames at ips frames per
 * unit of Time.elapsedf.
 */
using System;

namespace welleren.troll
{
    public class Animation
    {        
        public string name = "";
        public float ips = 1.0f;
        public Frame[] frames = null;

        public Animation(string name){
            this.name = name;
        }

        public void set_data(float ips){
            this.ips = ips;
        }

        /// <summary>
        /// Only the first non-empty list is used, checked in the order cols, rows, frames. If all
        /// three are empty, the existing frames array is kept. Example: cols "0,2" with bx 10 and
        /// gx 32 gives frames at x 10 and x 74, both at y = by.
        /// </summary>
        public void get_xml_line_frames(TrollTexture texture, string cols, string rows, string frames, int bx, int by, int w, int h, int gx, int gy){
            string[] table = null;

            if (cols.Length > 0)
            {
                table = cols.Split(',');
                this.frames = new Frame[table.Length];

                for (int i = 0; i < table.Length; i++){
                    int x = bx;
                    int y = by;

                    x += Convert.ToInt32(table[i]) * gx;

                    Frame f = new Frame(texture, x, y, w, h);
                    this.frames[i] = f;
                }                
            }
            else if (rows.Length > 0)
            {
                table = rows.Split(',');
                this.frames = new Frame[table.Length];

                for (int i = 0; i < table.Length; i++)
                {
                    int x = bx;
                    int y = by;

                    y += Convert.ToInt32(table[i]) * gy;

                    Frame f = new Frame(texture, x, y, w, h);
                    this.frames[i] = f;
                }
            }
            else if (frames.Length > 0)
            {
                // Entries are read as column,row pairs, so "1,0,1,1" gives two frames, at (bx+gx,
                // by) and at (bx+gx, by+gy).
                table = frames.Split(',');
                this.frames = new Frame[table.Length / 2];

                for (int i = 0; i < table.Length; i += 2)
                {
                    int x = bx;
                    int y = by;

                    x += Convert.ToInt32(table[i]) * gx;
                    y += Convert.ToInt32(table[i + 1]) * gy;

                    Frame f = new Frame(texture, x, y, w, h);
                    this.frames[i/2] = f;
                }
            }
        }
    }
}
