/*
 * Builds a void-set melee monster: its constructor loads the sprite, attaches the shared AI, and
 * sets stats, names and loot, with no attack ranges set.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	/// <summary>
	/// Melee void monster.
	/// </summary>
	class MMinotaur : Monster
	{
		public MMinotaur()
		{	
			sprite.init( troll.Sprite.get_m("monsters_void.minotaur") );
			sprite.set_default_animation("idle", false);

			// The AI sizes its window from ViewRange when built, and no view_range is set here.
			set_ai(new AI(this));
			
			// Life starts at the maximum of 30.
			this["life"] = new Attribut("life", 30, 0, 30);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Minotaur";
			breed = "minotaur";
			article = "a";
			
			// Same humanoid03 loot family as the other void humanoids.
			loot_families.Add("humanoid03");
			
			// Category 6.
			category = 6;
		}
	}
}
