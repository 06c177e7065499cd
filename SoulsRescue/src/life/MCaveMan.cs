/*
 * Builds the Caveman, a category 3 melee monster with one loot family that keeps the base class's
 * attack and view ranges.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MCaveMan : Monster
	{
		public MCaveMan()
		{	
			sprite.init( troll.Sprite.get_m("monsters_ice.caveman") );
			sprite.set_default_animation("idle", false);

			// The AI reads the dungeon size when built, so Dungeon.instance must already be set.
			set_ai(new AI(this));

			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Caveman";
			breed = "caveman";
			article = "a";
			
			loot_families.Add("humanoid02");
			
			category = 3;
		}
	}
}
