/*
 * Describes one queued turn action as plain data and builds each kind of action from an entity and
 * a target cell. Every subclass constructor does the same setup. It turns the target cell into
 * pixel coordinates, looks up the source and destination cells, records the entity's current world
 * position, sets a sign of -1, 0 or 1 per axis toward the destination, and starts a countdown of
 * 16. The subclasses differ only in the Action_Type they set, in whether a target entity is
 * stored, and in the 0.25 delay that monsters get on melee and ranged attacks. TurnManager later
 * hands each action to its source entity and watches the done and cancelled flags.
 */
using welleren;
using welleren.troll;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.life
{
	class Action
	{
		/// <summary>
		/// Action_Type.none is also the type a wait uses, so none does not mean the object is
		/// unused.
		/// </summary>
		public Action_Type	type				= Action_Type.none;
		public int			state				= 0;
		public float		destination_x		= 0;
		public float		destination_y		= 0;
		public float		current_x			= 0;
		public float		current_y			= 0;
		/// <summary>
		/// The direction holds only the sign of the offset on each axis, not a normalised vector,
		/// so a diagonal step gives (1,1).
		/// </summary>
		public float		direction_x			= 0;
		public float		direction_y			= 0;
		public float		delay				= 0;
				
		public Cell			src_cell			= null;
		public Cell			dst_cell			= null;
				
		/// <summary>
		/// Every constructor sets source, and it is dereferenced when the action is applied; only
		/// the two attack kinds set target, which stays null otherwise.
		/// </summary>
		public TurnEntity	source				= null;
		public TurnEntity	target				= null;				
		
		public float		countdown			= 0;
				
		/// <summary>
		/// TurnManager.check_all_finished reads done to decide when a turn is over; cancelled
		/// actions are skipped both when applied and when completion is checked.
		/// </summary>
		public bool			done				= false;
		public bool			cancelled			= false;
	}
			

	class ActionRangedAttack : Action
	{
		public ActionRangedAttack(TurnEntity entity, TurnEntity target, int cell_dest_x, int cell_dest_y)
		{
			// Cell coordinates become pixel coordinates by multiplying by the cell size; with a
			// cell width of 32, cell 4 gives x = 128.
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			// The pixel target is compared with the entity's world position: with WX = 96 and
			// dest_x = 128, dx = 32 so direction_x is 1, and an equal coordinate leaves that axis
			// at 0.
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			type				= Action_Type.ranged_attack;
			countdown			= 16;
			
			source				= entity;
			this.target			= target;
			
			// Monsters get a 0.25 delay before a ranged attack, while for the player it stays 0.
			if (entity is Monster)
				delay			= 0.25f;
		}
	}
	
	
	class ActionAttack : Action
	{
		public ActionAttack(TurnEntity entity, TurnEntity target, int cell_dest_x, int cell_dest_y)
		{
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			type				= Action_Type.attack;
			countdown			= 16;
			
			source				= entity;
			this.target			= target;
			
			if (entity is Monster)
				delay			= 0.25f;
		}
	}
	
	class ActionWait : Action
	{
		public ActionWait(TurnEntity entity, int cell_dest_x, int cell_dest_y)
		{
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			// A wait reuses the none type, so it is applied like any other action but carries no
			// move, attack or door meaning.
			type				= Action_Type.none;
			countdown			= 16;
			
			source				= entity;
		}
	}
	

	class ActionOpenDoor : Action
	{
		public ActionOpenDoor(TurnEntity entity, int cell_dest_x, int cell_dest_y)
		{
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			type				= Action_Type.opendoor;
			countdown			= 16;
			
			source				= entity;
		}
	}
	

	class ActionDontPass : Action
	{
		public ActionDontPass(TurnEntity entity, int cell_dest_x, int cell_dest_y)
		{
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			type				= Action_Type.dontpass;
			countdown			= 16;
			
			source				= entity;
		}		
	}
	
	class ActionMove : Action
	{
		public ActionMove(TurnEntity entity, int cell_dest_x, int cell_dest_y)
		{
			int dest_x			= cell_dest_x*Dungeon.cellw;
			int dest_y			= cell_dest_y*Dungeon.cellh;
			
			src_cell			= Dungeon.instance[entity.CX, entity.CY];
			dst_cell			= Dungeon.instance[cell_dest_x, cell_dest_y];
			
			float dx			= dest_x-entity.WX;
			float dy			= dest_y-entity.WY;
			
			if (dx>0)
				direction_x = 1;
			else if (dx<0)
				direction_x = -1;
			
			if (dy>0)
				direction_y = 1;
			else if (dy<0)
				direction_y = -1;
			
			current_x			= entity.WX;
			current_y			= entity.WY;
			
			destination_x		= dest_x;
			destination_y		= dest_y;
			
			type				= Action_Type.move;
			countdown			= 16;
			
			source				= entity;
		}
	}
}
