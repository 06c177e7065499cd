/*
 * Builds the Lizard Sorcerer, a category 4 ranged caster that keeps its distance and shares the
 * breed string of the Lizard Man.
 */
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life
{
	class MLizardSorcerer : Monster
	{
		public MLizardSorcerer()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.lizard_sorcerer") );
			sprite.set_default_animation("idle", false);
			
			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 1; // sorcerer's fireball
            view_range = 7;
			// The AI retreats from the player before meleeing, and waits instead of stepping
			// adjacent.
			try_keep_distance = true;
			atk_mul = 0.75f;
			life_mul = 0.75f;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 75, 0, 75);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Lizard Sorcerer";
			breed = "lizard man";
			article = "a";
			
			loot_families.Add("humanoid01");
			
			category = 4;
		}
	}
}
