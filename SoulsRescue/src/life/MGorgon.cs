/*
 * Builds the Gorgon, a category 3 melee monster with one loot family that uses the shared AI with
 * the base class's ranges.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MGorgon : Monster
	{
		public MGorgon()
		{	
			sprite.init( troll.Sprite.get_m("monsters_void.gorgon" ) );
			sprite.set_default_animation("idle", false);

			set_ai(new AI(this));

			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Gorgon";
			breed = "gorgon";
			article = "a";
			
			loot_families.Add("humanoid03");
			
			category = 3;
		}
	}
}
