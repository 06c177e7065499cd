/*
 * Vertical life gauge at x 2, 310 pixels above the UI's bottom edge: a red fill image between a
 * back image and a glass overlay, with a particle emitter drawn after them.
 */
using welleren.troll;
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class BarLife : Control
    {
        Image back_life = null;
        Image bar_life = null;
        Image glass_life = null;
        public float ratio = 1f;
        float full = 0f;
        Emitter emitter = null;
        bool place_emitter = false;

        public BarLife(Emitter.d_init_particle init_particle)
        {
            Location = new PointF(2f, Troll.UIHeight - 310);

            back_life = new Image("gui.back_life");
            back_life.Location = new PointF(2, 0);
            add_child(back_life);

            bar_life = new Image("gui.bar_life");
            bar_life.Location = new PointF(2, 4);
            bar_life.set_color(Microsoft.Xna.Framework.Color.Red);

            full = bar_life.sprite.WH;

            add_child(bar_life);

            glass_life = new Image("gui.glass_life");

            glass_life.Location = back_life.Location;
            add_child(glass_life);

            apply_ratio();

            emitter = new Emitter(30,init_particle,20,3);
        }
        public override void update()
        {
            // The emitter is placed and reset on the first update only, at 10,226 from the
            // control's position; later moves of the control leave it where it was.
            if(!place_emitter){
                emitter.set_world_xy(tx+10,ty+226);
                emitter.reset();
                place_emitter = true;
            }
            emitter.update_ui();
            base.update();
        }
        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            sb.add(emitter);
        }
        public void set_value(float life, float max_life)
        {
            // Clamped to 0..1. Example: life 30 of 120 gives 0.25; with a 200-pixel fill image,
            // apply_ratio shows a height of 50 at Y 154, that is 200 - 50 + 4.
            ratio = life / max_life;
            if (ratio > 1f) ratio = 1f; else if (ratio < 0f) ratio = 0f;
            apply_ratio();
        }
        public void apply_ratio()
        {
            // Truncates to whole pixels and keeps the fill's bottom at full + 4, the 4 matching
            // its starting offset.
            int hsize = (int)(full * ratio);
            bar_life.Y = full - hsize+4;
            bar_life.Size = new SizeF(16,hsize);
        }
    }
}
