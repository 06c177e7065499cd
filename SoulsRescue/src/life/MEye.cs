/*
 * Builds the Eye, a category 6 melee monster with a classic tile and the highest life and attack
 * values among the monsters here.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MEye : Monster
	{
		public MEye()
		{	
			sprite.init( troll.Sprite.get_m("monsters_crypt.eye") );
			sprite.set_default_animation("idle", false);

			set_ai(new AI(this));

			this["life"] = new Attribut("life", 100, 0, 100);
			this["atk"] = new Attribut("attack", 15, 0, 0);
			
			name = "Eye";
			breed = "eye";
			// "an" matches the vowel-initial name.
			article = "an";
			
			loot_families.Add("basic00");
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.eye00"));
			category = 6;
		}
	}
}
