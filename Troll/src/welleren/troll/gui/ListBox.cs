/*
 * Scrollable list of ListElement rows with a scroll bar on the right, built from two Image
 * children: backcursor as the track and cursor as the thumb. add appends a row and sets
 * visible_count and invisible_count, which bound scrolling. update_idx scrolls by moving every
 * row's Y and hiding rows whose Y is below 0 or whose B passes h. Clicks, the wheel and the select
 * methods all funnel into this layout and fire select_an_item or select_an_disabled_item.
 * current_idx is shared: update_idx and the scroll bar treat it as the first row shown, while
 * clicks and the select methods set it to the chosen row.
 */
using System.Collections.Generic;

namespace welleren.troll.gui
{
    public class ListBox : Control
    {
        private List<ListElement> elements = new List<ListElement>();
        /// <summary>
        /// Starts at 0; update_idx keeps it within 0..invisible_count, and select_offset keeps it
        /// within 0..Count-1.
        /// </summary>
        private int current_idx = 0;
        private Image cursor = null;
        private Image backcursor = null;
        /// <summary>
        /// visible_count is h divided by the last added row's H; invisible_count is the remainder
        /// of the rows, never below 0, and is the largest scroll position.
        /// </summary>
        private int visible_count = 0;
        private int invisible_count = 0;
        /// <summary>
        /// Index of the first row shown, recomputed by each layout pass; it is -1 while a pass runs
        /// and stays -1 if no row ends up visible.
        /// </summary>
        private int start_idx = 0;
        /// <summary>
        /// Opaque dark blue used for the chosen row in place of the stripe colours.
        /// </summary>
        private Microsoft.Xna.Framework.Color select_color = 
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(0,0,50,255);
        public delegate void d_select_an_item(ListElement element);
        public event d_select_an_item select_an_item = null;
        /// <summary>
        /// Fired in place of select_an_item for disabled rows; select_offset and select_item_byid
        /// also fire it with null when the list is empty, so handlers must accept null.
        /// </summary>
        public event d_select_an_item select_an_disabled_item = null;
        /// <summary>
        /// When false, a click clears every other selection first; when true, clicks toggle rows
        /// independently.
        /// </summary>
        public bool multi_selection = false;

        /// <summary>
        /// Both scroll bar images start hidden, and add shows them once there are more rows than
        /// fit.
        /// </summary>
        public ListBox()
            : base()
        {
            this.backcursor = new Image(Sprite.get_m("gui.white"));
            this.backcursor.Size = new SizeF(5,16);
            this.backcursor.set_color(Microsoft.Xna.Framework.Color.Black);
            this.backcursor.BypassAll = true;
            this.backcursor.Visible = false;
            this.add_child(this.backcursor);

            this.cursor = new Image(Sprite.get_m("gui.scrollcursor"));
            this.cursor.Size = new SizeF(4,16);
            this.cursor.BypassAll = true;
            this.cursor.Visible = false;
            this.add_child(this.cursor);
            this.mousedown += new d_event_mousebasic(ListBox_mousedown);
            this.mousemove += new d_event_mousebasic(ListBox_mousemove);
            this.mousewheel += new d_event_mousewheel(ListBox_mousewheel);
        }

        void ListBox_mousemove(Control control,int x, int y, int button)
        {
            // Dragging with any button held where x is beyond w minus 10 maps y onto a scroll
            // position. With h 160, y 80 and invisible_count 6, the ratio is 0.5 and current_idx
            // becomes 3; update_idx(0) then clamps it and lays the rows out.
            if (button > 0)
            {
                if (x > this.w - 10)
                {
                    float ratio = y / this.h;
                    this.current_idx = (int)(this.invisible_count * ratio);
                    this.update_idx(0);
                }
            }
        }

        void ListBox_mousewheel(Control control, int x, int y, int offset)
        {
            // A negative wheel offset scrolls one row down and a positive one scrolls one row up;
            // zero does nothing.
            if (offset < 0)
            {
                this.update_idx(1);
            }
            else if (offset > 0)
            {
                this.update_idx(-1);
            }
        }

