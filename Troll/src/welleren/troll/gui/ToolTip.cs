/*
 * Framed box with three label rows, hidden until show places it next to a control. set_text fills
 * the rows and resizes the box to fit the widest text. show then puts it below the control, or
 * above it when y_up is set, and shifts it sideways to keep it within 0..Troll.UIWidth. hide only
 * clears Visible.
 */
namespace welleren.troll.gui
{
    public class ToolTip : Frame
    {
        private Label[] labels = new Label[3];
        private Control linked = null;
        private bool y_up = false;
        public ToolTip(bool y_up=false)
            : base()
        {
            this.FrameType = 1;
            this.y_up = y_up;
            this.Size = new SizeF(96, 32);
            this.BorderColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(50,50,50,255);
            this.BackColor = Microsoft.Xna.Framework.Color.Black;
            this.Visible = false;
            this.LayerOffset = 5;

            // The label rows sit at Y 4, 12 and 20, starting at X 4 and spanning w minus 8.
            this.labels[0] = new Label("", 4, 4, (int)this.w - 8, 8, 10);
            this.labels[1] = new Label("", 4, 12, (int)this.w-8, 8, 10);
            this.labels[2] = new Label("", 4,20, (int)this.w-8, 8, 10);
            this.labels[0].LayerID = 21;
            this.labels[1].LayerID = 21;
            this.labels[2].LayerID = 21;
            this.set_color(Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray);
            add_child(this.labels[0]);
            add_child(this.labels[1]);
            add_child(this.labels[2]);
        }

        public void show(Control master)
        {
            this.linked = master;
            if(!y_up)
                this.Location = new PointF(master.X, master.B+1);
            else
                this.Location = new PointF(master.X, master.Y - this.H-1);
            // Shifts X by however far tx falls below 0 or tx plus w reaches Troll.UIWidth; with tx
            // at -6, the box moves 6 to the right.
            if (this.tx < 0)
            {
                int off = 0 - this.tx;
                this.X += off;
            }
            else if (this.tx + this.w >= Troll.UIWidth)
            {
                int off = (int)(this.tx + this.w) - Troll.UIWidth;
                this.X -= off;
            }
            this.Visible = true;
        }

        public void hide()
        {
            this.Visible = false;
        }

        public void set_align(int a1, int a2, int a3)
        {
            this.labels[0].Align = a1;
            this.labels[1].Align = a2;
            this.labels[2].Align = a3;
        }

        public void set_color(Microsoft.Xna.Framework.Color c1, Microsoft.Xna.Framework.Color c2, Microsoft.Xna.Framework.Color c3)
        {
            this.labels[0].ForeColor = c1;
            this.labels[1].ForeColor = c2;
            this.labels[2].ForeColor = c3;
        }

        public void set_text(string t1, string t2 = "", string t3 = "")
        {
            this.labels[0].Text = t1;
            this.labels[1].Text = t2;
            this.labels[2].Text = t3;
            float size1 = Font.measure(t1, true);
            float size2 = Font.measure(t2, true);
            float size3 = Font.measure(t3, true);
            // Measured widths are divided by Troll.uiscale before sizing: a measure of 120 at
            // uiscale 2 gives 60, so W becomes 68, with 4 of padding on each side.
            size1 /= Troll.uiscale;
            size2 /= Troll.uiscale;
            size3 /= Troll.uiscale;

            float maxsize = 0;
            if (size1 > maxsize)
                maxsize = size1;
            if (size2 > maxsize)
                maxsize = size2;
            if (size3 > maxsize)
                maxsize = size3;
            // When all three strings are empty the maximum stays 0, so W falls back to the
            // constructor's 96.
            if (maxsize > 0)
                this.W = maxsize + 8;
            else
                this.W = 96;
            this.labels[0].W = this.w - 8;
            this.labels[1].W = this.w - 8;
            this.labels[2].W = this.w - 8;

            // H drops by 8 for each trailing empty line: 32 for three lines, 24 when only t3 is
            // empty, and 16 when t2 and t3 are both empty. An empty t2 with a non-empty t3 keeps
            // 32.
            float size = 32;
            if (t2 == "" && t3 == "")
                size -= 16;
            else if (t3 == "")
                size -= 8;
            this.H = size;
        }
    }
}
