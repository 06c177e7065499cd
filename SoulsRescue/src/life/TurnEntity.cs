/*
 * Base class for game actors that act in turns. Each frame, update advances the current Action,
 * places the selection marker and slash effect over the actor's sprite, and updates buffs.
 * apply_action hands in an Action, update_action waits out its delay and then dispatches by type
 * to handlers that subclasses implement, and action_wait finishes and clears it. The "life"
 * attribute is read by update, been_attacked and check_life, so it must be present before any of
 * them run.
 */
using System;
using System.Collections.Generic;

using welleren.troll;

using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.classic;
using welleren.soulsrescue.roguelike.gui;

namespace welleren.soulsrescue.roguelike.life
{
    abstract class TurnEntity
    {
        public int state = 0, debug_v1 = 0;
        protected string name = "";
        public bool remove_me;
        public Dictionary<String, Attribut> attributs = new Dictionary<string, Attribut>();

        public bool isTrackingToAttack{get;set;}

        /// <summary>
        /// Getting a key that is not in the dictionary throws KeyNotFoundException, and setting one
        /// adds or replaces it, so check optional keys with attribut_exists first.
        /// </summary>
        public Attribut this[String key]
        {
            get { return attributs[key]; }
            set { attributs[key] = value; }
        }

        public bool attacked = false;

        protected SpriteScaled sprite = null;
        protected SpriteScaled sprite_selection = null;
        protected SpriteScaled sprite_slash = null;
        protected Action current_action = null;

        protected String breed = "", article = "";

        protected int dest_cx = -1, dest_cy = -1;

        public bool selected = false;
        public float selection_anim = 0f;
        public Light light_selected = null;

        public List<Buff> buffs = new List<Buff>();

        public ClassicTile classic_tile = null;
        public int can_move = 0;
        public String Name { get { return name; } }
        public SpriteScaled Sprite { get { return sprite; } }
        public SpriteScaled SpriteSelection { get { return sprite_selection; } }
        public SpriteScaled SpriteSlash { get { return sprite_slash; } }
        public Action CurrentAction { get { return current_action; } }
        public String Breed { get { return breed; } }
        public String Article { get { return article; } }

        /// <summary>
        /// These are static, so every entity shares the same values.
        /// </summary>
        public static float speed_mul_max = 2f;
        public static float speed_mul_min = 1f;

        public static float speed_mul = 1f;

        public virtual float WX { get { return sprite.WX; } }
        public virtual float WY { get { return sprite.WY; } }
        /// <summary>
        /// Cells are 16 world units wide and the cast truncates toward zero, so WX 40 gives cell 2
        /// and WX -8 gives 0.
        /// </summary>
        public virtual int CX { get { return (int)(WX / 16f); } }
        public virtual int CY { get { return (int)(WY / 16f); } }

        public virtual int DestCX { get { return dest_cx; } }
        public virtual int DestCY { get { return dest_cy; } }

        /// <summary>
        /// Only the selection marker is created here; sprite stays null until a subclass assigns
        /// it, and WX, WY and set_worldpos dereference it.
        /// </summary>
        public TurnEntity()
        {
            sprite_selection = new SpriteScaled( "gui.target" );
            sprite_selection.set_default_animation( "idle", false );

            sprite_selection.LayerID = 9;
        }

