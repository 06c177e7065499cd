/*
 * Builds the Drake, a category 7 ranged attacker with three loot families and the sprite offset
 * shared by the other category 7 monsters here.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;


namespace welleren.soulsrescue.roguelike.life
{
	class MDrake : Monster
	{	
		public MDrake()
		{
			sprite.init( troll.Sprite.get_m("monsters_void.boss_void"));
			
			sprite.set_default_animation("idle", false);

			// The AI compares these against world-unit distances at 16 per cell, so 18 to 80
			// covers just over one cell to five.
			attack_range_min = 18;
		    attack_range_max = 80;
		    ranged_attack_type = 1; // sorcerer's fireball
		    atk_ranged_mul = 0.75f;
	
	
		    // Assigned before set_ai, since the AI reads ViewRange only in its constructor.
		    view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Drake";
			breed = "drake";
			article = "a";
			
			loot_families.Add("basic03");
			loot_families.Add("humanoid03");
			loot_families.Add("boss03");
			
			Sprite.local_offset.X = -8;
			Sprite.local_offset.Y = -24;
			
			category = 7;
		}
	}
}
