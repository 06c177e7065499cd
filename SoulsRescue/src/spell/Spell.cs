/*
 * Spell casting: cast_spell maps a spell item's id to a new spell object, hands it to
 * Player.instance.cast and returns that result, or false for an id it does not know. Each Spell
 * subclass implements cast(from, target). finished raises on_finished, so callers can wait for an
 * effect that ends later, as Arrow does once its missile lands. Arrow also serves as a trap
 * projectile with no shooter and a fixed damage. Curse puts a buff on the target, and cure ends a
 * poison buff on the caster and plays a particle burst on it.
 */
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.spell
{
    abstract class Spell
    {
        public delegate void d_cast_finished();
        public bool direct_cast = false;
        /// <summary>
        /// Raised only through finished(); among these classes only Arrow calls it.
        /// </summary>
        public event d_cast_finished on_finished = null;

        protected Spell() { }

        /// <summary>
        /// Ids are matched exactly, and each branch builds a fresh spell, so no spell state carries
        /// over between casts.
        /// </summary>
        public static bool cast_spell(ItemDesc id)
        {
            if (id.id == "spell02")
            {
                // cure
                return Player.instance.cast(new SpellCure());
            }
            else if (id.id == "spell03")
            {
                // detect trap
                return Player.instance.cast(new SpellDetectTrap());
            }
            else if (id.id == "spell04")
            {
                // light
                return Player.instance.cast(new SpellLight());
            }
            else if (id.id == "spell06")
            {
                // fire/ice
                return Player.instance.cast(new SpellFireball(256));
            }
            else if (id.id == "spell07")
            {
                // shield
                return Player.instance.cast(new SpellShield());
            }
            else if (id.id == "spell08")
            {
                // sorcerer_eye
                return Player.instance.cast(new SpellSorcererEye());
            }
            else if (id.id == "spell09")
            {
                // curse
                return Player.instance.cast(new SpellCurse());
            }
            else if (id.id == "spell10")
            {
                // heal
                return Player.instance.cast(new SpellHeal());
            }
            else if (id.id == "spell12")
            {
                // poison
                return Player.instance.cast(new SpellPoison());
            }
            else if (id.id == "spell14")
            {
                // lightning
                return Player.instance.cast(new SpellLightning());
            }
            else if (id.id == "spell15")
            {
                // marque
                return Player.instance.cast(new SpellMark());
            }
            else if (id.id == "spell16")
            {
                // retour
                return Player.instance.cast(new SpellRecall());
            }

            return false;
        }

		public abstract void cast(TurnEntity from, TurnEntity final_select);

		public virtual void finished()
        {
			if (on_finished != null) on_finished();
		}
    }

    class Arrow : Spell
    {
        public TurnEntity from = null;
        float dmg = 0;
        float max_distance = 64f;
        /// <summary>
        /// max_distance is handed to EmitterMissile; the pressure plate passes 999.
        /// </summary>
        public Arrow(float max_distance=64f) { this.max_distance = max_distance; }

        /// <summary>
        /// Overload used with no shooter: from stays null, and the missile starts at cell (cx, cy).
        /// It aims from world point (wx, wy) toward the target's world position, and the hit deals
        /// the dmg passed here.
        /// </summary>
        public void cast(int cx, int cy, int wx, int wy, TurnEntity final_select, float dmg)
        {
            this.dmg = dmg;
			// No target, or one that is already dead, gets no arrow.
			if (final_select == null || final_select["life"].Value <= 0) return;
			
            Emitter.d_init_particle e_init = PArrow.init_particle_func;
            EmitterMissile em = new EmitterMissile(e_init, true, max_distance);
            Vector2 dir = new Vector2(final_select.WX - wx, final_select.WY - wy);
            dir.Normalize();
            em.start(dir.X, dir.Y, Dungeon.instance[cx, cy], final_select);
            em.on_targettouched += Emitter_on_targettouched;

            SoundLibrary.play("arrow", Time.rnd(25) / 100f + 0.75f, 0f, Time.rnd(50) / 100f - 0.25f);
        }
        
        /// <summary>
        /// Aims from the shooter's world position. The damage on hit is read from the shooter's
        /// "atk_ranged" when the missile lands, not from the dmg field. A null or dead target
        /// returns early with no missile and no finished call.
        /// </summary>
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;
            if (final_select == null || final_select["life"].Value<=0) return;

            Emitter.d_init_particle e_init = PArrow.init_particle_func;
            EmitterMissile em = new EmitterMissile(e_init, true, max_distance);
            Vector2 dir = new Vector2(final_select.WX - from.WX, final_select.WY - from.WY);
            dir.Normalize();
            em.start(dir.X, dir.Y, Dungeon.instance[from.CX, from.CY], final_select);
            em.on_targettouched += Emitter_on_targettouched;

            SoundLibrary.play("arrow", Time.rnd(25) / 100f + 0.75f, 0f, Time.rnd(50) / 100f - 0.25f);
        }

		/// <summary>
		/// finished runs on every touch, including when entity is null, so subscribers are released
		/// even on a miss. A player shooter's turn advances here, after impact, not at cast time.
		/// </summary>
		private void Emitter_on_targettouched(TurnEntity entity, Cell cell_from)
		{
            if (from == null)
            {
				if (entity != null)
				{
					SoundLibrary.play("arrow_touch", Time.rnd(25) / 100f + 0.75f, 0f, Time.rnd(50) / 100f - 0.25f);
					entity.been_attacked(from, dmg);
				}
			}
			else
			{
				if (entity != null)
				{
					SoundLibrary.play("arrow_touch", Time.rnd(25) / 100f + 0.75f, 0f, Time.rnd(50) / 100f - 0.25f);
					float dmg = from["atk_ranged"].fValue;
					entity.been_attacked(from, dmg);
				}
				if (from is Player) ((Player)from).next_turn();
			}

			finished();
		}
	}

    class SpellCurse : Spell
    {
        public TurnEntity from = null;
        public SpellCurse()
        {
            direct_cast = false;
        }
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;
            // Goes through try_to_add, so a target that is already cursed gets 5 more turns
            // instead of a second buff.
            new BuffCurse(final_select);

            if (this.from is Player) ((Player)this.from).next_turn();
            SoundLibrary.play("magic06");
        }
    }
    class SpellCure : Spell
    {
        public TurnEntity from = null;
        public SpellCure()
        {
            direct_cast = true;
        }
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;
            
            // Only the first BuffPoison found is ended; the break stops the scan there.
            foreach(Buff buff in from.buffs)
            {
                if(buff is BuffPoison)
                {
                    buff.remove_effect();
                    break;
                }
            }

            // The emitter is placed at the centre of the caster's cell (16 units per cell plus 8)
            // and then follows the caster at offset 8, 8. RemoveWhenFinished lets it clear itself
            // when done.
            Cell c = Dungeon.instance.CurrentFloor[from.CX,from.CY];

            EmitterFollowEntity emitter = new EmitterFollowEntity(250, PCure.init_particle_func, 6, 4);
            emitter.blend = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
            emitter.set_world_xy(c.X * 16 + 8, c.Y * 16 + 8);
            emitter.RemoveWhenFinished = true;
            emitter.set_follow(from, 8, 8);
            emitter.reset();
            emitter.on_finished += E_on_finished;
            c.add_sprite(emitter, 6, 0, false, 0);
        }

        void E_on_finished(Emitter emitter)
        {
            
        }
    }
}
