/*
 * Builds the Cultist, a category 4 ranged caster with 30 life values that keeps its distance and
 * has reduced attack and life multipliers.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MCultist : Monster
	{
		public MCultist()
		{	
			sprite.init( troll.Sprite.get_m("monsters_void.cultist") );
			sprite.set_default_animation("idle", false);

			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 1; // sorcerer's fireball
            view_range = 7;
			// The AI backs off from the player before meleeing, and waits instead of stepping next
			// to the player.
			try_keep_distance = true;
			atk_mul = 0.75f;
			life_mul = 0.75f;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Cultist";
			breed = "cultist";
			article = "a";
			
			loot_families.Add("humanoid03");
			
			category = 4;
		}
	}
}
