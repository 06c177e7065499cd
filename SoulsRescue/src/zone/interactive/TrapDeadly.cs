/*
 * Lethal floor hazard. The constructor picks a random sprite entry from the list. info1 == 1
 * chooses a green light and emitter type 1, while any other value chooses a red light and emitter
 * type 0. Both the light and the emitter are centred on the cell.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class TrapDeadly : Interactive
    {
        public TrapDeadly(SpriteLibrary.SpritesList models, Cell from):base(null, from)
        {
            block = false;
            state = 0;

            SpriteLibrary.SpriteLibraryInfo infos = models.get_r();
            init(infos.model);
            from.add_sprite(this, 4, 0, true, 0);
            if (infos.info1 == 1)// lava
            {
                from.add_light(64, Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 255, 0, 255));

                Emitter emitter = new Emitter(50, PLava.init_particle_func, 6, 4);
                emitter.type = 1;
                emitter.set_world_xy(from.X * 16 + 8, from.Y * 16 + 8);
                emitter.blend = BlendState.Additive;
                emitter.reset();
                from.add_sprite(emitter, 6, 0, false, 0);
            }
            else// fire
            {
                from.add_light(64, Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 0, 0, 255));

                Emitter emitter = new Emitter(50, PLava.init_particle_func, 6,4);
                emitter.type = 0;
                emitter.set_world_xy(from.X * 16 + 8, from.Y * 16 + 8);
                emitter.blend = BlendState.Additive;
                emitter.reset();
                from.add_sprite(emitter, 6, 0, false, 0);
            }
        }

        public override void entity_interact_by_move()
        {
            Player player = Player.instance;
            // Acts on Player.instance directly, whatever triggered the move. Setting life to
            // -10000 and then running check_life is how the step kills.
            player["life"].set(-10000);
            player.check_life();
        }
    }
}
