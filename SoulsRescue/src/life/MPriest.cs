/*
 * Builds the Priest, a category 4 ranged caster that keeps its distance and carries an opaque
 * orange light and a classic tile.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MPriest : Monster
	{
		public MPriest()
		{
			sprite.init( troll.Sprite.get_m("monsters_crypt.priest") );
			
			sprite.set_default_animation("idle", false);
			
            attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 1; // sorcerer's fireball
            view_range = 7;
			// The AI steps away from the player before meleeing, and waits instead of moving next
			// to the player.
			try_keep_distance = true;
			atk_mul = 0.75f;
			life_mul = 0.75f;

			set_ai(new AI(this));
			
			name = "Priest";
			breed = "priest";
			article = "a";
			
			loot_families.Add("humanoid00");
			
			light = new roguelike.light.Light(64, 0);
			// The RGBA values 255, 127, 31, 255 give a fully opaque orange.
			light.set_color(Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 127, 31, 255));
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.priest00"));
			category = 4;
		}
	}
}
