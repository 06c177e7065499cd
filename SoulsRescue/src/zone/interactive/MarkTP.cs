/*
 * Marks a recall point on a cell with a red floor pentacle, a magenta light, a particle emitter
 * and destination fields set through set_dest. The mark adds itself to the cell on layer 0 at
 * construction, but its light and particles appear only once On is called. remove flags the mark,
 * pentacle and emitter for removal and takes the light off the cell.
 */
using System;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class MarkTP : Interactive
    {
        bool on = false;
        Light light = null;
        Emitter emitter = null;

        public int dest_x = 0;
        public int dest_y = 0;
        public int dest_id = 0;

        float alpha_count = 0;

        Sprite pentacle = null;

        public MarkTP(Cell from)
        {
            cell = from;
            local_event = true;
            this.light = new Light(64, 1);
            light.set_color(Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 0, 255, 255));

            emitter = new Emitter(50, MarkTPParticle.init_particle_func, 4, 4);
            emitter.set_world_xy(from.X * 16 + 8, from.Y * 16 + 2);
            emitter.reset();

            // The pentacle sprite is kept so that remove can flag it later.
            pentacle = from.add_sprite(Sprite.get_m("items.floor_tp"), 1, 0, 0, false);
            pentacle.set_color(Microsoft.Xna.Framework.Color.Red);

            from.add_sprite(this, 0);
            info = "Use a Recall scroll to come back here!";
        }

        public void On()
        {
            on = true;
            if (play_sound) SoundLibrary.play("ignition", 0.25f);
            cell.add_light(this.light, true);
            if (emitter != null) cell.add_sprite(emitter, 6, false);
        }
      
        public override void update_all()
        {
            alpha_count += Time.elapsedf * 32;
            // The cosine keeps alpha between 50 and 250, inside byte range. alpha_count grows by
            // 32 per second, so one pulse lasts about 0.2 seconds.
            Alpha = (byte)(Math.Cos(alpha_count) * 100 + 150);

            base.update_all();
        }

        public void set_dest(int id, int x, int y)
        {
            dest_id = id;
            dest_x = x;
            dest_y = y;
        }

        public void remove()
        {
            remove_me = true;
            pentacle.remove_me = true;
            emitter.remove_me = true;
            cell.rmv_light(this.light);
        }
    }
}
