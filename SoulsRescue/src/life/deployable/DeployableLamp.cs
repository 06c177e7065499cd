/*
 * Lamp deployable. Building it creates its one-count lamp item. Placing it on a cell adds the lamp
 * sprite and a tinted light there, and removal takes the light back off the stored cell.
 */
using welleren.troll;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;

namespace welleren.soulsrescue.roguelike.life.deployable
{
    /** Light object. **/
    class DeployableLamp : Deployable
    {
		// Light spread as deployable.
		Light light = null;
		Cell from = null;
		
		public DeployableLamp()
		{
			// The item points back to this lamp through loot_master.
			final_loot1 = new Item(ItemType.get("lamp00"), 1);
			final_loot1.loot_master = this;
		}
		
		public override void deploy_on_cell(Cell from)
		{
			init(Sprite.get_m("items.lamp00"));
			// Stored so remove_from_cell reaches the same cell; before deploy_on_cell runs, from
			// is still null.
			this.from = from;
			from.add_sprite(this, 4, 0, true, 0, false);
			light = new Light(96, 1);
			light.set_color(Microsoft.Xna.Framework.Color.FromNonPremultiplied(0xFF, 0x7F, 0x1F, 0xFF));
			from.add_light(light, true);
		}
		
		public override void remove_from_cell()
		{
			from.rmv_light(light);
		}
    }
}
