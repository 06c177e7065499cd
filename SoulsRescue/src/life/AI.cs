/*
 * Picks one Action per call for a Monster: nothing when it is dead, a random step when it does not
 * aggro the player, and otherwise melee, backing away, a ranged shot or a chase step. Player
 * positions come from get_player_pos, which prefers the player's destination cell. Chasing and the
 * sight test both run the shared Pathfinder over a square of ViewRange cells around the monster.
 * get_pf_env refills the one env array for that square before each search.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.gui;

namespace welleren.soulsrescue.roguelike.life
{
	// Artificial Intelligence
	class AI
	{
		Monster entity = null;
		/// <summary>
		/// One Pathfinder is reused by every search, and callers take result[0] as the next cell to
		/// step into.
		/// </summary>
		troll.Pathfinder pf = null;
		
		/// <summary>
		/// Walkability grid indexed [row, column], with 1 for blocked and 0 for free; it is sized
		/// once in the constructor and refilled by get_pf_env.
		/// </summary>
		int[,] env = null;
		int env_w = 0;
		int env_h = 0;
		/// <summary>
		/// Map size is cached at construction, and get_pf_env blocks any window cell beyond it.
		/// </summary>
		int dungeon_w = 0;
		int dungeon_h = 0;

		/// <summary>
		/// When true, sprites are tinted red on attacks, blue when the player is seen and white
		/// when wandering.
		/// </summary>
		bool DEBUGCOLOR = false;
		
		/// <summary>
		/// Dungeon.instance and the entity's ViewRange are read only here, so both must be ready
		/// before the AI is built; ViewRange 7 gives a 15 by 15 env.
		/// </summary>
		public AI (Monster entity)
		{
			this.entity = entity;
			pf = new troll.Pathfinder();
			pf.diag_mode = true;
			env_w = entity.ViewRange*2+1;
			env_h = entity.ViewRange*2+1;
			env = new int[env_h, env_w];
			dungeon_w = Dungeon.instance.w;
			dungeon_h = Dungeon.instance.h;
		}
		
		/// <summary>
		/// Branch order matters: adjacency is tested before sight, so an aggressive monster next to
		/// the player melees or backs off. Only monsters whose AttackRangeMin and AttackRangeMax
		/// differ reach the ranged branch. Returns null when random_step finds nothing.
		/// </summary>
		public virtual Action get()
		{
				Action action = null;
				
				// Cleared first so a dead monster reports false; each branch that targets the
				// player sets it again.
				entity.isTrackingToAttack = false;
				
				if(entity != null && entity["life"].Value <= 0) // the Monster might be already dead
					return null;
				
				if(entity.AggroPlayer == true)
				{
					// Player is near ?
						if(player_is_near() == true)
						{
							entity.isTrackingToAttack = true;
							
							// The monster backs off to a neighbour not adjacent to the player, and
							// melees only when there is none.
							if(entity.try_keep_distance == true)
							{
								action = try_keep_distance();
								if(action == null)
								{
										action = attack();
								}
							}
							else
							{
								action = attack();
							}
						}
						else if(entity.AttackRangeMin != entity.AttackRangeMax && i_see_player() == true)
						{
							if(can_ranged_attack() == true)
							{
								entity.isTrackingToAttack = true;
								action = ranged_attack();
							}
							else
							{
								entity.isTrackingToAttack = true;
								action = follow_player();
								
								if(action != null)
								{
									// Distance keepers wait instead of stepping next to the
									// player's destination; for example, destination (10,10) and
									// step (11,9) differ by 1 and 1, so the monster waits.
									if(entity.try_keep_distance == true)
									{
										int dstcx_dif = Player.instance.DestCX - action.dst_cell.X;
										int dstcy_dif = Player.instance.DestCY - action.dst_cell.Y;
										
										dstcx_dif = Math.Abs(dstcx_dif);
										dstcy_dif = Math.Abs(dstcy_dif);
										
										if(dstcx_dif <= 1 && dstcy_dif <= 1)
										{
											action = new ActionWait(entity, entity.CX, entity.CY);
										}
									}
								}
							}
						}
						else if(i_see_player() == true)
						{
							// Only monsters with equal attack ranges get here, and they chase
							// whenever a path exists.
							entity.isTrackingToAttack = true;
							action = follow_player();
						}
						else
							action = random_step();
			
				}
				else
				{	
					action = random_step();
				}
					
				return action;				
		}
		
		/// <summary>
		/// Chebyshev distance of at most 1, so diagonal neighbours count, as does sharing the
		/// player's cell.
		/// </summary>
		protected virtual bool player_is_near()
		{
				int px = 0;
				int py = 0;
				get_player_pos(ref px, ref py);
				
				int cx = entity.CX;
				int cy = entity.CY;
				if( (Math.Abs(cx - px) <= 1) && (Math.Abs(cy - py) <= 1))
				{
					return true;
				}
				else
					return false;
		}
		
		/// <summary>
		/// Works in world units by scaling the destination cell by 16. For example, a monster at
		/// world (0,0) and a target cell (3,4) give a target of (48,64) and a distance of 80,
		/// inside an 18 to 80 range.
		/// </summary>
		protected virtual bool can_ranged_attack()
		{
			Player p = Player.instance;
			
			int purpose_x = p.DestCX*16;
			int purpose_y = p.DestCY*16;
			
			double distance = (purpose_x - entity.WX)*(purpose_x - entity.WX) + (purpose_y - entity.WY)*(purpose_y - entity.WY);
			distance = Math.Sqrt(distance);
			
			if(distance <= entity.AttackRangeMax && distance >= entity.AttackRangeMin)
			{
				float dx = purpose_x - entity.WX;
				float dy = purpose_y - entity.WY;
				
				float ax = Math.Abs(dx);
				float ay = Math.Abs(dy);
				
				// Normalises the direction so the larger axis moves 1 unit per step of i; for
				// example, (48,64) becomes (0.75,1).
				if(ax < ay)
				{
					dy /= ay; // ay > ax. To set => |dy| = 1
					dx /= ay;
				}
				else if(ax > ay)
				{
					dx /= ax; // ax > ay. To set => |dx| = 1
					dy /= ax;
				}
				else
				{
					dx /= ax; // ax = ay, one of dx or dy are already 1, so it does not matter
					dy /= ay;
				}
				
				MapBase m = Dungeon.instance.CurrentFloor;
				
				// Samples the ray every 0.1 units and rounds each sample to the nearest cell.
				// Reaching the target cell first allows the shot, and a cell that blocks this
				// entity forbids it. A run to the full distance also allows it.
				for(float i=0; i<distance; i+=0.1f)
				{
					int cx = Convert.ToInt32((entity.WX + dx*i) / 16f);
					int cy = Convert.ToInt32((entity.WY + dy*i) / 16f);
					
					if(p.DestCX == cx && p.DestCY == cy)
					{
						return true;
					}
					
					if(m[cx, cy].check_dontpass(entity, false) == true)
					{
						return false;
					}
				}
				
				return true;
			}
			else
				return false;
		}
		
		protected virtual Action attack()
		{
				int px = 0;
				int py = 0;
				get_player_pos(ref px, ref py);
				
				if(DEBUGCOLOR == true)
					entity.Sprite.set_color(Color.Red);
				
				return new ActionAttack(entity, Player.instance, px, py);
		}
		
		protected virtual Action ranged_attack()
		{
			int px = 0;
			int py = 0;
			get_player_pos(ref px, ref py);
			
			if(DEBUGCOLOR == true)
					entity.Sprite.set_color(Color.Red);
			
			return new ActionRangedAttack(entity, Player.instance, px, py);
		}
		
		/// <summary>
		/// Returns a move to the first passable neighbour, in neighbour_list order, that is more
		/// than one cell from the player's destination on some axis. Returns null when none
		/// qualifies.
		/// </summary>
		protected virtual Action try_keep_distance()
		{
				MapBase m = Dungeon.instance.CurrentFloor;
				Player p = Player.instance;
				

				Cell emc = m[entity.CX, entity.CY];
				foreach(Cell nc in emc.neighbor_list)
				{
						if(nc.MonsterDontPass == false)
						{
							int dist_x = Math.Abs(p.DestCX - nc.X);
							int dist_y = Math.Abs(p.DestCY - nc.Y);
							
							if(dist_x > 1 || dist_y > 1)
								return new ActionMove(entity, nc.X, nc.Y);
						}
				}
				
				return null;
		}
		
		/// <summary>
		/// 'Seeing' means the pathfinder finds a non-empty path in the view window. Cells are
		/// judged by MonsterDontPassWOEntities and Deadly, not MonsterDontPass.
		/// </summary>
		protected virtual bool i_see_player()
		{
				int px = 0;
				int py = 0;
				get_player_pos(ref px, ref py);
				
                bool find = pf.path(get_pf_env(), 
                    entity.CX - entity.ViewRange, entity.CY - entity.ViewRange,
                    entity.ViewRange*2+1, entity.ViewRange*2,
                    new troll.PathPoint(entity.CX, entity.CY), new troll.PathPoint(px, py));
                    
                if(find == true && pf.result.Count > 0)
                {
                	if(DEBUGCOLOR == true)
                		entity.Sprite.set_color(Color.Blue);
                	
                	return true;
                }
                else
                	return false;
		}
		
		/// <summary>
		/// Paths use MonsterDontPass as the blocking test. If the first step is still occupied, the
		/// move targets the monster's own cell, and with no path it falls back to random_step,
		/// which may be null.
		/// </summary>
		protected virtual Action follow_player()
		{
				Action ma = null;
				
				int px = 0;
				int py = 0;
				get_player_pos(ref px, ref py);
				
				bool find = pf.path(get_pf_env(false, true), 
                        entity.CX - entity.ViewRange, entity.CY - entity.ViewRange,
                        entity.ViewRange*2+1, entity.ViewRange*2,
                        new troll.PathPoint(entity.CX, entity.CY), new troll.PathPoint(px, py));
                
                if(find == true)
                {
						troll.PathPoint next = pf.result[0];
						
						MapBase m = Dungeon.instance.CurrentFloor;
						
						if(m[next.x, next.y].Entity != null)
						{
							ma = new ActionMove(entity, entity.CX, entity.CY);
						}
						else
							ma = new ActionMove(entity, next.x, next.y);
				}
				else
				{
						ma = random_step();
				}
				
				return ma;
		}
		
		/// <summary>
		/// Tries at most 10 random goals within ViewRange and returns a step onto the first free
		/// cell of a found path; after 10 failures it returns null.
		/// </summary>
		protected virtual Action random_step()
		{
			
			if(DEBUGCOLOR == true)
				entity.Sprite.set_color(Color.White);
			
				bool found = false;
				int checks = 0;
				
				MapBase m = Dungeon.instance.CurrentFloor;
				
				while(found == false && checks < 10) 
				{
					int px = entity.CX + troll.Time.rnd(entity.ViewRange*2) - entity.ViewRange;
					int py = entity.CY + troll.Time.rnd(entity.ViewRange*2) - entity.ViewRange;
					
					int x1 = entity.CX - entity.ViewRange;
					int y1 = entity.CY - entity.ViewRange;
					int x2 = entity.CX + entity.ViewRange;
					int y2 = entity.CY + entity.ViewRange;
					
					
                    bool find = pf.path(get_pf_env(true, true), x1, y1, x2-x1, y2-y1, new troll.PathPoint(entity.CX, entity.CY), new troll.PathPoint(px, py));
                    if(find == true && pf.result.Count > 0)
                    {
                        troll.PathPoint next = pf.result[0];
						
						if(m[next.x, next.y].Entity != null)
						{
							checks++;
							continue;
						}
						else
						{
							return new ActionMove(entity, next.x, next.y);
						}
                    }
                    
                    checks++;
				}
				
			return null;
		}
		
		/// <summary>
		/// The player's current cell is used only when both destination coordinates are -1.
		/// </summary>
		protected virtual void get_player_pos(ref int px, ref int py)
		{
				Player p = Player.instance;
				px = p.DestCX;
				py = p.DestCY;
				
				if(px == -1 && py == -1 )
				{
					px = p.CX;
					py = p.CY;
				}
		}
		
		/// <summary>
		/// Refills and returns the same shared env each call, so an earlier result is overwritten.
		/// Off-map, Deadly or impassable cells become 1 and the rest 0, and with_other_monster
		/// switches the impassable test to MonsterDontPass.
		/// </summary>
		protected virtual int[,] get_pf_env(bool with_player=false, bool with_other_monster=false)
		{
				MapBase m = Dungeon.instance.CurrentFloor;
				
				int left = entity.CX - entity.ViewRange;
				int up = entity.CY - entity.ViewRange;
				int right = entity.CX + entity.ViewRange;
				int down = entity.CY + entity.ViewRange;
				
				for(int y=up; y<=down; y++)
				{
					for(int x=left; x<=right; x++)
					{
						if(x<0 || y<0 || x>dungeon_w-1 || y>dungeon_h-1)
						{
							// The offsets put the window's top-left cell (CX-ViewRange,
							// CY-ViewRange) at env[0,0].
							env[y-up, x-left] = 1;
							continue;
						}
						
						if(with_other_monster == false && m[x, y].MonsterDontPassWOEntities == true)
						{
							env[y-up, x-left] = 1;
							continue;
						}
						else if(with_other_monster == true && m[x, y].MonsterDontPass == true)
						{
							env[y-up, x-left] = 1;
							continue;
						}
						else if(m[x, y].Deadly == true)
						{
							env[y-up, x-left] = 1;
							continue;
						}
						else
							env[y-up, x-left] = 0;
					}
				}
				
				return env;
		}
		
		
	}
}
