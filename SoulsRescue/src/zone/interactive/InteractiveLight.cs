/*
 * A toggleable light source that blocks its cell and switches between an "off" and an "on"
 * animation. Turning it on adds a coloured light of the given radius, 64 by default, to the cell.
 * If particles were requested, it also adds a smoke emitter on layer 6. Turning it off removes
 * both, and either interaction flips between the two.
 */
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class InteractiveLight : Interactive
    {
        bool on = false;
        Light light = null;
        Emitter emitter = null;
        public InteractiveLight(SpriteModel model, Cell from, Microsoft.Xna.Framework.Color color, bool with_particles, int radius = 64)
            : base(model)
        {
            // The base constructor here takes only the model, so the cell is assigned directly.
            cell = from;
            set_default_animation("off");
            this.light = new Light(radius, 1);
            light.set_color(color);

            if (with_particles)
            {
                emitter = new Emitter(10, LargeCandleSmoke.init_particle_func, 6, 3);
                // The emitter sits at X*16+8, Y*16+2: 8 pixels right of the cell's left edge and 2
                // below its top.
                emitter.set_world_xy(from.X * 16 + 8, from.Y * 16 + 2);
                emitter.reset();
            }
            block = true;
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
            // The emitter is reset once it leaves the cell, so a later On adds it back in its
            // reset state.
            if (emitter != null) {  cell.rmv_sprite(emitter, false); emitter.reset(); }
        }

        private void update_state()
        {
            if (!on) set_animation("off");
            else set_animation("on");
        }

        public override void entity_interact_by_actionkey()
        {
            if (on) Off();
            else On();
        }

        public override void entity_interact_by_bump()
        {
            if (on) Off();
            else On();
        }
    }
}
