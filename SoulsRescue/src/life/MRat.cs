/*
 * Builds the Rat, a category 1 melee monster with one loot family and a classic tile.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	// ======================================= RAT
	class MRat : Monster
	{
		public MRat()
		{	
			sprite.init( troll.Sprite.get_m("monsters_crypt.rat") );
			sprite.set_default_animation("idle", false);

			// The AI constructor reads Dungeon.instance and ViewRange, so both must be ready when
			// a Rat is made.
			set_ai(new AI(this));

			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Rat";
			breed = "rat";
			article = "a";
			
			loot_families.Add("basic00");
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.rat00"));
			category = 1;
		}
	}
}
