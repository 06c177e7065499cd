/*
 * Builds the Caveman Chief, a category 7 ranged attacker with three loot families and the sprite
 * offset shared by the other category 7 monsters here.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;


namespace welleren.soulsrescue.roguelike.life
{
	class MCaveManChief : Monster
	{	
		public MCaveManChief()
		{
			sprite.init( troll.Sprite.get_m("monsters_ice.boss_ice"));
			
			sprite.set_default_animation("idle", false);

			// The AI measures range in world units at 16 per cell, so 18 to 80 spans just over one
			// cell to five.
			attack_range_min = 18;
		    attack_range_max = 80;
		    ranged_attack_type = 1; // sorcerer's fireball
		    atk_ranged_mul = 0.75f;
	
	
		    // Set before set_ai, because the AI reads ViewRange only in its constructor.
		    view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Caveman Chief";
			breed = "caveman chief";
			article = "a";
			
			loot_families.Add("basic02");
			loot_families.Add("humanoid02");
			loot_families.Add("boss02");
			
			Sprite.local_offset.X = -8;
			Sprite.local_offset.Y = -24;
			
			category = 7;
		}
	}
}
