/*
 * Base class for input handling that forwards every call to the InputController of
 * TrollGame.instance, so that game object must exist first. init_and_clear clears the controller's
 * state, hooks this object's virtual handlers to its action and mouse events, then runs init,
 * where a subclass binds keys or gamepad elements to integer action codes. Subclasses override the
 * handlers, or poll is_action_down and is_action_press instead. The event names cross over:
 * action_pressed calls action_down, and action_down calls action_press.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace welleren.troll
{
    public class Controller
    {
		public int MouseX { get { return InputController.mouse_x; } }
		public int MouseY { get { return InputController.mouse_y; } }

		public bool shift = false;

		public Controller()
		{			
		}

		public void bind(Keys kcode, int action_code)
		{
			TrollGame.instance.InputController.key_bind(kcode, action_code);
		}

		public void bind(GamePadElement gpelement, int action_code)
		{
			TrollGame.instance.InputController.gamepad_bind(gpelement, action_code);
		}

		public void init_and_clear()
		{
			TrollGame.instance.InputController.clear();

			TrollGame.instance.InputController.action_pressed += new InputController.d_event(action_down);
			TrollGame.instance.InputController.action_unpressed += new InputController.d_event(action_up);
			TrollGame.instance.InputController.action_down += new InputController.d_event(action_press);

			TrollGame.instance.InputController.scroll_wheel += new InputController.d_event_scrollwheel(scroll_wheel);
			TrollGame.instance.InputController.mouse_down += new InputController.d_event_mousebasic(mouse_down);
			TrollGame.instance.InputController.mouse_up += new InputController.d_event_mousebasic(mouse_up);
			TrollGame.instance.InputController.mouse_move += new InputController.d_event_mousebasic(mouse_move);

			// init runs last, after clear, so bindings made there are not wiped.
			this.init();
		}

		public virtual void init() { }
		
		public virtual void update() 
		{ 
			// Overrides must call base.update to keep shift current; it is copied from a static
			// flag, not read through the instance.
			this.shift = InputController.shiftkey;
		}
		public virtual void scroll_wheel(int x, int y, int scroll) { }
		public virtual void mouse_down(int x, int y, int buttons) { }
		public virtual void mouse_up(int x, int y, int buttons) { }
		public virtual void mouse_move(int x, int y, int buttons) { }

		public virtual void action_down(int action_code) { }
		public virtual void action_up(int action_code) { }
		public virtual void action_press(int action_code) { }

		public bool is_action_down(int action_code) { return TrollGame.instance.InputController.isActionDown(action_code); }
		public bool is_action_press(int action_code) { return TrollGame.instance.InputController.isActionPress(action_code); }

		public void reset_mouse_state()
		{ 
			TrollGame.instance.InputController.clear_mouse_state();
		}
	}
}
