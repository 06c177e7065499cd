/*
 * Builds the Lizard Man, a category 3 melee monster with one loot family that keeps the base
 * class's attack and view ranges.
 */
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life
{
	class MLizard : Monster
	{
		public MLizard()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.lizard") );
			sprite.set_default_animation("idle", false);

			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Lizard Man";
			breed = "lizard man";
			article = "a";
			
			loot_families.Add("humanoid01");
			
			category = 3;
		}
	}
}
