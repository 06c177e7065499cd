/*
 * Base window with a title label and a close cross, hidden until shown. show makes it visible;
 * show_dialog also saves Gui.instance.Mode and switches to the window's own mode, which hide
 * restores. Each show starts a 0.1 countdown on no_mouse_event, which update runs down. win_focus
 * keeps at most one window in the static WinFocused and turns its title white.
 */
namespace welleren.troll.gui
{
    public class Window : Control
    {
        /// <summary>
        /// The window that holds focus, or null; win_focus moves it from one window to the next.
        /// </summary>
        public static Window WinFocused = null;
        /// <summary>
        /// Shared colours; the constructor sets the same values as border_color_default and
        /// back_color_default, written as literals.
        /// </summary>
        public static Microsoft.Xna.Framework.Color border_color_default = Microsoft.Xna.Framework.Color.FromNonPremultiplied(102, 83, 62, 255);
        public static Microsoft.Xna.Framework.Color border_color_dark = Microsoft.Xna.Framework.Color.FromNonPremultiplied(102, 83, 62, 200);
        public static Microsoft.Xna.Framework.Color back_color_default = Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 255, 255, 224);
        /// <summary>
        /// mode is the value show_dialog switches Gui.instance.Mode to, and old_mode is the value
        /// it saved, which hide restores; with mode_system false, Gui.instance.Mode is left alone.
        /// </summary>
        protected int mode = 0;
        private int old_mode = 0;
        protected bool mode_system = true;
        private Label label = null;
        private bool win_focused = false;
        private bool show_title = true;
        private bool close_button = true;
        private Image wincross = null;

        /// <summary>
        /// Setting the layer carries it to the title label and the cross, so both stay on the
        /// window's layer.
        /// </summary>
        public override int LayerID
        {
            get
            {
                return base.LayerID;
            }
            set
            {
                base.LayerID = value;
                this.label.LayerID = value;
                this.wincross.LayerID = value;
            }
        }

        public bool ShowTitle
        {
            get
            {
                return this.show_title;
            }
            set
            {
                this.show_title = value;
                this.label.Visible = value;
            }
        }

        public bool CloseButton
        {
            get
            {
                return this.close_button;
            }
            set
            {
                this.close_button = value;
                this.wincross.Visible = value;
            }
        }

        public string Title
        {
            get
            {
                return this.label.Text;
            }
            set
            {
                this.label.Text = value;
            }
        }

        public Window(bool title_background = true)
            : base(title_background)
        {
            this.border = true;
            this.background = true;
            this.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 255, 255, 224);
            this.BorderColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(102, 83, 62, 255);
            this.Visible = false;

            this.label = new Label("", 0, 5, 96, 8, 1);
            this.label.ForeColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(174, 142, 106, 255);
            this.add_child(this.label);

            this.wincross = new Image("gui.wincross");
            this.wincross.Size = new SizeF(8,8);
            // The cross sits 12 in from w and 4 down; update re-applies its X each frame so it
            // follows later resizes.
            this.wincross.Location = new PointF(this.w-12,4);
            this.wincross.gotover += new d_event_basic(wincross_gotover);
            this.wincross.lostover += new d_event_basic(wincross_lostover);
            this.wincross.mouseup+=new d_event_mousebasic(wincross_mouseup);
            this.add_child(this.wincross);
        }

        void wincross_mouseup(Control control, int x, int y, int button)
        {
            this.hide();
        }

        void wincross_gotover(Control control)
        {
            this.wincross.set_animation("on", true, false, true, 0);
        }

        void wincross_lostover(Control control)
        {
            this.wincross.set_animation("off", true, false, true, 0);
        }

        public override void update()
        {
            this.label.W = this.w;
            this.wincross.X = this.w - 12;
            if (no_mouse_event)
            {
                // no_mouse_event counts down by Time.elapsedf on each update and clears at 0 or
                // below; at 0.016 per update, 0.1 runs out on the seventh update.
                this.no_mouse_event_countdown -= Time.elapsedf;
                if (this.no_mouse_event_countdown <= 0)
                    this.no_mouse_event = false;
            }
            base.update();
        }

        public virtual void show()
        {
            this.no_mouse_event = true;
            this.no_mouse_event_countdown = 0.1f;
            this.Visible = true;
        }

        public virtual void show_dialog()
        {
            this.no_mouse_event = true;
            this.no_mouse_event_countdown = 0.1f;
            if(this.mode_system)
                this.old_mode = Gui.instance.Mode;
            this.Visible = true;
            if(this.mode_system)
                Gui.instance.Mode = this.mode;
        }

        /// <summary>
        /// Restores old_mode whenever mode_system is set, even after a plain show; in that case
        /// old_mode holds the value from the last show_dialog, or 0 if there was none.
        /// </summary>
        public virtual void hide()
        {
            this.Visible = false;
            if (this.mode_system)
                Gui.instance.Mode = this.old_mode;
        }

        /// <summary>
        /// Toggles with show, not show_dialog, so it never saves a mode.
        /// </summary>
        public virtual void switch_visibility()
        {
            if (this.Visible)
                this.hide();
            else
                this.show();
        }

        /// <summary>
        /// Empty hook for subclasses, taking an action id.
        /// </summary>
        public virtual void action(int actionid)
        {
        }

        public void win_focus(bool v = true)
        {
            // Repeating the current state returns at once, which also ends the recursion below.
            if (v == this.win_focused)
                return;
            // Any other focused window is unfocused first; its own call clears WinFocused, which
            // is then set to null here as well.
            if (WinFocused != null && WinFocused != this)
            {
                WinFocused.win_focus(false);
                WinFocused = null;
            }

            this.win_focused = v;
            if (v)
                WinFocused = this;
            else if (WinFocused == this)
                WinFocused = null;

            // The title colour follows focus only while ShowTitle is set, so a title hidden during
            // a focus change keeps the colour it had.
            if (this.ShowTitle)
            {
                if (v)
                    this.label.ForeColor = Microsoft.Xna.Framework.Color.White;
                else
                    this.label.ForeColor = this.label.default_text_color;
            }
        }
    }
}
