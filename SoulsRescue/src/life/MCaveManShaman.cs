/*
 * Builds the Caveman Shaman, a category 4 ranged caster that keeps its distance and has reduced
 * attack and life multipliers.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MCaveManShaman : Monster
	{
		public MCaveManShaman()
		{	
			sprite.init( troll.Sprite.get_m("monsters_ice.shaman") );
			sprite.set_default_animation("idle", false);

			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 1; // sorcerer's fireball
            view_range = 7;
			// Makes the AI step away from the player before meleeing, and wait instead of moving
			// next to the player while chasing.
			try_keep_distance = true;
			atk_mul = 0.75f;
			life_mul = 0.75f;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Caveman Shaman";
			breed = "caveman shaman";
			article = "a";
			
			loot_families.Add("humanoid02");
			
			category = 4;
		}
	}
}
