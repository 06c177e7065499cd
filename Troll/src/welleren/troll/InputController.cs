/*
 * Polls the keyboard, the first player's gamepad and the mouse on each update call and turns
 * changes into events and queries keyed by integer action codes. key_bind and gamepad_bind fill
 * two-way maps between inputs and codes. update then compares each bound input with the previous
 * poll, raising action_pressed on an up-to-down edge and, for keys only, action_down while held
 * and action_unpressed on release. Per-input held flags back the isAction queries, which reflect
 * the latest update. Mouse events ignore bindings and report position with button codes 1, 2 and
 * 4.
 */
using welleren.troll;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace welleren.troll
{

    public class InputController
    {
        /// <summary>
        /// Static, so it is shared by every instance: true when Left Shift was down at the latest
        /// keyboard poll. A left trigger crossing its threshold also sets it true, but the next
        /// update's keyboard pass overwrites it again.
        /// </summary>
        public static bool shiftkey = false;
        /// <summary>
        /// Pointer position from the latest mouse poll, static, so it is shared by all instances
        /// and readable without one.
        /// </summary>
        public static int mouse_x = 0;
        public static int mouse_y = 0;
        /// <summary>
        /// Signature for action events; the argument is the code given to key_bind or gamepad_bind.
        /// </summary>
        public delegate void d_event(int action_code);
        /// <summary>
        /// Button codes passed as button are 1 for left, 2 for middle and 4 for right.
        /// </summary>
        public delegate void d_event_mousebasic(int x, int y, int button);
        /// <summary>
        /// scroll is the signed change in the wheel's accumulated value since the previous poll.
        /// </summary>
        public delegate void d_event_scrollwheel(int x, int y, int scroll);

        /// <summary>
        /// Raised once per bound code when a key or gamepad element goes from up to down. A key
        /// bound to two codes raises it twice, once per code, in binding order.
        /// </summary>
        public event d_event action_pressed = null;
        /// <summary>
        /// Raised for keys only, on the update where a bound key goes from down to up.
        /// </summary>
        public event d_event action_unpressed = null;
        /// <summary>
        /// Raised for keys only, on every update that a bound key is down, so holding a key for 60
        /// updates raises it 60 times.
        /// </summary>
        public event d_event action_down = null;
        public event d_event_scrollwheel scroll_wheel = null;
        /// <summary>
        /// mouse_down and mouse_up fire only on a button's change between two polls, not while it
        /// is held.
        /// </summary>
        public event d_event_mousebasic mouse_down = null;
        public event d_event_mousebasic mouse_up = null;
        /// <summary>
        /// Fires only when the position changed since the last poll.
        /// </summary>
        public event d_event_mousebasic mouse_move = null;

        //keyboard
        private KeyboardState old_keys_state;
        /// <summary>
        /// Action code to the keys bound to it; isActionDown, isActionPress and isActionUp walk
        /// these lists.
        /// </summary>
        Dictionary<int, List<Keys>> action_key_events = new Dictionary<int, List<Keys>>();
        /// <summary>
        /// Key to the action codes it raises; its key set decides which keys update_keyboard
        /// examines.
        /// </summary>
        Dictionary<Keys, List<int>> key_events = new Dictionary<Keys, List<int>>();
        /// <summary>
        /// Whether each bound key was down at the latest update; old_key_state holds the value from
        /// the update before. Both get a false entry on a key's first binding.
        /// </summary>
        Dictionary<Keys, bool> key_state = new Dictionary<Keys, bool>();
        Dictionary<Keys, bool> old_key_state = new Dictionary<Keys, bool>();

        //gamepad
        private GamePadState old_gp_state;
        /// <summary>
        /// Gamepad element to the codes it raises; action_gp_events holds the reverse, as for keys.
        /// </summary>
        Dictionary<GamePadElement, List<int>> gp_events = new Dictionary<GamePadElement, List<int>>();
        Dictionary<int, List<GamePadElement>> action_gp_events = new Dictionary<int, List<GamePadElement>>();
        /// <summary>
        /// Held flag per bound element from the latest update. No previous copy is kept; edges are
        /// found from old_gp_state instead.
        /// </summary>
        Dictionary<GamePadElement, bool> gp_state = new Dictionary<GamePadElement, bool>();

        //mouse
        MouseState old_mouse_state;
        /// <summary>
        /// Latest mouse poll; update_mouse moves it into old_mouse_state before polling again, so
        /// every edge spans exactly one update.
        /// </summary>
        MouseState mouse_state;

        public InputController(){}

        //keyboard
        public void key_bind(Keys keycode, int event_id){
            // Duplicates are not filtered: calling key_bind(Keys.Space, 3) twice stores 3 twice,
            // so one press raises action_pressed(3) twice and Space appears twice in the action's
            // key list.
            if(!key_events.ContainsKey(keycode)) key_events[keycode] = new List<int>();
            key_events[keycode].Add(event_id);
            if (!action_key_events.ContainsKey(event_id)) action_key_events.Add(event_id,new List<Keys>());
            action_key_events[event_id].Add(keycode);
            // Held state is seeded once per key; binding the same key to another code keeps the
            // existing entries.
            if (!key_state.ContainsKey(keycode)) { key_state.Add(keycode, false); old_key_state.Add(keycode, false);}
        }
        /// <summary>
        /// Same bookkeeping as key_bind, including the duplicate behaviour, but with a single held
        /// map and no previous-state map.
        /// </summary>
        public void gamepad_bind(GamePadElement gamepad_element, int event_id){
            if (!gp_events.ContainsKey(gamepad_element)) gp_events[gamepad_element] = new List<int>();
            gp_events[gamepad_element].Add(event_id); 
            if(!action_gp_events.ContainsKey(event_id)) action_gp_events.Add(event_id,new List<GamePadElement>());
            action_gp_events[event_id].Add(gamepad_element);
            if (!gp_state.ContainsKey(gamepad_element)) gp_state.Add(gamepad_element, false);
        }
        /// <summary>
        /// Removes every binding and every event subscriber in one call, so callers must bind and
        /// subscribe again afterward. The stored previous keyboard, gamepad and mouse polls are
        /// kept, so the first update after rebinding still compares against the last real poll.
        /// </summary>
        public void clear(){
            this.key_events.Clear();
            this.action_key_events.Clear();
            this.key_state.Clear();
            this.old_key_state.Clear();

            action_unpressed = null;
            action_pressed = null;
            action_down = null;

            scroll_wheel = null;
            mouse_down = null;
            mouse_up = null;
            mouse_move = null;

            action_gp_events.Clear();
            gp_state.Clear();
            gp_events.Clear();
        }
        /// <summary>
        /// Call once per frame. The order matters for shiftkey: the keyboard pass sets it from Left
        /// Shift, and the gamepad pass after it may then set it true for the left trigger.
        /// </summary>
        public void update(){
            update_keyboard();
            update_gamepad();
            update_mouse();
        }
        private void update_keyboard(){
            // One poll is used for every key, so all keys in an update come from the same instant.
            KeyboardState keys_state = Keyboard.GetState();
            // Only bound keys are checked, so unbound keys never raise events.
            // A snapshot of the keys, so a handler may clear or bind; keys it unbound are passed over.
            foreach(Keys key in new List<Keys>(key_events.Keys)){
                if (!key_events.ContainsKey(key)) continue;
                // The bool state is shifted before it is overwritten; isActionPress reads the
                // pair.
                old_key_state[key] = key_state[key];
                key_state[key] = keys_state[key] == KeyState.Down;
                // Edges are tested against old_keys_state, the whole previous poll. That poll
                // starts as the default state with all keys up, so a key already held on the first
                // update raises action_pressed.
                if(action_pressed != null && keys_state[key] == KeyState.Down && old_keys_state[key] == KeyState.Up){
                    foreach (int code in key_events[key]) action_pressed?.Invoke(code);
                }
                // There is no edge test here: this fires on every update the key is down,
                // including the one where action_pressed also fired.
                if (action_down != null && keys_state[key] == KeyState.Down){
                    foreach (int code in key_events[key]) action_down(code);
                }
                if (action_unpressed != null && keys_state[key] == KeyState.Up && old_keys_state[key] == KeyState.Down){
                    foreach (int code in key_events[key]) action_unpressed(code);
                }
            }
            // Left Shift is read whether or not it is bound; Right Shift does not count.
            shiftkey = keys_state[Keys.LeftShift] == KeyState.Down;
            // Saved after the loop so that every key in this update was compared against the same
            // earlier poll.
            old_keys_state = keys_state;
        }
        private void update_mouse(){
            // Before the first update mouse_state is the default, so the first poll can report a
            // move, a scroll of the whole accumulated wheel value, and a down for any button
            // already held.
            old_mouse_state = mouse_state;
            mouse_state = Mouse.GetState();
            mouse_x = mouse_state.X;
            mouse_y = mouse_state.Y;

            // Example: a wheel value of 240 at the last poll and 120 now gives scroll -120, passed
            // with the current position.
            if (old_mouse_state.ScrollWheelValue != mouse_state.ScrollWheelValue && scroll_wheel != null)
                scroll_wheel(mouse_x, mouse_y, mouse_state.ScrollWheelValue - old_mouse_state.ScrollWheelValue);

            if(mouse_up != null){
                // The three buttons are tested separately, so releasing left and right in the same
                // poll raises mouse_up twice, with 1 and then 4.
                if (old_mouse_state.LeftButton == ButtonState.Pressed && mouse_state.LeftButton == ButtonState.Released)
                    mouse_up(mouse_x, mouse_y, 1);
                if (old_mouse_state.MiddleButton == ButtonState.Pressed && mouse_state.MiddleButton == ButtonState.Released)
                    mouse_up(mouse_x, mouse_y, 2);
                if (old_mouse_state.RightButton == ButtonState.Pressed && mouse_state.RightButton == ButtonState.Released)
                    mouse_up(mouse_x, mouse_y, 4);
            }
            if(mouse_down != null){
                if (old_mouse_state.LeftButton == ButtonState.Released && mouse_state.LeftButton == ButtonState.Pressed)
                    mouse_down(mouse_x, mouse_y, 1);
                if (old_mouse_state.MiddleButton == ButtonState.Released && mouse_state.MiddleButton == ButtonState.Pressed)
                    mouse_down(mouse_x, mouse_y, 2);
                if (old_mouse_state.RightButton == ButtonState.Released && mouse_state.RightButton == ButtonState.Pressed)
                    mouse_down(mouse_x, mouse_y, 4);
            }
            if(mouse_move != null){
                // Not a bitmask: later checks overwrite earlier ones, so left plus right held
                // reports 4 and left plus middle reports 2; 0 means none is held.
                int buttons = 0;
                if (mouse_state.LeftButton == ButtonState.Pressed) buttons = 1;
                if (mouse_state.MiddleButton == ButtonState.Pressed) buttons = 2;
                if (mouse_state.RightButton == ButtonState.Pressed) buttons = 4;
                // Buttons alone never trigger this; a drag is reported only when the position
                // changes.
                if (old_mouse_state.X != mouse_state.X || old_mouse_state.Y != mouse_state.Y)
                    mouse_move(mouse_x, mouse_y, buttons);
            }
        }
        private void update_gamepad(){
            GamePadState gps = GamePad.GetState(PlayerIndex.One);
            // Sticks count as pressed past 0.25 in a direction, and triggers past 0.75.
            float threshold = 0.25f;
            float trigger_threshold = 0.75f;

            // Same snapshot approach as update_keyboard, so handlers may rebind during the loop.
            foreach(GamePadElement gpe in new List<GamePadElement>(gp_events.Keys)){
                if (!gp_events.ContainsKey(gpe)) continue;
                switch(gpe){
                    case GamePadElement.button_a:
                        // Digital buttons and the D-pad raise action_pressed only on the
                        // released-to-pressed edge; there is no held or release event for gamepad
                        // input.
                        if(gps.Buttons.A == ButtonState.Pressed && old_gp_state.Buttons.A == ButtonState.Released){
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_b:
                        if (gps.Buttons.B == ButtonState.Pressed && old_gp_state.Buttons.B == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_x:
                        if (gps.Buttons.X == ButtonState.Pressed && old_gp_state.Buttons.X == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_y:
                        if (gps.Buttons.Y == ButtonState.Pressed && old_gp_state.Buttons.Y == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_start:
                        if (gps.Buttons.Start == ButtonState.Pressed && old_gp_state.Buttons.Start == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_back:
                        if (gps.Buttons.Back == ButtonState.Pressed && old_gp_state.Buttons.Back == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.cross_down:
                        if (gps.DPad.Down == ButtonState.Pressed && old_gp_state.DPad.Down == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.cross_up:
                        if (gps.DPad.Up == ButtonState.Pressed && old_gp_state.DPad.Up == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.cross_right:
                        if (gps.DPad.Right == ButtonState.Pressed && old_gp_state.DPad.Right == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.cross_left:
                        if (gps.DPad.Left == ButtonState.Pressed && old_gp_state.DPad.Left == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_lshoulder:
                        if (gps.Buttons.LeftShoulder == ButtonState.Pressed && old_gp_state.Buttons.LeftShoulder == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.button_rshoulder:
                        if (gps.Buttons.RightShoulder == ButtonState.Pressed && old_gp_state.Buttons.RightShoulder == ButtonState.Released)
                        {
                            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
                        }
                        break;
                    case GamePadElement.ltrigger:
                        // The comparisons are strict: a trigger must rise from below 0.75 to above
                        // it. A previous value of exactly 0.75 matches neither side, so no press
                        // is raised on that update.
                        if (gps.Triggers.Left > trigger_threshold && old_gp_state.Triggers.Left < trigger_threshold)
                        {
                            // Only the crossing update sets it; holding the trigger does not keep
                            // it true.
                            shiftkey = true;
                            gamepad_pressed(gpe);
                        }
                        break;
                    case GamePadElement.rtrigger:
                        if (gps.Triggers.Right > trigger_threshold && old_gp_state.Triggers.Right < trigger_threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.lstick_click:
                        if (gps.Buttons.LeftStick == ButtonState.Pressed && old_gp_state.Buttons.LeftStick == ButtonState.Released)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.bigbutton:
                        if (gps.Buttons.BigButton == ButtonState.Pressed && old_gp_state.Buttons.BigButton == ButtonState.Released)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.lstick_down:
                        // Stick directions fire on crossing into the zone. Example: Left.Y going
                        // from -0.1 to -0.3 passes -0.25 and raises lstick_down once; staying at
                        // -0.3 raises nothing more until Y climbs back above -0.25 and crosses
                        // again. A diagonal can raise two directions in one update.
                        if (gps.ThumbSticks.Left.Y <= -threshold && old_gp_state.ThumbSticks.Left.Y > -threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.lstick_up:
                        if (gps.ThumbSticks.Left.Y >= threshold && old_gp_state.ThumbSticks.Left.Y < threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.lstick_right:
                        if (gps.ThumbSticks.Left.X >= threshold && old_gp_state.ThumbSticks.Left.X < threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.lstick_left:
                        if (gps.ThumbSticks.Left.X <= -threshold && old_gp_state.ThumbSticks.Left.X > -threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.rstick_down:
                        if (gps.ThumbSticks.Right.Y <= -threshold && old_gp_state.ThumbSticks.Right.Y > -threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.rstick_up:
                        if (gps.ThumbSticks.Right.Y >= threshold && old_gp_state.ThumbSticks.Right.Y < threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.rstick_right:
                        if (gps.ThumbSticks.Right.X >= threshold && old_gp_state.ThumbSticks.Right.X < threshold)
                            gamepad_pressed(gpe);
                        break;
                    case GamePadElement.rstick_left:
                        if (gps.ThumbSticks.Right.X <= -threshold && old_gp_state.ThumbSticks.Right.X > -threshold)
                            gamepad_pressed(gpe);
                        break;
                }
            }
            // Second pass for held state, which isActionDown reads. Triggers have no case, so bound
            // ones stay false.
            foreach (GamePadElement gpe in gp_events.Keys)
            {
                switch (gpe)
                {
                    case GamePadElement.lstick_down:
                        // Held state uses the same thresholds as the edge pass, so a stick
                        // direction counts as down from the update its press fired until the stick
                        // returns inside 0.25.
                        if (gps.ThumbSticks.Left.Y <= -threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.lstick_up:
                        if (gps.ThumbSticks.Left.Y >= threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.lstick_right:
                        if (gps.ThumbSticks.Left.X >= threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.lstick_left:
                        if (gps.ThumbSticks.Left.X <= -threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.rstick_down:
                        if (gps.ThumbSticks.Right.Y <= -threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.rstick_up:
                        if (gps.ThumbSticks.Right.Y >= threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.rstick_right:
                        if (gps.ThumbSticks.Right.X >= threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.rstick_left:
                        if (gps.ThumbSticks.Right.X <= -threshold) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.cross_up:
                        if (gps.DPad.Up == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.cross_left:
                        if (gps.DPad.Left == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.cross_down:
                        if (gps.DPad.Down == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.cross_right:
                        if (gps.DPad.Right == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_a:
                        if (gps.Buttons.A == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_b:
                        if (gps.Buttons.B == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_x:
                        if (gps.Buttons.X == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_y:
                        if (gps.Buttons.Y == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_lshoulder:
                        if (gps.Buttons.LeftShoulder == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_rshoulder:
                        if (gps.Buttons.RightShoulder == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_start:
                        if (gps.Buttons.Start == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.button_back:
                        if (gps.Buttons.Back == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false; 
                        break;
                    case GamePadElement.bigbutton:
                        if (gps.Buttons.BigButton == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                    case GamePadElement.lstick_click:
                        if (gps.Buttons.LeftStick == ButtonState.Pressed) gp_state[gpe] = true; else gp_state[gpe] = false;
                        break;
                }
            }

            // Saved last so both passes used the same earlier poll; it starts as the default, with
            // sticks centered and buttons released.
            old_gp_state = gps;
        }
        /// <summary>
        /// Shared by the trigger, stick-click, big-button and stick-direction cases; same effect as
        /// the inline loops above.
        /// </summary>
        private void gamepad_pressed(GamePadElement gpe){
            foreach (int code in gp_events[gpe]) action_pressed?.Invoke(code);
        }
        /// <summary>
        /// True if any bound key or gamepad element is held as of the last update; an action with
        /// no bindings gives false rather than throwing.
        /// </summary>
        public bool isActionDown(int action_id){
            bool b = false;
            if (action_key_events.ContainsKey(action_id))
            {
                List<Keys> lt = action_key_events[action_id];
                // Reads key_state rather than the live keyboard, so the result changes only when
                // update runs.
                foreach (Keys key in lt) if (key_state[key]) b = true;
            }
            if(action_gp_events.ContainsKey(action_id)){
                List<GamePadElement> lgp = action_gp_events[action_id];
                foreach (GamePadElement gpe in lgp) if (gp_state[gpe]) b = true;
            }
            
            return b;
        }
        /// <summary>
        /// True for just one update after any bound key goes down. Gamepad bindings are ignored,
        /// and the action must have at least one key binding or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public bool isActionPress(int action_id){
            List<Keys> lt = action_key_events[action_id];
            bool b = false;
            foreach (Keys key in lt) if (!old_key_state[key] && key_state[key]) b = true;
            return b;
        }
        /// <summary>
        /// True when none of the action's keys is held as of the last update. Same key-only rule
        /// and lookup precondition as isActionPress.
        /// </summary>
        public bool isActionUp(int action_id){
            List<Keys> lt = action_key_events[action_id];
            bool b = true;
            foreach (Keys key in lt) if (key_state[key]) { b = false; break; }
            return b;
        }
        /// <summary>
        /// Both polls go back to the default, released at 0,0 with wheel 0, and the next
        /// update_mouse compares against that. A held button raises mouse_down again, a nonzero
        /// position raises mouse_move, and the full wheel value arrives as one scroll.
        /// </summary>
        public void clear_mouse_state(){
            old_mouse_state = new MouseState();
            mouse_state = new MouseState();
        }
    }
}
