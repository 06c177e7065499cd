/*
 * Builds the Frozen Rat, a category 1 melee monster with one loot family that keeps the base
 * class's attack and view ranges.
 */
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life
{
	class MFrozenRat : Monster
	{
		public MFrozenRat()
		{
			sprite.init( troll.Sprite.get_m("monsters_ice.rat_ice") );
			sprite.set_default_animation("idle", false);
			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 25, 0, 25);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Frozen Rat";
			breed = "frozen rat";
			article = "a";
			
			loot_families.Add("basic02");
			
			category = 1;
		}
	}
}
