/*
 * Builds the Amphisbaena, a category 7 melee monster with two loot families and a sprite shifted 8
 * left and 24 up.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;


namespace welleren.soulsrescue.roguelike.life
{
	class MAmphisbaena : Monster
	{	
		public MAmphisbaena()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.boss_tropical"));
			
			sprite.set_default_animation("idle", false);

			// The AI constructor reads Dungeon.instance, so a dungeon must exist before this
			// monster is created.
			set_ai(new AI(this));
			
			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Amphisbaena";
			breed = "amphisbaena";
			article = "a";
			
			loot_families.Add("boss01");
			loot_families.Add("humanoid01");
			
			Sprite.local_offset.X = -8;
			Sprite.local_offset.Y = -24;
			
			category = 7;
		}
	}
}
