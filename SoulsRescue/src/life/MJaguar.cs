/*
 * Builds the Jaguar, a category 2 melee monster with one loot family that uses the shared AI.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	// ============================================ JAGUAR
	class MJaguar : Monster
	{
		public MJaguar()
		{	
			sprite.init( troll.Sprite.get_m("monsters_tropical.jaguar") );
			sprite.set_default_animation("idle", false);

			// The AI constructor reads Dungeon.instance, so a dungeon must exist before a Jaguar
			// is made.
			set_ai(new AI(this));

			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Jaguar";
			breed = "jaguar";
			article = "a";
			
			loot_families.Add("basic01");
			
			category = 2;
		}
	}
}
