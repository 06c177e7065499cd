/*
 * Builds the Tentacle, a category 1 melee monster with one loot family that uses the shared AI
 * with the base class's ranges.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MTentacle : Monster
	{
		public MTentacle()
		{	
			sprite.init( troll.Sprite.get_m("monsters_void.tentacle") );
			sprite.set_default_animation("idle", false);
			// The AI constructor reads Dungeon.instance, so a dungeon must exist first.
			set_ai(new AI(this));

			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Tentacle";
			breed = "tentacle";
			article = "a";
			
			loot_families.Add("basic03");
			
			category = 1;
		}
	}
}
