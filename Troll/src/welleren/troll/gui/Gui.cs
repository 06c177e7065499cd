/*
 * Keeps one root control the size of the window, and every control added through add_control
 * becomes its child. Each frame, draw advances the fade, updates the tree, then batches the tree's
 * sprites into one SpriteBuffer with a pixel projection. Mouse events go to the root. mouse_move
 * also works out hover changes from what OveredControl holds before and after dispatch. A
 * full-size image child of the root acts as a black fade overlay, driven by fade_in and fade_out.
 * Lookup by name is a separate dictionary that only add_control_by_name fills, so add_control
 * alone makes a control unreachable through the indexer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace welleren.troll.gui
{
    public class Gui
    {
        public static Gui instance = null;
        /// <summary>
        /// Reset to false after every mouse_down and mouse_up dispatch, so a value set while
        /// handling one event lasts only for that event.
        /// </summary>
        public static bool break_mouse_event = false;

        public int Mode { get { return mode; } set { mode = value; } }
         int mode = 0;

        private Dictionary<string, Control> controls_by_name = new Dictionary<string, Control>();

        private Control focused_control = null;
        /// <summary>
        /// Setting a different control clears Focused on the previous one. Setting the same one
        /// leaves it focused. The new control's Focused flag is not set here.
        /// </summary>
        public Control FocusedControl { get { return focused_control; } set { if (focused_control != null && focused_control != value) focused_control.Focused = false; focused_control = value; } }

        private Control old_overed_control = null;
        private Control overed_control = null;
        public Control OveredControl { get { return overed_control; } set { overed_control = value; } }
        private Control main_control = null;

        /// <summary>
        /// Unknown names give null rather than throwing.
        /// </summary>
        public Control this[string name] { get { if (controls_by_name.ContainsKey(name)) return controls_by_name[name]; else return null; } }

        private Image fade_game = null;

        protected SpriteBuffer sb = null;
        public BitmapFont font = null;

        public Gui()
        {
            // Each construction overwrites the static instance, so it refers to the most recently
            // built Gui.
            instance = this;

            sb = new SpriteBuffer(10000);
            sb.set_shader(Troll.shader_2DBasic);
            int right = Troll.param.WindowsWidth;
            int bottom = Troll.param.WindowsHeight;
            // Maps pixels with the origin at the top left and y growing downward: (0,0) is the
            // top-left corner and (WindowsWidth, WindowsHeight) is the bottom-right.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, right, bottom, 0, -1, 1);
            sb.set_projection(projection);
            Control.init_model();

            main_control = new Control();
            main_control.BackColor = Color.FromNonPremultiplied(150, 150, 150, 255);
            main_control.Rect = new RectangleF(0, 0, Troll.param.WindowsWidth, Troll.param.WindowsHeight);
            main_control.top_control = true;

            fade_game = new Image("gui.white");
            // The overlay is sized from Troll.UIWidth/UIHeight, while the root uses the window
            // size.
            fade_game.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            fade_game.BypassAll = true;
            fade_game.pass_through = true;
            main_control.add_child(fade_game);
        }

        public void add_control(Control control)
        {
            main_control.add_child(control);
        }
        public void rmv_control(Control control)
        {
            if (control == null)
                return;
            main_control.rmv_child(control);
            // Removes whatever entry sits under this control's Name, even if that name was later
            // mapped to another control.
            if (controls_by_name.ContainsKey(control.Name))
                controls_by_name.Remove(control.Name);
        }
        /// <summary>
        /// Only forgets names, focus and hover. Children stay attached to the root, and the old
        /// focused control keeps its Focused flag because the property setter is bypassed.
        /// </summary>
        public void clear_control()
        {
            controls_by_name.Clear();
            focused_control = null;
            old_overed_control = null;
            overed_control = null;
        }
        public void rmv_control_by_name(string name)
        {
            if (controls_by_name.ContainsKey(name)) controls_by_name.Remove(name);
        }
        public void add_control_by_name(string name, Control control)
        {
            // Adds the name or replaces the control already registered under it.
            if (!controls_by_name.ContainsKey(name))
                controls_by_name.Add(name, control);
            else controls_by_name[name] = control;
        }

        public virtual void draw()
        {
            // The fade runs first so the overlay colour and visibility set this frame are the ones
            // drawn.
            fade_update();
            main_control.update();
            sb.begin();
            main_control.draw(sb);
            sb.end();
            sb.draw();
        }

        public virtual bool mouse_down(int mx, int my, int buttons)
        {
            bool b = main_control.gui_mouse_down(mx, my, buttons);
            break_mouse_event = false;
            return b;
        }
        public virtual void mouse_up(int mx, int my, int buttons)
        {
            main_control.gui_mouse_up(mx, my, buttons);
            break_mouse_event = false;
        }
        public virtual void mouse_move(int mx, int my, int buttons)
        {
            // Whatever OveredControl is set to during gui_mouse_move becomes the new hover. If
            // nothing sets it, the previously hovered control gets on_lostover and none gets
            // on_gotover.
            old_overed_control = overed_control;
            overed_control = null;
            main_control.gui_mouse_move(mx, my, buttons);

            if (old_overed_control != null && old_overed_control != overed_control)
                old_overed_control.on_lostover();
            if (overed_control != null && overed_control!=old_overed_control)
            {
                overed_control.on_gotover();
            }
        }
        public virtual bool mouse_wheel(int mx, int my, int offset)
        {
            return main_control.gui_mouse_wheel(mx, my, offset);
        }
        public virtual void set_mouse_xy(int x, int y)
        {
        }
        public virtual void reset()
        {
        }
        public virtual void release()
        {
            if (font != null)
                font.release();
        }

        /// <summary>
        /// fade_value runs from 0 to fade_max. fade_dir is 0 when idle, 1 when rising and 2 when
        /// falling. Since fade_value starts at 0, the overlay starts fully opaque.
        /// </summary>
        private float fade_value = 0;
        private float fade_dir = 0;
        private float fade_speed = 0;
        private int fade_param = 0;

        public delegate void d_fade_finish(int param);
        public event d_fade_finish on_fade_finish = null;

        const float fade_max = 1;

        /// <summary>
        /// Raises fade_value toward 1, which makes the black overlay transparent. For example,
        /// speed 2 with Time.elapsedf 0.1 adds 0.2 per update, so it finishes after 5 updates.
        /// </summary>
        public void fade_in(float fade_speed, int fade_param)
        {
            fade_dir = 1;
            this.fade_speed = fade_speed;
            this.fade_param = fade_param;
        }
        public void fade_out(float fade_speed, int fade_param)
        {
            fade_dir = 2;
            this.fade_speed = fade_speed;
            this.fade_param = fade_param;
        }
        public void fade_update()
        {
            if (fade_dir == 1)
            {
                // The finish check follows the step, so on_fade_finish fires in the same update
                // where the value reaches the limit. The value is clamped to exactly 1. Calling
                // fade_in when already at 1 fires it on the next update.
                if (fade_value < fade_max)
                    fade_value += (Time.elapsedf) * fade_speed;
                if (fade_value >= fade_max)
                {
                    fade_dir = 0;
                    fade_value = fade_max;
                    if (on_fade_finish != null) on_fade_finish(fade_param);
                }
            }
            else if (fade_dir == 2)
            {
                // Mirrors the rising case: the value is clamped to 0 and the event fires once. A
                // speed of 0 never finishes unless the value already sits at 0.
                if (fade_value > 0)
                    fade_value -= (Time.elapsedf) * fade_speed;
                if (fade_value <= 0)
                {
                    fade_dir = 0;
                    fade_value = 0;
                    if (on_fade_finish != null) on_fade_finish(fade_param);
                }
            }
            // Overlay alpha is 1 - fade_value: 0 gives opaque black and 1 gives transparent.
            fade_game.set_color(Color.FromNonPremultiplied(new Vector4(0, 0, 0, 1 - fade_value)));
            if (fade_value >= fade_max)
                fade_game.Visible = false;
            else fade_game.Visible = true;
        }
    }
}
