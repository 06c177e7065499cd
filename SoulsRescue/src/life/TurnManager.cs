/*
 * Resolves one game turn and tracks when its actions have finished playing. Entities queue actions
 * with add_action. update applies each non-cancelled action through its source and moves it to the
 * running list, then fires trap walls near the player, heals the player, ticks buffs and clears
 * dead entities from their cells. check_all_finished is polled afterwards and empties the running
 * list once every action is done. clear_actions advances the turn counter that plants read.
 */
using System;
using System.Collections.Generic;

using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.traps;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.gui;


namespace welleren.soulsrescue.roguelike.life
{
	class TurnManager
	{
		/// <summary>
		/// The constructor sets this, so only the most recently created manager is reachable.
		/// </summary>
		public static TurnManager	instance				= null;
		
		public int					TurnCounter				{ get{ return turn_counter; } }
		private int					turn_counter			= 0;
		private List<Action>		actions					= new List<Action>();
		private List<Action>		actions2rmv				= new List<Action>();
		private List<Action>		actions_running			= new List<Action>();
		
		
		public TurnManager()
		{
			instance				= this;
		}
		
		public void clear_actions()
		{
			// The turn counter grows only here, so a turn counts when clear_actions is called, not
			// when update runs.
			turn_counter++;
			actions.Clear();
			this.actions_running.Clear();
		}
		
		public void add_action(Action action)
		{
			// A null action is dropped here, so update never has to check for one.
			if (action==null)
				return;
			
			this.actions.Add(action);
		}
		
		public void update()
		{
			WinNpcAttack winnpcattack	= (WinNpcAttack) Gui.instance["winnpcattack"];
			winnpcattack.clear();
			
			foreach (Action action in this.actions)
			{
				if (action.cancelled)
					continue;
				
				action.source.apply_action(action);
				// Applied actions are kept in actions_running so check_all_finished can wait on
				// their done flag.
				this.actions_running.Add(action);
				
				if (action.source.isTrackingToAttack)
					winnpcattack.add_npc( action.source );
			}
			
			Dungeon dungeon			= Dungeon.instance;
			int dungeon_w			= dungeon.w;
			int dungeon_h			= dungeon.h;
			int pcx					= Player.instance.CX;
			int pcy					= Player.instance.CY;
			
			// Half the screen measured in cells around the player, plus a margin: with a width of
			// 640 and cells of 32 pixels, ncells_x is 10, so columns run from pcx-11 to pcx+12
			// before clamping to the dungeon.
			int ncells_x			= (int)(Troll.param.ScaledWidth/Dungeon.cellw/2f);
			int ncells_y			= (int)(Troll.param.ScaledHeight/Dungeon.cellh/2f);
			int left				= pcx-ncells_x-1;
			int top					= pcy-ncells_y-1;
			int right				= pcx+ncells_x+2;
			int bottom				= pcy+ncells_y+2;
			
			if (left<0)
				left				= 0;
			
			if (right>dungeon_w-1)
				right				= dungeon_w-1;
			
			if (top<0)
				top					= 0;
			
			if (bottom>dungeon_h-1)
				bottom				= dungeon_h-1;
			
			for (int cell_y=top ; cell_y<=bottom ; ++cell_y)
			{
				for (int cell_x=left ; cell_x<=right ; ++cell_x)
				{
					Cell cell			= dungeon.CurrentFloor[cell_x, cell_y];
					
					List<Interactive> interactives	= cell.get_interactive();
					foreach (Interactive interactive in interactives)
					{
						if (interactive is TrapWall)
							((TrapWall)interactive).check_launch();
					}
				}
			}
			
			
			
			// The queue is emptied only after the loop, so each queued action is applied exactly
			// once.
			this.actions.Clear();
					
			// life healing
			if (Player.instance["life"].Value>0)
				Player.instance["life"].add(Player.instance["life"].Max*0.005);
					
			
			List<TurnEntity> entities	= new List<TurnEntity>();
			entities.Add(Player.instance);
			foreach (TurnEntity entity in dungeon.CurrentFloor.entities)
			{
				entities.Add(entity);
			}
			
			// Expired buffs are collected first and removed after the loop, because removing items
			// from a List while enumerating it throws.
			List<Buff> buffs2rmv = new List<Buff>();
			foreach (TurnEntity entity in entities)
			{
				buffs2rmv.Clear();
				
				foreach (Buff buff in entity.buffs)
				{
					bool still_active = buff.turn_update();
					if (!still_active)
						buffs2rmv.Add(buff);
				}
				
				foreach (Buff buff in buffs2rmv)
					entity.buffs.Remove(buff);
			}
			
			
			// Every cell of the floor is scanned, not just the visible area, and any entity whose
			// life is 0 or less is unlinked from its cell.
			for (int y=0 ; y<dungeon.h ; ++y)
			{
				for (int x=0 ; x<dungeon.w ; ++x)
				{
					Cell cell		= dungeon.CurrentFloor[x,y];
										
					if (cell==null)
						continue;
					
					if (cell.Entity==null)
						continue;
					
					TurnEntity entity2rmv	= (TurnEntity) cell.Entity;
					if (entity2rmv["life"].Value<=0)
						cell.Entity			= null;
				}
			}
			
			Player.instance.calcul_me();
		}
		
		
		public bool check_all_finished()
		{
			bool all_finished	= true;
			
			// Cancelled actions never hold up the turn, and the first unfinished action ends the
			// scan.
			foreach (Action action in this.actions_running)
			{
				if (action.cancelled)
					continue;
				
				if (!action.done)
				{
					all_finished	= false;
					break;
				}
			}
			
			if (all_finished)
				this.actions_running.Clear();
			
			return all_finished;
		}
	}	
}