        public virtual void update()
        {
            if (this["life"].fValue <= 0)
            {
            }
            // The action is advanced before the sprites, so a move handled this frame is drawn at
            // its new position.
            if (current_action != null)
                update_action();

            if ( sprite != null )
            {
                if (selected)
                {
                    sprite_selection.set_world_xy(WX, WY);
                    sprite_selection.local_offset = sprite.local_offset;
                    // This centers a 16-wide marker over the sprite: for a sprite with WW 32, the
                    // offset grows by 32/2 - 8 = 8.
                    sprite_selection.local_offset.X += sprite.WW / 2 - 8f;
                    sprite_selection.update_all();
                    // The counter grows at twice the elapsed time and is never reset here.
                    selection_anim += Time.elapsedf * 2;

                    // The marker is registered with the light system on every frame while the
                    // entity is selected.
                    LightSystem.instance.add_sprite(sprite_selection);
                }

                if (sprite_slash != null)
                {
                    sprite_slash.set_world_xy(WX, WY);
                    sprite_slash.local_offset = sprite.local_offset;
                    sprite_slash.local_offset.X += sprite.WW / 2 - 8f;
                    sprite_slash.update_all();
                }
            }

            if ( sprite != null ) sprite.update_all();

            foreach (Buff iBuff in buffs) iBuff.update();
        }

        protected virtual void update_action()
        {
            // Dispatch happens in the same frame the delay runs out: a delay of 0.05 with 0.1
            // elapsed becomes -0.05 and dispatches at once.
            if (current_action.delay > 0)
                current_action.delay -= Time.elapsedf;

            if (current_action.delay <= 0)
                switch (current_action.type)
                {
                    case Action_Type.none:
                        action_wait();
                        break;
                    case Action_Type.move:
                        action_move();
                        break;
                    case Action_Type.dontpass:
                        action_dontpass();
                        break;
                    case Action_Type.opendoor:
                        action_opendoor();
                        break;
                    case Action_Type.attack:
                        action_attack();
                        break;
                    case Action_Type.ranged_attack:
                        action_ranged_attack();
                        break;
                }
        }

        public virtual void apply_action(Action a)
        {
            current_action = a;

            // повернуть в сторону обьекта
            if (this is Monster)
            {
                // A dx of zero keeps the current facing; monsters must already have a sprite.
                float dx = a.destination_x - a.current_x;
                if (dx < 0)
                    sprite.FlipH = true;
                else if (dx > 0)
                    sprite.FlipH = false;
            }
        }

        protected abstract void action_move();

        protected abstract void action_dontpass();

        protected abstract void action_opendoor();

        protected abstract void action_attack();
        protected abstract void action_ranged_attack();

        protected virtual void action_wait()
        {
            // The Action is marked done before the reference is dropped, so other holders of it
            // can see that it finished.
            current_action.done = true;
            current_action = null;
        }

        public virtual void set_worldpos(float x, float y)
        {
            sprite.set_world_xy(x, y);
        }

        public virtual Action get_action() { return null; }

        public virtual void been_attacked(TurnEntity from, float dmg = -1, bool ranged = false, bool noarmor = false)
        {
            // The base version applies no damage; it only credits the kill to from, which must not
            // be null, once life is zero or below.
            if (this["life"].Value <= 0)
                from.i_killed(this);
        }

        public virtual void i_killed(TurnEntity what) { }

        public virtual void check_life()
        {
            if (this["life"].Value <= 0)
            {
                // завершить все баффы
                foreach (Buff iBuff in buffs) 
                    iBuff.end();
            }
        }

        /// <summary>
        /// Use this to check for a key before reading it through the indexer.
        /// </summary>
        public bool attribut_exists(String att_name)
        {
            if (attributs.ContainsKey(att_name))
                return true;
            else return false;
        }

        public void slash()
        {
            // Only one slash effect plays at a time; calls made while one is showing are ignored.
            if (sprite_slash != null) return;
            sprite_slash = new SpriteScaled("items.slash");
            sprite_slash.LayerID = 6;
            // The trailing 1 matches the code the finish handler tests for.
            sprite_slash.set_animation("run", true, false, false, 1);
            sprite_slash.AnimationController.on_animation_finished += new AnimationController.d_on_animatin_finished(AnimationController_on_animation_finished);
        }

        void AnimationController_on_animation_finished(int code)
        {
            // Clearing the field lets the next slash call create a fresh effect.
            if (code == 1) sprite_slash = null;
        }
    }
}