        void ListBox_mousedown(Control control, int x, int y, int button)
        {
            // A click with x beyond w minus 6 is a scroll bar jump, mapped the same way as a drag;
            // any other click picks a row.
            if (x > this.w - 6)
            {
                float ratio = y / this.h;
                this.current_idx = (int)(this.invisible_count * ratio);
                this.update_idx(0);
            }
            else
            {
                // In single selection every row is cleared first, so the toggle below always turns
                // the clicked row on.
                if (!multi_selection)
                {
                    for (int i = 0; i < this.elements.Count; i++)
                    {
                        ListElement element = this.elements[i];
                        element.selected = false;
                    }
                }
                for (int i = 0; i < this.elements.Count;i++ )
                {
                    ListElement element = this.elements[i];
                    // A row is hit when it is shown and y lies between its Y and B, inclusive.
                    if (element.Visible && y >= element.Y && y <= element.B)
                    {
                        if (element.disabled)
                        {
                            if (select_an_disabled_item != null)
                                select_an_disabled_item(element);
                        }
                        else
                        {
                            // select_an_item fires only when the toggle turns a row on, so
                            // deselecting in multi selection raises nothing. Disabled rows keep
                            // their state and only raise select_an_disabled_item.
                            element.selected = !element.selected;
                            if (element.selected && select_an_item != null)
                                select_an_item(element);
                            if (element.selected)
                                this.current_idx = i;
                            // Single selection stops at the first enabled hit; a disabled hit does
                            // not end the search.
                            if (!multi_selection)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Repaints stripes on every row, alpha 50 on even indexes and 100 on odd ones. Only
            // the row at current_idx then gets select_color, so other selected rows in multi
            // selection show stripes until update_idx repaints them.
            for (int i = 0; i < this.elements.Count; i++)
            {
                ListElement element = this.elements[i];
                if (i % 2 == 0)
                    element.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 50);
                else
                    element.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0,0, 100);
            }
            // current_idx can be past the end, for example after clear, so it is checked
            // before indexing.
            if (this.current_idx < this.elements.Count)
            {
                ListElement e = this.elements[this.current_idx];
                if (e.selected)
                    e.BackColor = this.select_color;
            }
        }

        public override void update()
        {
            base.update();
            // The thumb moves only while shown, and add and remove show it only when
            // invisible_count is positive, so the division below never has a zero divisor.
            if (this.cursor.Visible)
            {
                this.backcursor.X = this.w - 5;
                this.backcursor.Y = 0;
                this.backcursor.H = this.h;

                this.cursor.X = this.w - 4;
                // The thumb is placed 8 above its slot: with h 160, invisible_count 4 and
                // current_idx 2 it lands at 40 times 2 minus 8, which is 72. It is then clamped so
                // that Y is at least 0 and B is at most h.
                this.cursor.Y = (this.h / this.invisible_count) * this.current_idx - 8;
                if (this.cursor.Y < 0)
                    this.cursor.Y = 0;
                if (this.cursor.B > this.h)
                    this.cursor.Y = this.h - this.cursor.H;
            }

            // Every row gets its item_update hook each frame, whether shown or not.
            foreach (ListElement e in this.elements)
                e.item_update();
        }

        public void add(ListElement element)
        {
            this.elements.Add(element);
            this.add_child(element);

            // Rows are sized to w minus 10, which keeps them clear of the scroll bar at w minus 5.
            // They are placed relative to the current scroll: with current_idx 2, the fifth row
            // goes to (4 minus 2) times H.
            element.Size = new SizeF(this.w - 10, element.H);
            element.Y = (this.elements.Count - 1 - this.current_idx) * element.H;
            if (element.Y < 0)
                element.Visible = false;
            else if (element.B > this.h)
                element.Visible = false;
            // visible_count uses only this row's H, so the counts hold only while all rows share
            // one H. With h 100 and H 20, five rows fit, and an eighth row gives invisible_count 3
            // and shows the scroll bar.
            this.visible_count = (int)(this.h / element.H);
            this.invisible_count = this.elements.Count - this.visible_count;
            if (this.invisible_count <= 0)
            {
                this.invisible_count = 0;
                this.cursor.Visible = false;
                this.backcursor.Visible = false;
            }
            else
            {
                this.cursor.Visible = true;
                this.backcursor.Visible = true;
            }
            // The row takes the list's layer and then gets its just_added hook once it is a child
            // and positioned. Back colours are not set here; they appear on the next click or
            // layout pass.
            element.LayerID = this.layer_id;
            element.just_added(this);
        }

        public void update_idx(int offset)
        {
            // Clamps to 0..invisible_count so the last page ends on the last row. Row i then goes
            // to (i minus current_idx) times H, which makes current_idx the top row: with
            // current_idx 2, H 20 and h 100, rows 2 to 6 are shown (row 6 with B exactly 100) and
            // row 7 is hidden.
            this.current_idx += offset;
            if (this.current_idx < 0)
                this.current_idx = 0;
            if (this.current_idx > this.invisible_count)
                this.current_idx = this.invisible_count;
            this.start_idx = -1;
            for (int i = 0; i < this.elements.Count; i++)
            {
                ListElement e = this.elements[i];
                e.Y = (i - this.current_idx) * e.H;
                e.Visible = true;
                if (i % 2 == 0)
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 50);
                else
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 100);
                // Every selected row gets select_color here, unlike in the click handler.
                if (e.selected)
                    e.BackColor = this.select_color;
                if (e.Y < 0)
                    e.Visible = false;
                else if (e.B > this.h)
                    e.Visible = false;

                // start_idx records the first row shown; select_offset and select_item_byid use it
                // to decide whether to scroll.
                if (this.start_idx == -1 && e.Visible)
                    this.start_idx = i;
            }
        }

