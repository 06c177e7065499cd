/*
 * Defines the troll monster, whose constructor fills in its sprite and idle animation, AI, life
 * and attack attributes, display names, hit sound, category and the humanoid01 loot family it
 * draws drops from.
 */
using welleren;
using welleren.troll;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone.traps;
using welleren.soulsrescue.roguelike.spell;

namespace welleren.soulsrescue.roguelike.life
{
	class MTroll : Monster
	{
		public MTroll()
		{
			sprite.init( troll.Sprite.get_m("monsters_tropical.troll") );
			sprite.set_default_animation("idle", false);
			this.set_ai( new AI(this) );
			this["life"]			= new Attribut("life", 100, 0, 100);
			this["atk"] 			= new Attribut("attack", 15);
			name					= "Troll";
			breed					= "troll";
			article					= "a";
			soundkey_hit			= "hit4";
			this.loot_families.Add("humanoid01");
			this.category = 6;
		}
	}
}
