/*
 * Builds the Caveman Warrior, a category 5 ranged attacker that chases along a path when it has no
 * clear shot.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MCaveManWarrior : Monster
	{	
		public MCaveManWarrior()
		{
			sprite.init( troll.Sprite.get_m("monsters_ice.caveman_warrior"));
			
			sprite.set_default_animation("idle", false);

			// In the AI's world units, at 16 per cell, this range is just over one cell to five.
			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 2; // arrow
		    atk_ranged_mul = 0.75f;
		
		    // Set before set_ai, because the AI sizes its grid from ViewRange when built.
		    view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Caveman Warrior";
			breed = "caveman warrior";
			article = "a";
			
			loot_families.Add("humanoid02");
			
			category = 5;
		}
	}
}
