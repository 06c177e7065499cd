/*
 * Turns an inventory item into an object placed on the player's current cell. It chooses the
 * concrete subclass from the item's id. If the cell already holds a deployable, it refuses and
 * nothing is placed. Subclasses place themselves through deploy_on_cell and expose their item
 * through get_loot.
 */
using System.Collections.Generic;

using welleren.troll;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.life.deployable
{
    /** Abstrait un objet qui est deployable. **/
    abstract class Deployable : SpriteScaled
    {
		/// <summary>
		/// Item exposed by get_loot; null here and filled in by subclasses.
		/// </summary>
		protected Item final_loot1 = null;
		
		public Deployable()
		{
			
		}
		
		public abstract void deploy_on_cell(Cell from);
		
		public Item get_loot() { return final_loot1; }
		
		/** Deploy an item (Make it present on map) **/
		public static bool deploy(Item seed_item)
		{
			Player player = Player.instance;
			Cell from = Dungeon.instance[player.CX, player.CY];
			string seed_item_id = seed_item.ItemType.ItemDesc.id;
			Deployable newdepl = null;
			
			// Only the "lamp00" id maps to a subclass; any other id leaves newdepl null, so the
			// method returns false.
			if (seed_item_id == "lamp00")
			{
				newdepl = new DeployableLamp();
			}
			
			if (newdepl != null)
			{
				List<Sprite> sprites = from.Sprites;
				bool can_deploy = true;
				// The scan does not stop at the first hit, so the message is logged once per
				// deployable already on the cell.
				foreach (Sprite sprite in sprites)
				{
					if (sprite is Deployable)
					{
						can_deploy = false;
						Log.print("█|c|ff0000█Already a deployable item here!", true);
					}
				}
				if (can_deploy)
				{
					newdepl.deploy_on_cell(from);
					return true;
				}
			}
			return false;
		}
    }
}
