/*
 * Base for wall traps that fire a missile when the player's destination lies just below them in
 * the same column. check_launch waits out the turn cooldown, then either starts a launch or hides
 * the trap. start has the subclass build the emitter, shows the trap and fires at the player. It
 * also keeps a BlockEvent in the player's events_block until the missile touches a target or
 * stops. Subclasses set the cooldown, build the emitter and apply their effect.
 */
using System;
using System.Collections.Generic;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.traps
{
    class TrapWall : Interactive
    {
        protected bool hidden = true;
        protected float last_launch_turn = 0;
        protected int current_turn = 0;
        protected EmitterMissile emitter = null;
        protected Cell from = null;
        /// <summary>
        /// Set by start and cleared by either emitter handler.
        /// </summary>
        protected BlockEvent be = null;
        protected int turn_to_relaunch = 1;
        protected float max_distance = 48;

        public TrapWall(SpriteModel sm, Cell from) : base(sm) { hide(); this.from = from; }

        protected virtual void Emitter_on_targettouched(TurnEntity entity, Cell from)
        {
            Player.instance.events_block.Remove(be);
            be = null;
            if (entity != null)
            {
                effect(entity);
            }
        }

        public virtual void effect(TurnEntity entity) { }

        List<TurnEntity> alife = new List<TurnEntity>();

        float counter = 0;
        public override void update_all()
        {
            if (be != null)
            {
                counter += Time.elapsedf;
                if (counter > 2) Console.WriteLine("error");
            }
            base.update_all();
        }

        public void check_launch()
        {
            Player p = Player.instance;
            current_turn = TurnManager.instance.TurnCounter;

            // With turn_to_relaunch 9 and a launch at turn 10, the first check that can act is at
            // turn 20. During the cooldown, the trap keeps its current look.
            if ( current_turn - last_launch_turn > turn_to_relaunch)
            {
                bool launched = false;
                // Fires when the destination is in the trap's column and DestCY * 16 lies more
                // than 0 and at most max_distance pixels below WY, up to three 16-pixel cells by
                // default.
                if (p.DestCX == from.X && p.DestCY * 16 - WY > 0 && p.DestCY * 16 - WY <= max_distance)
                {
                    launched = true;
                }
                if (launched)
                {
                    start();
                }
                else
                {
                    hide();
                }
            }
        }

        protected virtual void hide()
        {
            hidden = true;
            set_default_animation("hidden");
        }

        protected virtual void show()
        {
            hidden = false;
            set_default_animation("visible");
        }

        protected virtual void start()
        {
           
            create_new_emitter();
            show();
            current_turn = TurnManager.instance.TurnCounter;
            last_launch_turn = TurnManager.instance.TurnCounter;
            if (emitter != null) emitter.launch(0, 1, Player.instance);

            counter = 0;
            be = new BlockEvent();
            Player.instance.events_block.Add(be);
            Player.instance.clear_autopilot();
        }

       
        /// <summary>
        /// Subclasses assign emitter before calling this version, which places it on the trap's
        /// cell and subscribes both handlers.
        /// </summary>
        protected virtual void create_new_emitter()
        {
            if (emitter != null)
            {
                emitter.place(from);
                emitter.on_targettouched += new EmitterMissile.d_target_touched(Emitter_on_targettouched);
                emitter.on_stopped += new EmitterMissile.d_stopped(Emitter_on_stopped);
            }
        }

        void Emitter_on_stopped()
        {
            Player.instance.events_block.Remove(be);
            be = null;
        }

        
    }
}
