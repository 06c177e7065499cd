/*
 * Base GUI control for a sprite-drawn interface. Each control owns sprites that form a stretchable
 * framed box, keeps its rectangle relative to its parent, and passes mouse input down a tree of
 * child controls. Static init_model loads the shared sprite models once. Each constructor then
 * builds per-instance sprites from those models through define_sprite, so init_model has to run
 * before the first Control is created. Any change to position or size goes through calcul_bounds,
 * which turns the relative rectangle into absolute pixels, lays out the frame pieces and recurses
 * into the children. Each frame, update and draw walk the tree, and the gui_mouse_* methods
 * hit-test the absolute rectangle, offer the event to the children first, and raise the control's
 * own event only when no child took it.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Control
    {
        /// <summary>
        /// Fills the five static model tables that all controls share. The order of the entries is
        /// the layout contract that calcul_bounds relies on. Background tables run row by row from
        /// top-left to bottom-right, with index 4 as the centre. Border tables follow the same
        /// order without the centre, so index 3 is left and index 4 is right. The title table holds
        /// left, middle and right.
        /// </summary>
        public static void init_model()
        {
            model_title_0 = new SpriteModel[3];
            model_border_0 = new SpriteModel[8];
            model_border_1 = new SpriteModel[8];
            model_back_0 = new SpriteModel[9];
            model_back_1 = new SpriteModel[9];

            int a = 0;

            model_border_0[a++] = Sprite.get_m("gui.window_border_leftup");
            model_border_0[a++] = Sprite.get_m("gui.window_border_up");
            model_border_0[a++] = Sprite.get_m("gui.window_border_rightup");

            model_border_0[a++] = Sprite.get_m("gui.window_border_left");
            model_border_0[a++] = Sprite.get_m("gui.window_border_right");

            model_border_0[a++] = Sprite.get_m("gui.window_border_leftdown");
            model_border_0[a++] = Sprite.get_m("gui.window_border_down");
            model_border_0[a++] = Sprite.get_m("gui.window_border_rightdown");

            a = 0;

            // The _1 sets are used only when FrameType is 1; the _0 sets serve every other frame
            // type below 10.
            model_border_1[a++] = Sprite.get_m("gui.button_border_leftup");
            model_border_1[a++] = Sprite.get_m("gui.button_border_up");
            model_border_1[a++] = Sprite.get_m("gui.button_border_rightup");

            model_border_1[a++] = Sprite.get_m("gui.button_border_left");
            model_border_1[a++] = Sprite.get_m("gui.button_border_right");

            model_border_1[a++] = Sprite.get_m("gui.button_border_leftdown");
            model_border_1[a++] = Sprite.get_m("gui.button_border_down");
            model_border_1[a++] = Sprite.get_m("gui.button_border_rightdown");

            a = 0;

            model_back_0[a++] = Sprite.get_m("gui.window_leftup");
            model_back_0[a++] = Sprite.get_m("gui.window_up");
            model_back_0[a++] = Sprite.get_m("gui.window_rightup");

            model_back_0[a++] = Sprite.get_m("gui.window_left");
            model_back_0[a++] = Sprite.get_m("gui.window_center");
            model_back_0[a++] = Sprite.get_m("gui.window_right");

            model_back_0[a++] = Sprite.get_m("gui.window_leftdown");
            model_back_0[a++] = Sprite.get_m("gui.window_down");
            model_back_0[a++] = Sprite.get_m("gui.window_rightdown");

            a = 0;

            model_back_1[a++] = Sprite.get_m("gui.button_leftup");
            model_back_1[a++] = Sprite.get_m("gui.button_up");
            model_back_1[a++] = Sprite.get_m("gui.button_rightup");

            model_back_1[a++] = Sprite.get_m("gui.button_left");
            model_back_1[a++] = Sprite.get_m("gui.button_center");
            model_back_1[a++] = Sprite.get_m("gui.button_right");

            model_back_1[a++] = Sprite.get_m("gui.button_leftdown");
            model_back_1[a++] = Sprite.get_m("gui.button_down");
            model_back_1[a++] = Sprite.get_m("gui.button_rightdown");

            a = 0;

            model_title_0[a++] = Sprite.get_m("gui.window_title_leftup");
            model_title_0[a++] = Sprite.get_m("gui.window_title_up");
            model_title_0[a++] = Sprite.get_m("gui.window_title_rightup");
        }
        /// <summary>
        /// Every handler receives the control that raised the event. The mouse variants receive
        /// coordinates relative to that control's absolute top-left corner, as the gui_mouse_*
        /// methods compute them.
        /// </summary>
        public delegate void d_event_basic(Control control);
        public delegate void d_event_mousebasic(Control control, int x, int y, int button);
        public delegate void d_event_mousebutton(Control control, int button);
        public delegate void d_event_mousewheel(Control control, int x, int y, int offset);
        public event d_event_basic gotfocus = null;
        public event d_event_basic lostfocus = null;
        public event d_event_basic gotover = null;
        public event d_event_basic lostover = null;
        public event d_event_mousebasic mousedown = null;
        public event d_event_mousebasic mouseup = null;
        public event d_event_mousebasic mousemove = null;
        public event d_event_mousewheel mousewheel = null;
        /// <summary>
        /// Field initializers have already run when define_sprite is called, so the first sprite
        /// set is built for frame type 0, with white colours and layer 0.
        /// </summary>
        public Control()
        {
            gui = Gui.instance;
            define_sprite();
        }
        /// <summary>
        /// title_background is stored before define_sprite runs, so the three title sprites get
        /// created; setting TitleBackground later does not create them.
        /// </summary>
        public Control(bool title_background)
        {
            gui = Gui.instance;
            this.title_background = title_background;
            define_sprite();
        }
        /// <summary>
        /// Rebuilds this control's sprite arrays from the static models and drops the previous
        /// arrays. Frame type 1 picks the button models, and any other value below 10 picks the
        /// window models; both build 9 background and 8 border sprites, plus 3 title sprites when
        /// title_background is set. Type 10 builds one flat sprite each, and values above 10 assign
        /// nothing. New sprites take the current layer_id and colours but get no position until
        /// calcul_bounds runs.
        /// </summary>
        private void define_sprite()
        {
            Sprite s = null;
            SpriteModel[] models_back = model_back_0;
            SpriteModel[] models_border = model_border_0;
            if (frame_type == 1)
            {
                models_back = model_back_1;
                models_border = model_border_1;
            }

            if (frame_type < 10)
            {
                sprites_back = new Sprite[9];
                sprites_border = new Sprite[8];

                for(int a = 0; a < 9; a++)
                {
                    s = new Sprite(models_back[a]);
                    s.LayerID = layer_id;
                    s.set_color(background_color);
                    // Like every sprite built here, it is unlinked from scrolling and linked to
                    // the UI scale.
                    s.scroll_linked = false;
                    s.linked_ui_scale = true;
                    sprites_back[a] = s;
                }
                for (int a = 0; a < 8; a++)
                {
                    s = new Sprite(models_border[a]);
                    s.LayerID = layer_id;
                    s.set_color(border_color);
                    s.scroll_linked = false;
                    s.linked_ui_scale = true;
                    sprites_border[a] = s;
                }

                if (title_background)
                {
                    sprites_title = new Sprite[3];
                    for (int a = 0; a < 3; a++)
                    {
                        s = new Sprite(model_title_0[a]);
                        s.LayerID = layer_id;
                        // Title pieces ignore background_color and BackColor and stay white.
                        s.set_color(Color.White);
                        s.scroll_linked = false;
                        s.linked_ui_scale = true;
                        sprites_title[a] = s;
                    }
                }
            }
            else
            if (frame_type == 10)
            {
                // Both flat sprites share one model and differ only by colour; calcul_bounds
                // insets the background by one pixel so the border colour shows around it.
                SpriteModel sm = Sprite.get_m("gui.white");
                sprites_back = new Sprite[1];
                sprites_border = new Sprite[1];
                s = new Sprite(sm);
                s.LayerID = layer_id;
                s.set_color(border_color);
                s.scroll_linked = false;
                s.linked_ui_scale = true;
                sprites_border[0] = s;
                s = new Sprite(sm);
                s.LayerID = layer_id;
                s.set_color(background_color);
                s.scroll_linked = false;
                s.linked_ui_scale = true;
                sprites_back[0] = s;
            }
        }
        /// <summary>
        /// When true, mouse down and mouse wheel still run this control's handler but report the
        /// event to the caller as unhandled.
        /// </summary>
        public bool top_control = false;
        private string name = "";
        /// <summary>
        /// Setting the name also registers this control with the Gui under that name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value;gui.add_control_by_name(value, this); }
        }
        /// <summary>
        /// tx, ty, tr and tb are the absolute integer left, top, right and bottom edges, derived in
        /// calcul_bounds from x, y, w and h plus the parent's tx and ty. Mouse hit tests and sprite
        /// placement use these, not x and y.
        /// </summary>
        protected int tx = 0;
        protected int ty = 0;
        protected int tr = 0;
        protected int tb = 0;
        /// <summary>
        /// Absolute position before the last move; update compares it with tx and ty to decide
        /// whether to call moved().
        /// </summary>
        protected int old_tx = 0;
        protected int old_ty = 0;
        /// <summary>
        /// Free-use values; nothing in this class reads them.
        /// </summary>
        public int id1 = 0;
        public int id2 = 0;
        public int id3 = 0;
        public int id4 = 0;
        public int id5 = 0;
        public object tag = null;
        /// <summary>
        /// Position is relative to the parent; r and b are x + w and y + h in the same relative
        /// space.
        /// </summary>
        protected float x;
        protected float y;
        protected float w;
        protected float h;
        protected float r;
        protected float b;
        /// <summary>
        /// Extra tolerance added around the absolute rectangle in every mouse hit test; with tx 10
        /// and mouse_marge_x 4, a press at mx 6 still counts as inside.
        /// </summary>
        public float mouse_marge_x = 0.0f;
        public float mouse_marge_y = 0.0f;
        public float mouse_marge_r = 0.0f;
        public float mouse_marge_b = 0.0f;

        /// <summary>
        /// No method in this class reads these margins.
        /// </summary>
        public float margin_left = 0.0f;
        public float margin_top = 0.0f;
        public float margin_right = 0.0f;
        public float margin_bottom = 0.0f;
        /// <summary>
        /// Each setter stores one component and then calls calcul_bounds, which also repositions
        /// every child. Setting several of these in a row repeats that work, while Rect, Location
        /// and Size set all their parts before a single recalculation.
        /// </summary>
        public float X
        {
            get { return x; }
            set { x = value; calcul_bounds(); }
        }
        public float Y
        {
            get { return y; }
            set { y = value; calcul_bounds(); }
        }
        public float W
        {
            get { return w; }
            set { w = value; calcul_bounds(); }
        }
        public float H
        {
            get { return h; }
            set { h = value; calcul_bounds(); }
        }
        /// <summary>
        /// Read-only; calcul_bounds keeps R and B up to date.
        /// </summary>
        public float R
        {
            get { return r; }
        }
        public float B
        {
            get { return b; }
        }
        public RectangleF Rect
        {
            get { return new RectangleF(x, y, w, h); }
            set
            {
                x = value.Left; y = value.Top; w = value.Width; h = value.Height;
                calcul_bounds();
            }
        }
        public PointF Location
        {
            get { return new PointF(x, y); }
            set { x = value.x; y = value.y; calcul_bounds(); }
        }
        public SizeF Size
        {
            get { return new SizeF(w, h); }
            set { w = value.w; h = value.h; calcul_bounds(); }
        }
        /// <summary>
        /// Values below 10 give nine-slice frames: 1 uses button art with 8-pixel corners, and the
        /// others use window art with 16-pixel corners. 10 gives a flat box. Setting FrameType
        /// rebuilds the sprites but does not call calcul_bounds, so the new sprites get their
        /// positions only when calcul_bounds runs again.
        /// </summary>
        private int frame_type = 0;
        public int FrameType
        {
            get { return frame_type; }
            set { frame_type = value; define_sprite(); }
        }
        /// <summary>
        /// These flags decide which sprite groups update and draw process; the sprites exist either
        /// way.
        /// </summary>
        public bool border = false;
        public bool background = false;
        private bool visible = true;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        private bool title_background = false;
        public bool TitleBackground
        {
            get { return title_background; }
            set { title_background = value; }
        }
        /// <summary>
        /// Assigned only by add_child and rmv_child on the parent.
        /// </summary>
        private Control parent = null;
        public Control Parent
        {
            get { return parent; }
        }
        /// <summary>
        /// A public list; adding to it directly skips the parent link, layout and layer setup that
        /// add_child performs.
        /// </summary>
        public List<Control> children = new List<Control>();
        public Gui gui = null;
        private Sprite[] sprites_back = null;
        private Sprite[] sprites_border = null;
        private Sprite[] sprites_title = null;
        /// <summary>
        /// Shared by all instances; init_model fills them and later code only reads them.
        /// </summary>
        private static SpriteModel[] model_border_0 = null;
        private static SpriteModel[] model_border_1 = null;
        private static SpriteModel[] model_back_0 = null;
        private static SpriteModel[] model_back_1 = null;
        private static SpriteModel[] model_title_0 = null;
        public BitmapFont Font
        {
            get { return Gui.instance.font; }
        }
        /// <summary>
        /// The amount this control adds on top of the base layer it was given; layer_id already
        /// includes it.
        /// </summary>
        protected int layer_offset = 0;
        /// <summary>
        /// Shifts layer_id by the difference from the old offset and keeps the base layer. For
        /// example, with layer_id 5 and offset 0, setting 2 gives 7, and setting 0 again returns to
        /// 5. Children receive the new layer_id as their base.
        /// </summary>
        public virtual int LayerOffset
        {
            get { return layer_offset; }
            set
            {
                layer_id += value - layer_offset;
                layer_offset = value;
                for (int a = 0; a < sprites_back.Length; a++)
                    sprites_back[a].LayerID = layer_id;
                for (int a = 0; a < sprites_border.Length; a++)
                    sprites_border[a].LayerID = layer_id;
                if (sprites_title != null)
                {
                    for (int a = 0; a < sprites_title.Length; a++)
                        sprites_title[a].LayerID = layer_id;
                }
                for (int a = 0; a < children.Count; a++)
                    children[a].LayerID = layer_id;
            }
        }
        protected int layer_id = 0;
        public virtual int LayerID
        {
            get { return layer_id; }
            set
            {
                // The given value is a base layer, and this control's own offset is added on top.
                // The result becomes the base for each child, so offsets add up down the tree.
                layer_id = value + layer_offset;
                for (int a = 0; a < sprites_back.Length; a++)
                    sprites_back[a].LayerID = layer_id;
                for (int a = 0; a < sprites_border.Length; a++)
                    sprites_border[a].LayerID = layer_id;
                if (sprites_title != null)
                {
                    for (int a = 0; a < sprites_title.Length; a++)
                        sprites_title[a].LayerID = layer_id;
                }
                for (int a = 0; a < children.Count; a++)
                    children[a].LayerID = layer_id;
            }
        }
        protected bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        protected Color border_color = Color.White;
        /// <summary>
        /// Stored for later rebuilds by define_sprite and applied at once to the existing border
        /// sprites; BackColor does the same for the background sprites.
        /// </summary>
        public Color BorderColor
        {
            get { return border_color; }
            set { border_color = value;
            for (int a = 0; a < sprites_border.Length; a++)
                sprites_border[a].set_color(value);
            }
        }
        protected Color background_color = Color.White;
        public Color BackColor
        {
            get { return background_color; }
            set
            {
                background_color = value;
                for (int a = 0; a < sprites_back.Length; a++)
                    sprites_back[a].set_color(value);
            }
        }
        /// <summary>
        /// Not applied to any sprite in this class.
        /// </summary>
        protected Color fore_color = Color.Black;
        public Color ForeColor
        {
            get { return fore_color; }
            set { fore_color = value; }
        }
        /// <summary>
        /// When true, the control still forwards mouse events to its children but never handles one
        /// itself, so it reports the event as unhandled unless a child took it.
        /// </summary>
        public bool pass_through = false;
        /// <summary>
        /// Each bypass flag makes the matching gui_mouse_* method return false at once, which skips
        /// this control and its whole subtree.
        /// </summary>
        public bool bypass_mousedown = false;
        public bool bypass_mouseup = false;
        public bool bypass_mousemove = false;
        public bool bypass_mousewheel = false;
        /// <summary>
        /// Write-only shortcut that sets all four bypass flags together.
        /// </summary>
        public bool BypassAll
        {
            set { bypass_mousedown = value; bypass_mousemove = value; bypass_mouseup = value;
            bypass_mousewheel = value;
            }
        }
        /// <summary>
        /// When set, all four gui_mouse_* methods return false at once, the same as the bypass
        /// flags.
        /// </summary>
        protected bool no_mouse_event = false;
        protected float no_mouse_event_countdown = 0.0f;
        protected bool mouse_over = false;
        protected bool focused = false;
        public bool Focused
        {
            get { return focused; }
            // Setting true always hands this control to gui.FocusedControl, even if it is already
            // focused. The events fire only on a real change, and focused is updated after the
            // handler runs, so on_gotfocus and on_lostfocus see the previous value.
            set
            {
                if (value) gui.FocusedControl = this;
                if (focused == false & value == true)
                {
                    on_gotfocus();
                    focused = value;
                }
                else if (focused == true && value == false)
                {
                    on_lostfocus();
                    focused = value;
                }
            }
        }

        private void calcul_bounds()
        {
            // a is the corner size in pixels: 16 by default and 8 for frame type 1.
            int a = 16;
            if (frame_type == 1) a = 8;
            // Absolute position is the integer part of x and y plus the parent's absolute
            // position; without a parent, tx and ty keep their current values. On a change, the
            // previous values go to old_tx and old_ty so that update can detect the move.
            if (parent != null)
            {
                int new_tx = (int)x + parent.tx;
                int new_ty = (int)y + parent.ty;
                if (new_tx != tx || new_ty != ty)
                {
                    old_tx = tx;
                    old_ty = ty;
                    tx = new_tx; ty = new_ty;
                    update_true_position();
                }
            }
            // w and h are truncated too: w 100.9 gives tr = tx + 100.
            tr = tx + (int)w;
            tb = ty + (int)h;
            this.r = this.x + w;
            this.b = this.y + h;
            int px = tx;
            int py = ty;
            // The stretchable middle is the size minus both corners. For w 100, h 60 and a 16,
            // wmtaille is 68 and hmtaille is 28, so the top edge spans x+16 to x+84 and the bottom
            // row starts at y+44.
            int taille = a * 2;
            int wmtaille = (int)w  - taille;
            int hmtaille = (int)h - taille;

            if (frame_type < 10)
            {
                // Title pieces fill the top row of the frame, at the same positions as background
                // indices 0 to 2.
                if (title_background && sprites_title != null)
                {
                    sprites_title[0].set_world_xy(px, py);

                    sprites_title[1].set_world_xy(px + a, py);
                    sprites_title[1].set_wh(wmtaille, a);

                    sprites_title[2].set_world_xy(px + a + wmtaille, py);
                }
                // Background pieces are laid out in row order. Corners keep their model size,
                // edges stretch along one axis, and the centre stretches along both.
                sprites_back[0].set_world_xy(px, py);

                sprites_back[1].set_world_xy(px + a, py);
                sprites_back[1].set_wh(wmtaille, a);

                sprites_back[2].set_world_xy(px + a + wmtaille, py);

                sprites_back[3].set_world_xy(px, py + a);
                sprites_back[3].set_wh(a, hmtaille);

                sprites_back[4].set_world_xy(px + a, py + a);
                sprites_back[4].set_wh(wmtaille, hmtaille);

                sprites_back[5].set_world_xy(px + a + wmtaille, py + a);
                sprites_back[5].set_wh(a, hmtaille);

                sprites_back[6].set_world_xy(px, py + a + hmtaille);

                sprites_back[7].set_world_xy(px + a, py + a + hmtaille);
                sprites_back[7].set_wh(wmtaille, a);

                sprites_back[8].set_world_xy(px + a + wmtaille, py + a + hmtaille);

                // The border has no centre, so from index 4 on, each border index is one lower
                // than the matching background piece.
                sprites_border[0].set_world_xy(px, py);

                sprites_border[1].set_world_xy(px + a, py);
                sprites_border[1].set_wh(wmtaille, a);
                sprites_border[2].set_world_xy(px + a + wmtaille, py);

                sprites_border[3].set_world_xy(px, py + a);
                sprites_border[3].set_wh(a, hmtaille);

                sprites_border[4].set_world_xy(px + a + wmtaille, py + a);
                sprites_border[4].set_wh(a, hmtaille);

                sprites_border[5].set_world_xy(px, py + a + hmtaille);

                sprites_border[6].set_world_xy(px + a, py + a + hmtaille);
                sprites_border[6].set_wh(wmtaille, a);

                sprites_border[7].set_world_xy(px + a + wmtaille, py + a + hmtaille);
            }
            if (frame_type == 10)
            {
                // Flat frame: the border covers the whole rectangle and the background sits one
                // pixel inside it, so w 50 gives a background 48 wide. Unlike the nine-slice
                // layout, this uses w and h as floats.
                sprites_border[0].set_world_xy(px, py); sprites_border[0].set_wh(this.w, this.h);
                sprites_back[0].set_world_xy(px + 1, py + 1);
                sprites_back[0].set_wh(this.w - 2, this.h - 2);
            }
            // Children are laid out only after this control's tx and ty are final, because each
            // child reads them.
            foreach (Control c in children)
                c.calcul_bounds();
        }

        /// <summary>
        /// The parent link has to be set before calcul_bounds, because the child's absolute
        /// position is computed from parent.tx/ty. The child's layer is the parent's layer_id, which
        /// holds its layer_offset. Adding the same child twice puts it in the list twice.
        /// </summary>
        public void add_child(Control child)
        {
            children.Add(child);
            child.parent = this;
            child.calcul_bounds();
            child.LayerID = layer_id;
        }
        /// <summary>
        /// Only unlinks the child; its absolute position, layer and sprites stay as they were until
        /// something recalculates them. List.Remove drops only the first occurrence.
        /// </summary>
        public void rmv_child(Control child)
        {
            children.Remove(child);
            child.parent = null;
        }
        /// <summary>
        /// Per-frame tick: updates only the sprite groups whose flags are set, calls moved() after
        /// a position change, and recurses into visible children. A hidden control skips its whole
        /// subtree.
        /// </summary>
        public virtual void update()
        {
            if (!visible) return;
            if (background)
            {
                for (int a = 0; a < sprites_back.Length; a++)
                    sprites_back[a].update_all();
            }
            if (border)
            {
                for (int a = 0; a < sprites_border.Length; a++)
                    sprites_border[a].update_all();
            }
            if (title_background && sprites_title != null)
            {
                for (int a = 0; a < sprites_title.Length; a++)
                    sprites_title[a].update_all();
            }
            // moved() runs once per position change; old_tx/old_ty then catch up.
            if (old_tx != tx || old_ty != ty)
            {
                moved();
                old_tx = tx;
                old_ty = ty;
            }
            foreach (Control c in children)
                if (c.visible) c.update();
        }
        /// <summary>
        /// Called from calcul_bounds when the absolute position changes, before the full layout
        /// there runs. It moves each enabled sprite group to tx, ty.
        /// </summary>
        private void update_true_position()
        {
            if (background)
            {
                for (int a = 0; a < sprites_back.Length; a++)
                    sprites_back[a].set_world_xy(tx, ty);
            }
            if (border)
            {
                for (int a = 0; a < sprites_border.Length; a++)
                    sprites_border[a].set_world_xy(tx, ty);
            }
            if (title_background && sprites_title!=null)
            {
                for (int a = 0; a < sprites_title.Length; a++)
                    sprites_title[a].set_world_xy(tx, ty);
            }
        }
        /// <summary>
        /// Hook for subclasses; update calls it at most once per tick after the absolute position
        /// has changed.
        /// </summary>
        virtual protected void moved()
        {
            
        }
        /// <summary>
        /// Adds sprites to the buffer in this order. Nine-slice frames add background, then title,
        /// then border. The flat frame adds the border first and then the inset background. Visible
        /// children are added after the parent's own sprites.
        /// </summary>
        public virtual void draw(SpriteBuffer sb)
        {
            if (frame_type < 10)
            {
                if (background) sb.add(sprites_back);
                if (title_background) sb.add(sprites_title);
                if (border) sb.add(sprites_border);
            }
            else
            if (frame_type == 10)
            {
                if (border) sb.add(sprites_border);
                if (background) sb.add(sprites_back);
            }
            foreach (Control c in children)
            {
                if (c.visible) c.draw(sb);
            }
        }

        /// <summary>
        /// Returns true when this control or one of its descendants handled the press. Children are
        /// asked first, in list order. If no child took the press and pass_through is off, this
        /// control takes focus and raises mousedown with coordinates relative to tx and ty. A
        /// top_control still reports false.
        /// </summary>
        public virtual bool gui_mouse_down(int mx, int my, int buttons)
        {
            if (bypass_mousedown) return false;
            if (no_mouse_event) return false;
            if (!visible) return false;
            
                bool ret = false;
                if (mx >= tx - mouse_marge_x && mx <= tr + mouse_marge_r &&
                my >= ty - mouse_marge_y && my <= tb + mouse_marge_b)
                {
                    // A press anywhere inside a window focuses it before its children see the
                    // press.
                    if (this is Window)
                    {
                        ((Window)this).win_focus(true);
                    }
                    foreach (Control c in children)
                    {
                        // Checked before and after each child, so a handler that sets the flag
                        // stops the remaining siblings and this control from handling the press,
                        // and the press is reported as handled.
                        if (Gui.break_mouse_event) return true;
                        
                        bool child_ret = c.gui_mouse_down(mx, my, buttons);
                        if (child_ret) ret = true;
                        if (Gui.break_mouse_event) return true;
                    }
                    if (!ret && !pass_through)
                    {
                        Focused = true;
                        // With tx 100 and ty 40, a press at (130, 50) reaches the handler as (30,
                        // 10).
                        on_mousedown(mx-tx, my-ty, buttons);
                        if (!top_control)
                        ret = true;
                    }
                }
                return ret;
            
        }
        /// <summary>
        /// Same child-first walk as gui_mouse_down, but with no focus change, no break flag and no
        /// top_control check: whenever this control handles the release, it reports true.
        /// </summary>
        public virtual bool gui_mouse_up(int mx, int my, int buttons)
        {
            if (bypass_mouseup) return false;
            if (no_mouse_event) return false;
            if (!visible) return false;
            
                bool ret = false;
                if (mx >= tx - mouse_marge_x && mx <= tr + mouse_marge_r &&
                    my >= ty - mouse_marge_y && my <= tb + mouse_marge_b)
                {
                    foreach (Control c in children)
                    {
                        bool child_ret = c.gui_mouse_up(mx, my, buttons);
                        if (child_ret) ret = true;
                    }
                    if (!ret && !pass_through)
                    {
                        on_mouseup(mx - tx, my - ty, buttons);
                        ret = true;
                    }
                }
                return ret;
            
        }
        /// <summary>
        /// Child-first like the other mouse methods. The innermost control under the pointer that
        /// takes the move becomes the Gui's OveredControl before its mousemove event runs.
        /// </summary>
        public virtual bool gui_mouse_move(int mx, int my, int buttons)
        {
            
                if (bypass_mousemove) return false;
                if (no_mouse_event) return false;
                if (!visible) return false;
            
                bool ret = false;
                if (mx >= tx - mouse_marge_x && mx <= tr + mouse_marge_r &&
                    my >= ty - mouse_marge_y && my <= tb + mouse_marge_b)
                {
                    foreach (Control c in children)
                    {
                        bool child_ret = c.gui_mouse_move(mx, my, buttons);
                        if (child_ret) ret = true;
                    }
                    if (!ret && !pass_through)
                    {
                        this.gui.OveredControl = this;
                        on_mousemove(mx - tx, my - ty, buttons);
                        ret = true;
                    }
                }
                return ret;
            
        }
        /// <summary>
        /// Same walk as mouse down, without the focus change and the break flag. The offset is
        /// passed on unchanged, and a top_control reports false.
        /// </summary>
        public virtual bool gui_mouse_wheel(int mx, int my, int offset)
        {
            if (bypass_mousewheel) return false;
            if (no_mouse_event) return false;
            if (!visible) return false;
            
                bool ret = false;
                if (mx >= tx - mouse_marge_x && mx <= tr + mouse_marge_r &&
                    my >= ty - mouse_marge_y && my <= tb + mouse_marge_b)
                {
                    foreach (Control c in children)
                    {
                        bool child_ret = c.gui_mouse_wheel(mx, my, offset);
                        if (child_ret) ret = true;
                    }
                    if (!ret && !pass_through)
                    {
                        on_mousewheel(mx - tx, my - ty, offset);
                        if (!top_control)
                        ret = true;
                    }
                }
                
                return ret;
            
        }
        /// <summary>
        /// The on_* methods are the overridable steps between the gui_mouse_* walk and the public
        /// events; each one raises its event only when a handler is attached.
        /// </summary>
        virtual public void on_gotfocus()
        {
            if (gotfocus != null) gotfocus(this);
        }
        virtual public void on_lostfocus()
        {
            if (lostfocus != null) lostfocus(this);
        }
        virtual public void on_gotover()
        {
            // mouse_over is updated before the handlers run, so they already see the new state.
            mouse_over = true;
            if (gotover != null) gotover(this);
        }
        virtual public void on_lostover()
        {
            mouse_over = false;
            if (lostover != null) lostover(this);
        }
        virtual public void on_mousedown(int mx, int my, int buttons)
        {
            if (mousedown != null) mousedown(this, mx, my, buttons);
        }
        virtual public void on_mouseup(int mx, int my, int buttons)
        {
            if (mouseup != null) mouseup(this, mx, my, buttons);
        }
        virtual public void on_mousemove(int mx, int my, int buttons)
        {
            if (mousemove != null) mousemove(this, mx, my, buttons);
        }
        virtual public void on_mousewheel(int mx, int my, int offset)
        {
            if (mousewheel != null) mousewheel(this, mx, my, offset);
        }
    }
}
