/*
 * Grows plants on the player's cell in turn-based stages and yields a harvest item at the end.
 * plant maps a seed item id to a Plant_Basic with its sprite model and produce, and places it
 * unless the cell already holds a plant. Each plant is a sprite whose update walks a list of
 * PlantStep entries, comparing the manager's turn counter with the turn the current step began and
 * advancing at most one step per call. Reaching the last step creates the loot item that get_loot
 * returns; before that, get_loot returns null.
 */
using System.Collections.Generic;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone;


namespace welleren.soulsrescue.roguelike.life.plant
{
	class Plant : SpriteScaled
	{
		public static bool plant(Item seed_item)
		{
			Player player					= Player.instance;
			Cell cell						= Dungeon.instance[player.CX, player.CY];
			string seed_item_id				= seed_item.ItemType.ItemDesc.id;
			Plant pplant					= null;
						
			// A seed not listed here leaves pplant null, so plant returns false and nothing is
			// placed.
			if (seed_item_id=="seed_carrot01")
				pplant						= new Plant_Basic("items.carrot_seed_zone", 3, 3, 3, 3, ItemType.get("carrot01"), 1, 3);
			else if (seed_item_id=="seed_redapple01")
				pplant						= new Plant_Basic("items.redapple_seed_zone", 3, 3, 3, 3, ItemType.get("redapple01"), 1, 3);
			else if (seed_item_id=="seed_greenapple01")
				pplant						= new Plant_Basic("items.greenapple_seed_zone", 3, 3, 3, 3, ItemType.get("greenapple01"), 1, 3);
			else if (seed_item_id=="seed_goldapple01")
				pplant						= new Plant_Basic("items.goldapple_seed_zone", 3, 3, 3, 3, ItemType.get("goldapple01"), 1, 3);
			else if (seed_item_id=="seed_patato01")
				pplant						= new Plant_Basic("items.patato_seed_zone", 3, 3, 3, 3, ItemType.get("patato01"), 1, 3);
			
			if (pplant!=null)
			{
				bool ok						= true;
				List<Sprite> sprites		= cell.Sprites;
				// Any Plant sprite already on the cell blocks planting and logs a message.
				foreach (Sprite sprite in sprites)
				{
					if (sprite is Plant)
					{
						ok					= false;
						Log.print("█|c|ff0000█Already a plant here!", true);
					}
				}
				
				if (ok)
				{
					// The method returns true only when the new plant has been added to the cell.
					cell.add_sprite(pplant, 4, 0, true, 0);
					return true;
				}
			}
			
			return false;
		}
		
		
		
		
		protected int							turn_start_grow			= 0;
		
		protected List<PlantStep>				steps					= new List<PlantStep>();
		/// <summary>
		/// A value of -1 means no step has started yet, and update moves it to 0 on the first call.
		/// </summary>
		protected int							step_id					= -1;
		protected PlantStep						current_step			= null;
		
		protected ItemType						loot1					= null;
		protected int							qty						= 1;
		protected Item							final_loot1				= null;
		
		
		
		public Plant(SpriteModel basemodel)
		{
			this.init(basemodel);
			
			base.set_default_animation("seed", false);
			
			// This reads TurnManager.instance, so the manager must exist before any plant is
			// built.
			turn_start_grow				= TurnManager.instance.TurnCounter;
		}
		
		
		protected void add_step(PlantStep step)
		{
			steps.Add(step);
		}
		
		
		public override void update()
		{
			int last				= steps.Count-1;
			
			// The subclass constructor must have added steps, and the first update starts step 0.
			if (step_id<0 && steps.Count>0)
			{
				step_id				= 0;
				set_step(step_id);
			}
			else
			{
				int turn_delta		= TurnManager.instance.TurnCounter - current_step.turn_start_at;
				
				// Example: with steps of 3 turns and step 0 started at turn 10, step 1 begins at
				// turn 13, step 2 at 16 and the last step at 19, when the loot is created; the
				// last step never advances further.
				if (turn_delta>=current_step.turn_count && step_id<last)
				{
					step_id++;
					set_step(step_id);
					
					if (step_id==last)
					{
						set_loot();
					}
				}
			}
			
			base.update();
		}
		
		
		protected void set_step(int id)
		{
			current_step			= steps[id];
			base.set_animation(current_step.animation, true);
			// The start turn is recorded here, so each step's duration counts from the turn the
			// step was entered.
			current_step.turn_start_at = TurnManager.instance.TurnCounter;
		}
		
		
		

		
		protected class PlantStep
		{
			public string			animation			= null;
			public int				turn_count			= 0;
			public int				turn_start_at		= 0;
		
			public PlantStep(string animation, int turn_count)
			{
				this.animation				= animation;
				this.turn_count				= turn_count;
			}
		}
		
		public void set_loot()
		{
			final_loot1		= new Item(this.loot1, qty);
			// loot_master links the harvested item back to this plant.
			final_loot1.loot_master = this;
		}
		
		public Item get_loot()
		{
			return final_loot1;
		}
	} // class
	
	
	class Plant_Basic : Plant
	{
		public Plant_Basic(string modelname, int step1, int step2, int step3, int step4, ItemType loot1, int qtyA, int qtyB) : base( Sprite.get_m(modelname) )
		{			
			add_step( new PlantStep("seed", step1) );
			add_step( new PlantStep("step01", step2) );
			add_step( new PlantStep("step02", step3) );
			add_step( new PlantStep("step03", step4) );
			
			this.loot1					= loot1;
			// qtyA is the base quantity, and Time.rnd(qtyB-qtyA) adds the random spread on top of
			// it.
			this.qty					= Time.rnd(qtyB-qtyA)+qtyA;
		}
	}
	
	class Plant_Carrot : Plant
	{
		public Plant_Carrot() : base( Sprite.get_m("items.carrot_seed_zone") )
		{
			// Four stages of 3 turns each, the same as Plant_Basic gets from the plant method.
			add_step( new PlantStep("seed", 3) );
			add_step( new PlantStep("step01", 3) );
			add_step( new PlantStep("step02", 3) );
			add_step( new PlantStep("step03", 3) );
		}
	}
} // namespace