        public void remove(ListElement element)
        {
            this.elements.Remove(element);
            this.rmv_child(element);
            // The rows below move up, and the counts and scroll bar follow.
            this.invisible_count = System.Math.Max(0, this.elements.Count - this.visible_count);
            this.cursor.Visible = this.backcursor.Visible = this.invisible_count > 0;
            // update_idx(0) also pulls current_idx back within the new invisible_count, so the
            // list cannot stay scrolled past its end.
            this.update_idx(0);
        }

        public void clear()
        {
            // Rows are detached as children before the list is emptied; visible_count,
            // invisible_count and the scroll bar's visibility keep their last values until the
            // next add.
            foreach (ListElement e in this.elements)
                this.rmv_child(e);
            this.elements.Clear();
            this.current_idx = 0;
            this.start_idx = 0;
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
        }

        public void select_offset(int offset)
        {
            // An empty list raises select_an_disabled_item with null and changes nothing else.
            if (this.elements.Count == 0)
            {
                if (this.select_an_disabled_item != null)
                    this.select_an_disabled_item(null);
                return;
            }
            this.current_idx += offset;
            // Moving past either end wraps. With five rows, -1 from row 0 gives row 4 and +1 from
            // row 4 gives row 0, and any larger overshoot also lands on the far end rather than on
            // a modular position.
            if (this.current_idx < 0)
                this.current_idx = this.elements.Count-1;
            else if (this.current_idx >= this.elements.Count)
                this.current_idx = 0;

            // offset_i is minus the first row to show. For example, with visible_count 5, jumping
            // to row 7 gives -(7-4) = -3, so rows 3 to 7 are shown. A row above the view becomes
            // the first row shown.
            int offset_i = 0;
            // Row 0 always brings the list back to the top.
            if (this.current_idx == 0)
                offset_i = 0;
            else if (this.current_idx < this.start_idx)
            {
                // A row above the first one shown becomes the new first row.
                offset_i = -this.current_idx;
            }
            else if (this.current_idx < this.start_idx + visible_count && this.current_idx > visible_count-1)
            {
                // A row already in view, beyond the first page, keeps the current scroll.
                offset_i = -this.start_idx;
            }
            else if (this.current_idx > visible_count-1)
            {
                // A row below the view scrolls the list so that it becomes the last row shown.
                offset_i = this.current_idx - (visible_count-1);
                offset_i = -offset_i;
            }
            else
            {
                // Otherwise the row lies on the first page and the current scroll is kept.
                offset_i = -this.start_idx;
            }
            // Unlike update_idx, this pass positions rows with offset_i rather than current_idx.
            // It marks only the chosen row selected and clears every other row, even in multi
            // selection.
            this.start_idx = -1;
            for (int i = 0; i < this.elements.Count; i++)
            {
                ListElement e = this.elements[i];
                e.Visible = true;
                e.Y = (i + offset_i) * e.H;
                if (i % 2 == 0)
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 50);
                else
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 100);
                if (e.Y < 0)
                    e.Visible = false;
                else if (e.B > this.h)
                    e.Visible = false;

