/*
 * Builds the Blob, a category 2 melee monster with one loot family, a yellow-green light and a
 * classic tile.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.life
{
	class MBlob : Monster
	{
		public MBlob()
		{	
			sprite.init( troll.Sprite.get_m("monsters_crypt.blob") );
			sprite.set_default_animation("idle", false);
			
			// No attack or view ranges are assigned here, so the AI works with whatever Monster
			// provides.
			set_ai(new AI(this));

			this["life"] = new Attribut("life", 50, 0, 50);
			this["atk"] = new Attribut("attack", 10, 0, 0);
			
			name = "Blob";
			breed = "blob";
			article = "a";
			
			loot_families.Add("basic00");
			
			light = new roguelike.light.Light(64, 0);
			light.set_color(Microsoft.Xna.Framework.Color.YellowGreen);
			
			classic_tile = new ClassicTile(troll.Sprite.get_m("classic.blob00"));
			category = 2;
		}
	}
}
