/*
 * Builds the Gorgon Male, a category 5 ranged caster that does not keep its distance and chases
 * when it has no clear shot.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MGorgonMale : Monster
	{
		public MGorgonMale()
		{
			sprite.init( troll.Sprite.get_m("monsters_void.gorgon_male") );
            sprite.set_default_animation("idle", false);

			// At 16 world units per cell in the AI, this range runs from just over one cell to
			// five.
			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 1; // sorcerer's fireball
		    atk_ranged_mul = 0.75f;
			
			// Must precede set_ai, since the AI reads ViewRange only when constructed.
			view_range = 7;
			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Gorgon Male";
			breed = "gorgon male";
			article = "a";
			
			loot_families.Add("humanoid03");
			
			category = 5;
		}
	}
}
