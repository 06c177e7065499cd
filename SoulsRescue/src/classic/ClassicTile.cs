/*
 * Keeps a back square and a front glyph as two scaled sprites at a grid cell, tinted by the stored
 * back and front colours. Both constructors set models, colours and cell position, then call init
 * to build the sprites. Each frame, update_and_draw applies the light intensity and pushes both
 * sprites into the sprite buffer. The colour and position setters update the stored fields and the
 * live sprites together.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.classic
{
    /// <summary>
    /// A back square and a front glyph, each 16 pixels, both scaled by the light intensity when
    /// drawn.
    /// </summary>
    class ClassicTile
    {
        public SpriteScaled back = null;
        public SpriteScaled front = null;

        /// <summary>
        /// The stored colours are applied by init, and update_and_draw reapplies cfront on every
        /// draw unless a temporary front colour is pending.
        /// </summary>
        Microsoft.Xna.Framework.Color cback = Microsoft.Xna.Framework.Color.Black;
        Microsoft.Xna.Framework.Color cfront = Microsoft.Xna.Framework.Color.White;
        Microsoft.Xna.Framework.Color ctempo_front = Microsoft.Xna.Framework.Color.White;

        /// <summary>
        /// The temporary front colour applies to the next draw only and is then cleared, so it must
        /// be set again every frame.
        /// </summary>
        bool change_tempo_front = false;

        SpriteModel smback = null;
        SpriteModel smfront = null;
        int x = 0;
        int y = 0;
        Cell cell = null;

        float light_intensity = 1f;

        public float LightIntensity
        {
            get { return light_intensity; }
            set { light_intensity = value; }
        }

        public ClassicTile(SpriteModel smfront, Cell cell = null)
        {
            this.cell = cell;

            // Every tile uses the same white back model, so its visible colour comes entirely from
            // cback, which is black unless given.
            this.smback = Sprite.get_m("classic.white");
            this.smfront = smfront;

            if (cell != null)
            {
                x = cell.X;
                y = cell.Y;
            }
            // init must come after the fields above, since it reads both models, both colours and
            // x, y to build and place the sprites.
            init();
        }

        /// <summary>
        /// This overload does not store cell; only its position is used.
        /// </summary>
        public ClassicTile(SpriteModel smfront, Microsoft.Xna.Framework.Color colorback, Microsoft.Xna.Framework.Color colorfront, Cell cell)
        {
            this.smback = Sprite.get_m("classic.white");
            this.smfront = smfront;
            cback = colorback;
            cfront = colorfront;

            if (cell != null)
            {
                x = cell.X;
                y = cell.Y;
            }
            init();
        }

        void init()
        {
            back = new SpriteScaled(smback);
            back.set_color(cback);
            // Grid cells are 16 pixels, so cell (3, 5) is placed at world (48, 80).
            back.set_world_xy(x * 16, y * 16);

            front = new SpriteScaled(smfront);
            front.set_color(cfront);
            front.set_world_xy(x * 16, y * 16);

        }

        public void update_and_draw(SpriteBuffer sb)
        {
            if (back != null)
            {
                // The light multiplier is set before update_all on every draw, so intensity
                // changes take effect on the next frame.
                back.set_colormul(light_intensity);
                back.update_all();
                sb.add(back);
            }

            if (front != null)
            {
                if (change_tempo_front)
                    front.set_color(ctempo_front);
                else
                    front.set_color(cfront);

                front.set_colormul(light_intensity);
                front.update_all();
                sb.add(front);
                // The flag is cleared only when a front sprite exists; with no front sprite a
                // pending temporary colour stays pending.
                change_tempo_front = false;
            }
        }

        public void change_color(Microsoft.Xna.Framework.Color cback, Microsoft.Xna.Framework.Color cfront)
        {

            this.cback = cback;
            this.cfront = cfront;
            // Both the fields and the sprites change, so the new colours show at once and survive
            // later draws.
            back.set_color(cback);
            front.set_color(cfront);
        }

        public void change_color_back(Microsoft.Xna.Framework.Color cback)
        {
            change_color(cback, this.cfront);
        }

        public void change_color_front(Microsoft.Xna.Framework.Color cfront)
        {
            change_color(this.cback, cfront);
        }

        public void change_tempo_color_front(Microsoft.Xna.Framework.Color cfront)
        {
            // cfront is left untouched, so the stored front colour comes back on the draw after
            // this one.
            ctempo_front = cfront;
            change_tempo_front = true;
        }

        public void change_xy(int x, int y)
        {
            this.x = x;
            this.y = y;
            back.set_world_xy(x * 16, y * 16);
            front.set_world_xy(x * 16, y * 16);
        }

    }
}
