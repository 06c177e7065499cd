/*
 * Draws a vertical life gauge: a red bar between a background image and a glass overlay, with a
 * particle emitter drawn on top. GuiGame calls set_value each frame with the player's life. The
 * ratio is clamped to 0..1, and apply_ratio shrinks the bar from the top so its bottom edge stays
 * fixed. The emitter is placed once, at the first update, from the control's tx and ty.
 */
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.gui
{
    class BarLife: Control
    {
        Image back_life = null;
        Image bar_life = null;
        Image glass_life = null;

        public float ratio = 1;
        /// <summary>
        /// Height in pixels of a full bar, taken from the bar sprite's WH; apply_ratio scales it by
        /// ratio.
        /// </summary>
        float full = 0f;

        Emitter emitter = null;
        bool place_emitter = false;

        public BarLife(Emitter.d_init_particle init_particle)
        {
            Location = new PointF(2, Troll.UIHeight-1 - 309);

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

            // The bar starts full because ratio starts at 1.
            apply_ratio();

            emitter = new Emitter(30, init_particle, 20, 3);
        }

        public override void update()
        {
            // Runs only at the first update: it sets the emitter 10 right of and 226 below the
            // control's tx, ty, then restarts it.
            if (!place_emitter)
            {
                emitter.set_world_xy(tx + 10, ty + 226);
                emitter.reset();
                place_emitter = true;
            }
            
            emitter.update_ui();

            base.update();
        }

        public override void draw(SpriteBuffer sb)
        {
            // The base images are drawn first, so the emitter is drawn over the bar.
            base.draw(sb);

            sb.add(emitter);
        }

        public void set_value(float life, float max_life)
        {
            // Example: life 150 of max 100 gives 1.5, clamped to 1; life -5 gives 0.
            ratio = life / max_life;
            if (ratio > 1f) ratio = 1f;
            else if (ratio < 0f) ratio = 0f;

            apply_ratio();
        }

        public void apply_ratio()
        {
            // Example: full 200 and ratio 0.25 give filled 50, so the bar moves down to Y 154
            // (200-50+4) and keeps its bottom edge fixed at 204.
            int filled = (int)(full * ratio);
            bar_life.Y = full - filled+4;
            bar_life.Size = new SizeF(16, filled);
        }
    }
}
