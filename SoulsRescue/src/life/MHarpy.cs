/*
 * Builds the Harpy, a category 2 melee monster with one loot family that uses the shared AI with
 * the base class's ranges.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MHarpy : Monster
	{
		public MHarpy()
		{	
			sprite.init( troll.Sprite.get_m("monsters_void.harpy") );
			sprite.set_default_animation("idle", false);

			set_ai(new AI(this));

			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Harpy";
			breed = "harpy";
			article = "a";
			
			loot_families.Add("basic03");
			
			category = 2;
		}
	}
}
