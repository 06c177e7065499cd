/*
 * Timed status effects on turn entities, each a Buff subclass that overrides effect,
 * remove_effect, finished and set_emitter. A subclass constructor sets its turn count and merge
 * mode, then calls try_to_add. That call either merges the buff into one of the same type already
 * on the entity, or adds it and attaches its particle emitter. Only a newly added buff runs
 * turn_update at once, so its first effect lands on the turn it is cast. From then on turn_update
 * moves each buff through running, fading and done states, while update keeps the emitter in the
 * player's current cell.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace welleren.soulsrescue.roguelike.spell
{
    /// <summary>
    /// The lifecycle is held in state: 0 runs effect each turn, 1 waits for the emitter's particles
    /// to die out, and 2 is done. turn_count counts the effect calls still to come.
    /// </summary>
    class Buff
    {
        /// <summary>
        /// Decides how try_to_add treats a new buff whose exact type is already on the entity:
        /// cumul adds its turns to the old buff, reset overwrites the old count, and none adds it
        /// as a second copy.
        /// </summary>
        public enum CumulBuff { none, cumul, reset }

        public SpriteModel Model { get { return sm; } }
        public int TurnCount { get { return turn_count; } }
        public bool StayInvisible { get { return stay_invisible; } }

        public int State { get { return state; } }

        public CumulBuff cumul = CumulBuff.cumul;
        protected SpriteModel sm = null;
        protected int turn_count = 5;
        protected int turn_start = 0;
        protected bool stay_invisible = false;
        protected EmitterFollowEntity emitter = null;
        /// <summary>
        /// Cell that currently holds the emitter sprite; try_to_add sets it and update moves it.
        /// </summary>
        Cell start_cell = null;
        public bool force_stop = false;

        protected TurnEntity entity = null;
        protected int state = 0;// 0:encours 1:finish

        /// <summary>
        /// Public data a buff can carry; among these classes only the shield sets them.
        /// </summary>
        public string fx_fieldkey = "";
        public float fx_value = 0f;

        public Buff(TurnEntity entity, SpriteModel sm)
        {
            this.entity = entity;
            this.sm = sm;
            turn_start = TurnManager.instance.TurnCounter;
            stay_invisible = false;

        }

        /// <summary>
        /// Does nothing until try_to_add has placed an emitter. After that, whenever the player's
        /// current cell differs from start_cell, it moves the emitter sprite out of the old cell
        /// and into the new one.
        /// </summary>
        public virtual void update()
        {
            if(start_cell!=null&&emitter!=null)
            {
                Cell c = Player.instance.CurrentCell;
                if(c!=start_cell)
                {
                    start_cell.rmv_sprite(emitter,false);
                    c.add_sprite(emitter, emitter.LayerID, 0, false, 0);
					start_cell = c;
                }
            }
        }
        /// <summary>
        /// With turn_count 5, calls one to five each run effect. The fifth call takes the count to
        /// 0, calls remove_effect and then finished, and moves to state 1, or straight to 2 when
        /// there is no emitter. Returns true while the buff runs or fades; in state 2 it marks the
        /// emitter for removal and returns true only if stay_invisible is set and force_stop is
        /// not.
        /// </summary>
        public virtual bool turn_update()
        {
            if (state == 0)
            {
				// effect runs before the decrement, so a subclass that sees turn_count == 1 inside
				// effect knows it is the last call.
				effect();
				turn_count--;
				if (turn_count <= 0)
				{
					remove_effect();
					state = 1;
					// With no emitter there is nothing to fade. Staying in state 1 would never
					// end, because the check below needs an emitter.
					if (emitter == null) state = 2;
					finished();
				}
			}
			
            if(state==1&&emitter!=null)
            {
                // Hands the emitter its own finishing state, and waits until AllDead reports every
                // particle gone before the buff counts as done.
                emitter.state = 1;
                if (emitter.AllDead) state = 2;
            }
            if (state == 2)
            {
                if (emitter != null)
                    emitter.remove_me = true;

                if (stay_invisible && !force_stop) return true;
                else return false;
            }

               
            return true;
        }

        public virtual void effect() { }
        public virtual void finished() { }
        public virtual void remove_effect() {}

        /// <summary>
        /// Subclasses build their emitter first and then call this, so the finish handler is hooked
        /// only when an emitter exists.
        /// </summary>
        public virtual void set_emitter() 
        {
            if (emitter != null)
                emitter.on_finished += Emitter_on_finished;
        }

		/// <summary>
		/// When the emitter reports that it has finished, the buff is marked done and taken out of
		/// its entity's buff list.
		/// </summary>
		protected virtual void Emitter_on_finished(Emitter emitter)
		{
			state = 2;
			remove_me();
		}

        public void remove_me()
        {
            if(entity!=null) entity.buffs.Remove(this);
        }
        /// <summary>
        /// Ends the buff at once. State 2 skips any remaining effect and remove_effect calls, and
        /// force_stop makes turn_update return false even for stay_invisible buffs.
        /// </summary>
        public void stop()
        {
            state = 2;
            force_stop = true;
            if(emitter!=null)
                emitter.remove_me = true;
        }
        /// <summary>
        /// Jumps straight to the fading stage and runs one turn_update. effect, remove_effect and
        /// finished are not called on this path.
        /// </summary>
        public virtual void end()
        {
            state = 1;
            turn_update();
        }

        /// <summary>
        /// Returns true only when the buff was added as a new entry. It returns false for a null
        /// entity or when the buff merged into an existing one of the exact same runtime type.
        /// Example: a poison with 2 turns left that meets a new 5-turn poison (cumul) ends up with
        /// 7 turns, and the new object is dropped because its constructor then skips turn_update.
        /// </summary>
        public static bool try_to_add(TurnEntity entity, Buff buff)
        {
            if (entity != null)
            {
                bool ok = true;
                foreach (Buff buff_in in entity.buffs)
                {
                    if (buff_in.GetType() == buff.GetType())
                    {
						// The merge mode is read from the incoming buff, not from the one already
						// present.
						if(buff.cumul==CumulBuff.cumul)
						{
							buff_in.turn_count = buff_in.turn_count + buff.turn_count;
							ok = false;
							break;
						}
						else if(buff.cumul==CumulBuff.reset)
						{
							buff_in.turn_count = buff.turn_count;
							ok = false;
							break;
						}
                    }
                }
                if (ok)
                {
                    entity.buffs.Add(buff);
                    buff.set_emitter();
                    if (buff.emitter != null)
                    {
                        // The emitter follows the entity at 8 plus the sprite's local offset on
                        // each axis. 8 is half of a 16-unit cell, matching the cell*16+8 centres
                        // used elsewhere.
                        buff.emitter.set_follow(entity, 8 + (int)entity.Sprite.local_offset.X, 8 + (int)entity.Sprite.local_offset.Y);
                        buff.emitter.reset();
                        buff.emitter.RemoveWhenFinished = true;
                        Cell c = Dungeon.instance[entity.CX, entity.CY];
                        c.add_sprite(buff.emitter, buff.emitter.LayerID, 0, true, 0);
                        buff.emitter.reset();
                        buff.start_cell = c;
                    }
                    return true;
                }
            }
            return false;
        }
    }

    class BuffCurse : Buff
    {
        public BuffCurse(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_curse"))
        {
            if (try_to_add(entity, this)) turn_update();
        }

        public override void set_emitter()
        {
            emitter = new EmitterFollowEntity(50, PCurse.init_particle_func, 6, 4);
            emitter.blend = BlendState.Additive;
            base.set_emitter();
        }

        /// <summary>
        /// Marks a monster cursed and Evil on every turn. remove_effect clears only cursed, so Evil
        /// stays set after expiry; player targets are left as they are.
        /// </summary>
        public override void effect()
        {
            if (entity is Monster)
            {
                Monster m = (Monster)entity;
                m.cursed = true;
                m.Evil = true;
            }
            base.effect();
        }

        public override void remove_effect()
        {
            if (entity is Monster) ((Monster)entity).cursed = false;
            base.remove_effect();
        }
    }

    class BuffIce : Buff
    {
        public BuffIce(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_iced"))
        {
            // can_move works as a counter: each freeze adds 1 and remove_effect takes 1 away, so a
            // freeze merged into the one already there takes its 1 back.
            entity.can_move++;
            // The frozen animation and the sound play even when this freeze merges into an
            // existing one.
            entity.Sprite.set_animation("frozen", true, false, true);

            SoundLibrary.play("freeze");

            if (try_to_add(entity, this)) turn_update();
            else entity.can_move--;
        }

        /// <summary>
        /// BuffIce has no emitter, so at expiry it goes straight to state 2 right after the idle
        /// animation is restored here.
        /// </summary>
        public override void remove_effect()
        {
            if (entity != null)
            {
                entity.can_move--;
                entity.Sprite.set_animation("idle", true, true, true);
            }
            base.remove_effect();
        }
    }
    
    class BuffBlind : Buff
    {
        /// <summary>
        /// Overrides no effect, so within this code a blind only adds its 5-turn entry, its sound
        /// and its particles.
        /// </summary>
        public BuffBlind(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_blind"))
        {
            turn_count = 5;
            SoundLibrary.play("blind");
            if (try_to_add(entity, this)) turn_update();
        }

        public override void set_emitter()
        {
            emitter = new EmitterFollowEntity(250, PBlind.init_particle_func, 6, 4);
            emitter.blend = BlendState.AlphaBlend;
            base.set_emitter();
        }
    }

    class BuffSorcererEye : Buff
    {
        public BuffSorcererEye(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_sorcerer"))
        {
            turn_count = 3;
            if (try_to_add(entity, this)) turn_update();
        }

        /// <summary>
        /// Clears force_discovered on every cell of the current floor, undoing what effect set.
        /// </summary>
        void reinit_discovered()
        {
            for (int j = 0; j < Dungeon.instance.h; j++)
            {
                for (int i = 0; i < Dungeon.instance.w; i++)
                {
                    Cell c = Dungeon.instance.CurrentFloor[i, j];
                    c.force_discovered = false;
                }
            }
        }

        public override void set_emitter()
        {
            emitter = new EmitterFollowEntity(1000, PEye.init_particle_func, 9, 4);
            emitter.blend = BlendState.Additive;
            base.set_emitter();
        }

        /// <summary>
        /// Acts only for the player. Each turn it forces every cell of the current floor to
        /// discovered, then calls discovered with the room id of the player's cell.
        /// </summary>
        public override void effect()
        {
            if (!(entity is Player)) return;
            
            for (int j = 0; j < Dungeon.instance.h; j++)
            {
                for (int i = 0; i < Dungeon.instance.w; i++)
                {
                    Cell c = Dungeon.instance.CurrentFloor[i, j];
                    c.force_discovered = true;
                }
            }

            Cell cell = Dungeon.instance[Player.instance.CX, Player.instance.CY];
            Dungeon.instance.CurrentFloor.discovered(cell.broom_id);

           
            base.effect();
        }
        /// <summary>
        /// Runs after the third effect call: it clears the forced flags and rediscovers only the
        /// player's current room.
        /// </summary>
        public override void finished()
        {
			reinit_discovered();

			Cell cell = Dungeon.instance[Player.instance.CX, Player.instance.CY];
			Dungeon.instance.CurrentFloor.discovered(cell.broom_id);

			base.finished();
        } 

        /// <summary>
        /// Left empty, so when the emitter finishes the buff is neither set to state 2 nor removed
        /// from the list. Its end goes through the AllDead check in turn_update instead.
        /// </summary>
        protected override void Emitter_on_finished(Emitter emitter)
        {

        }
    }

    class BuffShield : Buff
    {
        public BuffShield(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_shield"))
        {
            // reset makes a recast restore the count to 101 turns instead of stacking.
            cumul = CumulBuff.reset;
            fx_fieldkey = "player.ac";
            float intelligence = entity["int"].fValue;
            // Worked values: int 0 gives 40; int 5 gives 40 * 2.48832 = 99.53, cast to 99.
            fx_value = (int)(40 * System.Math.Pow(1.2, intelligence));
            turn_count = 101;
            if (try_to_add(entity, this)) turn_update();
        }

        public override void set_emitter()
        {
            emitter = new EmitterFollowEntity(50, PShield.init_particle_func, 6, 4);
            emitter.blend = BlendState.Additive;
            base.set_emitter();
        }
        /// <summary>
        /// Recomputes the player's stats on every turn, and once more in finished after the last
        /// effect.
        /// </summary>
        public override void effect()
        {
            if (entity is Player) Player.instance.calcul_me();
            base.effect();
        }
        public override void finished()
        {
            if (entity is Player) Player.instance.calcul_me();
            base.finished();

			SoundLibrary.play("magic08");
		}

        public override void end()
        {
            base.end();
        }
    }

    class BuffLight : Buff
    {
        /// <summary>
        /// light_sz grows by 128 per unit of Time.elapsedf, from 0 up to 64, and passes each step
        /// to spell_light. Once light_sens is 1 it shrinks back toward 32. update casts entity to
        /// Player, so this buff expects a player.
        /// </summary>
        float light_sz_max = 64;
        float light_sz_min = 32;
        float light_sz = 0;
        float light_sens = 0;

        public BuffLight(TurnEntity entity) : base(entity, Sprite.get_m("gui.buff_light"))
        {
            turn_count = 50;
            if (try_to_add(entity, this)) turn_update();
        }
        public override void update()
        {
            if (light_sens == 0)
            {
                if (light_sz < light_sz_max)
                {
                    light_sz += Time.elapsedf * 128;
                    if (light_sz > light_sz_max) light_sz = light_sz_max;

                    ((Player)entity).spell_light(light_sz);
                }
            }
            else
            {
                if (light_sz > light_sz_min)
                {
                    light_sz -= Time.elapsedf * 128;
                    if (light_sz < light_sz_min) light_sz = light_sz_min;

                    ((Player)entity).spell_light(light_sz);
                }
				// force_stop lets turn_update report the buff as done once the light has shrunk,
				// despite stay_invisible.
				if (light_sz <= light_sz_min) force_stop = true;
            }
            base.update();
        }
        /// <summary>
        /// light_sens becomes 1 on the last call, when turn_count is still 1 before the decrement,
        /// so shrinking starts on turn 50 of 50.
        /// </summary>
        public override void effect()
        {
            light_sens=0f;
            if (turn_count == 1) light_sens = 1f;
            base.effect();
        }
        /// <summary>
        /// stay_invisible keeps turn_update returning true in state 2 until update sets force_stop
        /// at size 32.
        /// </summary>
        public override void finished()
        {
            light_sens=1f;
            stay_invisible = true;
            base.finished();
        }
        public override void end()
        {
            base.end();
        }
    }

    class BuffPoison : Buff
    {
        float mul;
        /// <summary>
        /// Defaults are 5 turns at 0.1 of max life per turn.
        /// </summary>
        public BuffPoison(TurnEntity entity, int tc=5, float mul=0.1f) : base(entity, Sprite.get_m("gui.buff_poison"))
        {
            turn_count = tc;
            this.mul = mul;
            if (try_to_add(entity, this)) turn_update();
        }

        public override void set_emitter()
        {
            emitter = new EmitterFollowEntity(50, PPoison.init_particle_func, 6, 4);
            emitter.blend = BlendState.Additive;
            base.set_emitter();
        }
        /// <summary>
        /// The cure spell calls this while the buff is still running. Setting state 1 first makes
        /// the nested turn_update skip the effect branch, so the two calls cannot loop, and it
        /// moves the emitter into fading. On the normal expiry path the base then sets state 1
        /// again, or 2 when there is no emitter.
        /// </summary>
        public override void remove_effect()
        {
            state = 1; // dans le cas d'un remove avec le spell maybe
            turn_update();

            base.remove_effect();
        }
        public override void effect()
        {
            if (entity != null)
            {
                // Example: max life 80 and mul 0.1 give 8 damage per turn, dealt with no attacker.
                float dmg = (float)entity["life"].Max * mul;
                entity.been_attacked(null, dmg, true, true);
            }
            base.effect();
        }
    }
}
