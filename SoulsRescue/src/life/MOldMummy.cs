/*
 * Builds the Old Mummy, a category 3 melee monster with one loot family and a classic tile.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MOldMummy : Monster
	{
		public MOldMummy()
		{	
			sprite.init( troll.Sprite.get_m("monsters_crypt.oldmummy") );
			// The AI is created after the sprite setup, and its constructor reads
			// Dungeon.instance.
			sprite.set_default_animation("idle", false);

			set_ai(new AI(this));

			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Old Mummy";
			breed = "old mummy";
			// "an" matches the vowel-initial name.
			article = "an";
			
			loot_families.Add("humanoid00");
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.mummy00"));
			category = 3;
		}
	}
}
