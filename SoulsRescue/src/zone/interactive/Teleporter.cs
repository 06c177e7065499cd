/*
 * A floor teleporter that flags its cell, draws a floor sprite and pulses its own alpha each
 * frame. It carries a violet light and a particle emitter that On adds to the cell and Off
 * removes. Pressing the action key hands the stored destination floor id and coordinates to the
 * player's teleport mode 1; bumping does nothing. The destination stays 0, 0, 0 until set_dest is
 * called.
 */
using System;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class Teleporter : Interactive
    {
        bool on = false;
        Light light = null;
        Emitter emitter = null;

        public int dest_x = 0;
        public int dest_y = 0;
        public int dest_id = 0;

        float alpha_count = 0;

        public Teleporter(Cell from)
        {
            cell = from;
            local_event = true;
            this.light = new Light(64, 1);
            light.set_color(Microsoft.Xna.Framework.Color.Violet);

            emitter = new Emitter(50, TeleporterParticle.init_particle_func, 6, 3);
            emitter.set_world_xy(from.X * 16 + 8, from.Y * 16 + 2);
            emitter.reset();

            // The floor sprite is not kept here, so only the cell holds it.
            from.add_sprite(Sprite.get_m("items.floor_tp"), 1, 0, 0, false);
            from.any_tp = true;
            info = "Press action key to be teleported.";
        }

        public void On()
        {
            on = true;
            update_state();
            if (play_sound) SoundLibrary.play("ignition", 0.25f);
            cell.add_light(this.light, true);
            if (emitter != null) cell.add_sprite(emitter, 6, false);
        }

        public void Off()
        {
            on = false;
            update_state();
            cell.rmv_light(this.light);
            // Resetting the emitter after removal means a later On adds it back in its reset
            // state.
            if (emitter != null) { cell.rmv_sprite(emitter, false); emitter.reset(); }
        }

        public override void update_all()
        {
            alpha_count += Time.elapsedf * 32;
            // Same pulse as the recall mark: alpha stays between 50 and 250, and alpha_count
            // advances by 32 per second.
            Alpha = (byte)(Math.Cos(alpha_count) * 100 + 150);
          
            base.update_all();
        }

        private void update_state()
        {
        }

        public override void entity_interact_by_actionkey()
        {
            Player.instance.set_tp_mode(1, dest_id, dest_x, dest_y);
        }

        public override void entity_interact_by_bump()
        {
        }

        public void set_dest(int id, int x, int y)
        {
            dest_id = id;
            dest_x = x;
            dest_y = y;
        }
    }
}
