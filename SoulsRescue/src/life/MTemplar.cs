/*
 * Builds the Templar, a category 5 ranged attacker with a classic tile that chases when it has no
 * clear shot.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MTemplar : Monster
	{	
		public MTemplar()
		{
			sprite.init( troll.Sprite.get_m("monsters_crypt.templar") );
            sprite.set_default_animation("idle", false);

			// At 16 world units per cell in the AI, this range is just over one cell to five.
			attack_range_min = 18;
            attack_range_max = 80;
            ranged_attack_type = 2; // arrow
			atk_ranged_mul = 0.75f;
			
			
			// Set before set_ai, because the AI reads ViewRange only in its constructor.
			view_range = 7;

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 75, 0, 75);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Templar";
			breed = "templar";
			article = "a";
			
			loot_families.Add("humanoid00");
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.templar00"));
			category = 5;
		}
	}
}
