/*
 * Plays one Animation at a time from a sprite model's animation table, moving a fractional frame
 * cursor forward on each update call. It exposes the current frame's source rectangles. When the
 * cursor runs past the last frame, a queued next animation comes first, then repeating, then a
 * default animation; otherwise playback stops and the finished event fires with the stored code.
 * Choose animations through the set_* methods, call update once per tick, then read get_srcrect_uv
 * or get_srcrect. Until a frame is chosen, those return the model's own rectangles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    public class AnimationController
    {
        /// <summary>
        /// Fractional frame position; its integer part is the index of the frame shown.
        /// </summary>
        public float Cursor {
            get { return cursor; }
        }

        public delegate void d_on_animatin_finished(int code);
        public event d_on_animatin_finished on_animation_finished = null;

        /// <summary>
        /// This is the table the model exposes, so names passed to the set_* methods are looked up
        /// among the model's animations.
        /// </summary>
        private Dictionary<string, Animation> animations = null;
        private Frame current_frame = null;

        private RectangleF def_src = new RectangleF();
        private RectangleF def_src_uv = new RectangleF();
        private float cursor = 0;

        private Animation default_animation = null;
        /// <summary>
        /// When true, the first switch to the default animation starts at a random cursor, and the
        /// flag is then cleared.
        /// </summary>
        private bool default_randomize = false;

        private Animation current_animation = null;
        private Animation next_animation = null;
        /// <summary>
        /// keep_at_end decides what happens when a non-repeating animation ends with no next
        /// animation queued. True keeps the last frame on screen and blocks the default animation.
        /// False lets the default take over, or clears the frame if there is no default.
        /// </summary>
        private bool repeat = false, next_repeat = false, keep_at_end = false;

        private int finish_code = 0;
        private int next_finish_code = 0;
        

        public AnimationController(SpriteModel model){            
            animations = model.Animations;
            def_src = model.get_src();
            def_src_uv = model.get_src_uv();
        }

        #region Controls
        /// <summary>
        /// Asking for the animation already playing, without force, leaves the cursor where it is,
        /// so calling this every tick does not restart it. Repeat, keep_at_end and finish_code are
        /// still replaced. An unknown name clears the current animation.
        /// </summary>
        public void set_animation(string name, bool force = false, bool repeat = false, bool keep_at_end = true, int finish_code = 0){

            if (current_animation != null && current_animation.name == name && !force){
            }
            else{
                if (animations.ContainsKey(name))
                    current_animation = animations[name];
                else
                    current_animation = null;
            
                cursor = 0;
            }   

            this.finish_code = finish_code;
            this.keep_at_end = keep_at_end;            
            this.repeat = repeat;
        }

        /// <summary>
        /// The queued animation replaces the current one as soon as the current one runs past its
        /// last frame, even if the current one repeats. No finished event fires for that switch.
        /// </summary>
        public void set_next_animation(string name, bool repeat = false, int finish_code = 0){
            if (animations.ContainsKey(name))
                next_animation = animations[name];
            else
                next_animation = null;


            next_finish_code = finish_code;
            next_repeat = repeat;
        }
        public void set_default_animation(string name, bool randomize = false){

            default_randomize = randomize;

            if (animations.ContainsKey(name))
                default_animation = animations[name];
            else
                default_animation = null;

        }
        /// <summary>
        /// Needs a current animation, because it reads its frame count. Scales Time.rnd of
        /// frames.Length*1000 down by 1000 to get a cursor in thousandth steps; with 4 frames, a
        /// draw of 2500 gives cursor 2.5, which shows frame 2.
        /// </summary>
        public void cursor_randomize(){
            cursor = Time.rnd(current_animation.frames.Length * 1000) / 1000.0f;
        }
        #endregion

        public void update(){
            

            if (current_animation != null){
                
                // Example: ips 10, elapsedf 0.01 and cursor 3.95 on a 4-frame animation give 4.05,
                // so i is 4 and the end-of-animation branch runs. Any overshoot past the end is
                // dropped when the cursor resets to 0.
                cursor += Time.elapsedf * current_animation.ips;

                int i = (int)cursor;
                if (i >= current_animation.frames.Length){                    
                    //animation reiniciada...

                    //pr a prxima animao
                    if (next_animation != null){
                        current_animation = next_animation;
                        finish_code = next_finish_code;
                        repeat = next_repeat;
                        next_animation = null;

                        cursor = 0;
                        i = 0;
                        current_frame = current_animation.frames[i];
                    }                
                    // manter esta mesma animao
                    else if (repeat){
                        cursor = 0;
                        i = 0;                        
                        current_frame = current_animation.frames[i];
                    }
                    else{   
                        // tem ou no animao padro, que  a segunda escolha                     
                        if (default_animation != null && !keep_at_end){                             
                            current_animation = default_animation;

                            cursor = 0;
                            i = 0;
                            // Once the default animation takes over, it always loops.
                            repeat = true;
                            current_frame = current_animation.frames[i];

                            if (default_randomize){
                                cursor_randomize();
                                default_randomize = false;
                            }
                        }
                        else{                            
                            // With the animation cleared, the next update falls into the
                            // default-animation branch below, and that branch acts only when
                            // keep_at_end is false.
                            current_animation = null;
                            
                            if (!keep_at_end)
                                current_frame = null;

                        }


                        // Only this branch raises the event, so a switch to the next animation or
                        // a repeat does not report completion.
                        if (on_animation_finished != null)
                            on_animation_finished(finish_code);                        
                    }
                    
                }                
                else{
                    current_frame = current_animation.frames[i];
                }
            
            }
            else if (default_animation != null && !keep_at_end){                
                current_animation = default_animation;

                cursor = 0;                
                current_frame = current_animation.frames[0];

                if (default_randomize){
                    cursor_randomize();
                    default_randomize = false;
                }
            }
        }

        /// <summary>
        /// Falls back to the model's full rectangle when no frame is selected, for example before
        /// the first update, or after an animation finished with keep_at_end false.
        /// </summary>
        public RectangleF get_srcrect()
        {
            if (current_frame == null)                
                return def_src;
            else
                return current_frame.src;
        }

        public RectangleF get_srcrect_uv()
        {
            if (current_frame == null)
                return def_src_uv;
            else
                return current_frame.src_uv;
        }        
    }
}
