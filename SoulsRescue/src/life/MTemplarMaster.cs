/*
 * Builds the Templar Master, a category 7 ranged attacker with two loot families, a classic tile
 * and the sprite offset shared by the other category 7 monsters here.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MTemplarMaster : Monster
	{
		public MTemplarMaster()
		{
			sprite.init( troll.Sprite.get_m("monsters_crypt.boss_crypt") );
            sprite.set_default_animation("idle", false);

            // The AI compares these against world-unit distances at 16 per cell, so 18 to 80 spans
            // just over one cell to five.
            attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 2; // arrow
		    atk_ranged_mul = 0.75f;

						
			// Assigned before set_ai, since the AI reads ViewRange only when constructed.
			view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
            
			
			name = "Templar Master";
			breed = "templar master";
			article = "a";
			
			loot_families.Add("boss00");
			loot_families.Add("humanoid00");
			
			Sprite.local_offset.X = -8;
			Sprite.local_offset.Y = -24;
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.boss00"));
			category = 7;
		}
	}
}