                if (this.start_idx == -1 && e.Visible)
                    this.start_idx = i;
                if (i == this.current_idx)
                    e.selected = true;
                else
                    e.selected = false;
            }


            // The chosen row raises exactly one of the two events, depending on its disabled flag,
            // and then gets select_color.
            ListElement el = this.elements[this.current_idx];
            if(el.disabled && this.select_an_disabled_item != null)
                this.select_an_disabled_item(el);
            else if(!el.disabled && this.select_an_item != null)
                this.select_an_item(el);
            if (el.selected)
                el.BackColor = this.select_color;

        }

        /// <summary>
        /// Uses the same layout and events as select_offset, but idx is taken as given with no wrap
        /// or clamp, so it must be within 0..Count-1 for the row lookup after the layout.
        /// </summary>
        public void select_item_byid(int idx)
        {
            if (this.elements.Count == 0)
            {
                if (this.select_an_disabled_item != null)
                    this.select_an_disabled_item(null);
                return;
            }
            this.current_idx = idx;

            int offset_i = 0;
            if (this.current_idx == 0)
                offset_i = 0;
            else if (this.current_idx < this.start_idx)
            {
                offset_i = -this.current_idx;
            }
            else if (this.current_idx < this.start_idx + visible_count && this.current_idx > visible_count - 1)
            {
                offset_i = -this.start_idx;
            }
            else if (this.current_idx > visible_count - 1)
            {
                offset_i = this.current_idx - (visible_count - 1);
                offset_i = -offset_i;
            }
            else
            {
                offset_i = -this.start_idx;
            }
            this.start_idx = -1;
            for (int i = 0; i < this.elements.Count; i++)
            {
                ListElement e = this.elements[i];
                e.Visible = true;
                e.Y = (i + offset_i) * e.H;
                if (i % 2 == 0)
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 50);
                else
                    e.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 100);
                if (e.Y < 0)
                    e.Visible = false;
                else if (e.B > this.h)
                    e.Visible = false;

                if (this.start_idx == -1 && e.Visible)
                    this.start_idx = i;
                if (i == this.current_idx)
                    e.selected = true;
                else
                    e.selected = false;
            }

            ListElement el = this.elements[this.current_idx];
            if (el.disabled && this.select_an_disabled_item != null)
                this.select_an_disabled_item(el);
            else if (!el.disabled && this.select_an_item != null)
                this.select_an_item(el);
            if (el.selected)
                el.BackColor = this.select_color;

        }

        /// <summary>
        /// Passes one focus flag down to every row; the method is virtual, so subclasses can extend
        /// it.
        /// </summary>
        public virtual void set_winfocus(bool v)
        {
            foreach (ListElement element in this.elements)
                element.winfocus = v;
        }
    }
}
