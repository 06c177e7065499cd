/*
 * Builds the Lizard Warrior, a category 5 ranged attacker that shares the breed string of the
 * Lizard Man.
 */
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life
{
	class MLizardWarrior : Monster
	{
		public MLizardWarrior()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.lizard_warrior") );
			sprite.set_default_animation("idle", false);
			
			// The AI measures range in world units at 16 per cell, so 18 to 80 is just over one
			// cell to five.
			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 2; // arrow
            atk_ranged_mul = 0.75f;
			view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 75, 0, 75);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Lizard Warrior";
			breed = "lizard man";
			article = "a";
			
			loot_families.Add("humanoid01");
			
			category = 5;
		}
	}
}
