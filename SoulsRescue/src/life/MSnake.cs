using welleren.troll;

namespace welleren.soulsrescue.roguelike.life
{
	class MSnake : Monster
	{
		/// <summary>
		/// Melee tropical monster.
		/// </summary>
		public MSnake()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.snake") );
			sprite.set_default_animation("idle", false);
			set_ai(new AI(this));
			
			// Life starts at the maximum of 25.
			this["life"] = new Attribut("life", (double)25, (double)0, (double)25);
			this["atk"] = new Attribut("attack", (double)10, (double)0, (double)0);
			
			name = "Snake";
			breed = "snake";
			article = "a";
			
			loot_families.Add("basic01");
			
			// Category 1.
			category = 1;
		}
	}
}
