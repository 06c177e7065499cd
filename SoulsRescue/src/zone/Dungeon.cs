/*
 * Holds every floor of the game world and tracks which one the player is on. The constructor
 * registers one builder delegate per floor id and sets the static instance. create_a_floor is then
 * called per id and appends the result, so floors[id] matches id only when ids are created in
 * ascending order from 0. select_floor, go_down, go_up and go switch the current floor, place the
 * player, reveal the arrival room and refresh the minimap. Monster queries build a wall/door grid
 * of the current floor and rank reachable living entities by path length and direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.zone.model;

namespace welleren.soulsrescue.roguelike.zone
{
    class Dungeon
    {
		/// <summary>
		/// Set by the constructor, so the most recently built Dungeon wins; go_down and get_pf_env
		/// read the current floor through it.
		/// </summary>
		public static Dungeon instance = null;

		public const int ROOMMAX = 256;

		// Size of a cell in pixels.
		public const int cellw = Troll.TSZ;
		public const int cellh = Troll.TSZ;

	    //if true, it's "classic" mode
	    public static bool classic = false;

	    //if true, allow diagonal movement
	    public static bool directmove = false;

	    public static bool show_all_map = false;

		public int w = 128;
		public int h = 128;
		/// <summary>
		/// Upper bound on floor ids: go_down stops before reaching it, and MaxFloor and
		/// get_floor2created_count return it.
		/// </summary>
		public int z = 15; //nb of floors of the world

		public List<MapBase> floors = new List<MapBase>();
		/// <summary>
		/// Stays null until select_floor or go runs; update checks for null but get_sprites,
		/// get_lights, get_fogs and go_down do not.
		/// </summary>
		private MapBase current_floor = null;

		public static int total_xp = 0;

		//3 levels per environment
		public const int LEVEL_PER_ENV = 3;

		public const int MONSTER_COUNT_PER_LEVEL_MIN = 48;
		public const int MONSTER_COUNT_PER_LEVEL_MAX = 48;
		public const int ROOM_COUNT_PER_LEVEL_MIN = 32;
		public const int ROOM_COUNT_PER_LEVEL_MAX = 60;

		public const int TRAPWALL_COUNT_PER_LEVEL_MIN = 10;
		public const int TRAPWALL_COUNT_PER_LEVEL_MAX = 20;
		public const float TRAPWALL_COUNT_PER_ROOM = 0.25f; //per room

		public const float TRAPFLOOR_COUNT_PER_ROOM = 0.2f; //per room

		//proba for each monster type per level
		public static float[] monster_type_lvlA = new float[] {20, 20, 20, 20, 20,  0,  0 };
		/// <summary>
		/// Rows B and C sum to 100 like row A (12.5 + 4 × 18.75 + 12.5), with seven entries, as in
		/// monster_base_life and monster_base_dmg.
		/// </summary>
		public static float[] monster_type_lvlB = new float[] {12.5f, 18.75f, 18.75f, 18.75f, 18.75f, 12.5f,  0 };
		public static float[] monster_type_lvlC = new float[] {12.5f, 18.75f, 18.75f, 18.75f, 18.75f, 12.5f,  0 };
		public static int[] monster_base_life = new int[] {24, 30, 60, 80, 80, 130, 350 };
		public static int[] monster_level_per_floor = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
		public static float[] monster_base_dmg = new float[] {8, 9, 10, 11, 11, 12, 14 };

		/// <summary>
		/// Both loot tables have eleven entries, and entry 0 is an empty string.
		/// </summary>
		public static string[] loot_shelf = new string[] { "", "destroy00", "destroy01", "destroy02", "destroy03", "destroy03", "destroy03", "destroy03", "destroy03", "destroy03", "destroy03", };
		public static string[] loot_chest = new string[] { "", "chest00", "chest00", "chest00", "chest00", "chest00", "chest00", "chest00", "chest00", "chest00", "chest00", };




		/// <summary>
		/// Fifty slots, of which only 0 to 4 are filled; other ids below 50 yield a null floor, and
		/// id 50 or more throws IndexOutOfRangeException.
		/// </summary>
		private Func<int, MapBase>[] funcs = new Func<int, MapBase>[50];

		public const int LAST_FLOOR_ID = 4;


		/// <summary>
		/// Cell lookup on the current floor; the three-argument form reads any floor by its index
		/// in floors.
		/// </summary>
		public Cell this[int x, int y]
		{
			get { return current_floor[x, y]; }
		}

		public MapBase this[int id]
		{
			get { return floors[id]; }
		}

		public Cell this[int x, int y, int z]
		{
			get { return floors[z][x, y]; }
		}

		public int MaxFloor
		{
			get { return z; }
		}

		public MapBase CurrentFloor
		{
			get { return current_floor; }
		}



		/// <summary>
		/// Registers the five floor builders by id before RoomLibrary.init, which the generator
		/// later draws room models from.
		/// </summary>
		public Dungeon()
		{
			instance = this;

			funcs[0] = new Func<int, MapBase>(create_floor_entrance);
			funcs[1] = new Func<int, MapBase>(create_floor_crypt);
			funcs[2] = new Func<int, MapBase>(create_floor_tropical);
			funcs[3] = new Func<int, MapBase>(create_floor_ice);
			funcs[4] = new Func<int, MapBase>(create_floor_void);

			RoomLibrary.init();
		}

		/// <summary>
		/// Counts from 0 up to z, so the result is simply z (15 with the default).
		/// </summary>
		public int get_floor2created_count()
		{
			int ret = 0;

			for (int i = 0; i < z; i++)
				ret++;

			return ret;
		}

		/// <summary>
		/// Appends rather than inserts, so calling with ids 0, 1, 2 in order keeps floors[id]
		/// aligned with each floor's ID, which go_down and go_up rely on.
		/// </summary>
		public void create_a_floor(int id)
		{
			MapBase floor = null;
			if(funcs[id] != null)
			{
				floor = funcs[id](id);
				floors.Add(floor);
			}
			else
				floors.Add(null);
		}

		/// <summary>
		/// Retries with a fresh FloorIce until fill succeeds; there is no retry cap, so a layout
		/// that never fills keeps this loop running.
		/// </summary>
		private MapBase create_floor_ice(int id)
		{
			FloorIce floor = new FloorIce(w, h, id);
			bool ok = false;
			int cnt = 0;

			while (!ok)
			{
				ok = floor.fill();
				if (!ok)
				{
					floor = new FloorIce(w, h, id);
					cnt++;
					// Any integer modulo 1 is 0, so the retry count is printed after every failed
					// attempt.
					if (cnt%1==0)
						Console.WriteLine(cnt);
				}
			}

			return floor;
		}

		private MapBase create_floor_crypt(int id)
		{
			FloorCrypt floor = new FloorCrypt(w, h, id);
			bool ok = false;
			while (!ok)
			{
				ok = floor.fill();
				if (!ok)
				{
					floor = new FloorCrypt(w, h, id);
				}
			}

			return floor;
		}

		private MapBase create_floor_tropical(int id)
		{
			FloorTropical floor = new FloorTropical(w, h, id);
			bool ok = false;
			while (!ok)
			{
				ok = floor.fill();
				if (!ok)
				{
					floor = new FloorTropical(w, h, id);
				}
			}

			return floor;
		}

		private MapBase create_floor_void(int id)
		{
			FloorVoid floor = new FloorVoid(w, h, id);
			bool ok = false;
			while (!ok)
			{
				ok = floor.fill();
				if (!ok)
				{
					floor = new FloorVoid(w, h, id);
				}
			}

			return floor;
		}




		/// <summary>
		/// The entrance texture is looked up by name and loaded from disk only when not already
		/// registered, so repeated builds reuse it.
		/// </summary>
		private MapBase create_floor_entrance(int id)
		{
			//create tilesets.
			TrollTexture texture = TrollTexture.get("map_entrance");
			if (texture == null)
				texture = new TrollTexture("map_entrance", Troll.path_res + "map_start.png");


			FloorEntrance floor = new FloorEntrance(id, texture);

			// Unlike the other builders, fill runs once and its result is not checked.
			floor.fill();

			return floor;
		}


		public void update()
		{
			if (current_floor != null)
				current_floor.update();
		}


		public List<Sprite> get_sprites()
		{
			return current_floor.get_sprites();
		}

		public List<Light> get_lights()
		{
			return current_floor.get_lights();
		}

		public List<Sprite> get_fogs()
		{
			return current_floor.get_fogs();
		}

		public void select_floor(int id)
		{
			current_floor = floors[id];
		}

		/// <summary>
		/// Returns without moving when the next id is z or beyond, or when that slot holds a null
		/// floor; otherwise the player starts at the new floor's start cell, scaled by 16 into
		/// world coordinates.
		/// </summary>
		public void go_down()
		{
			int new_id = current_floor.ID + 1;

			if (new_id >= z)
				return;

			if (floors[new_id] == null)
				return;
			
			current_floor = floors[new_id];
			Player.instance.set_worldpos(current_floor.StartX * 16, current_floor.StartY * 16);

			//remove hidden tiles
			TrollBit discovered = new TrollBit(ROOMMAX);
			// Only room bit 0 is marked discovered, so the arrival room on the lower floor is
			// assumed to be room 0.
			discovered[0] = true;
			instance.CurrentFloor.discovered(discovered);

			update_minimap();
		}

		/// <summary>
		/// Puts the player on the upper floor's down stairs and reveals the room owning that cell;
		/// unlike go_down, it has no null check on the target slot.
		/// </summary>
		public void go_up()
		{
			int new_id = current_floor.ID - 1;
			if (new_id < 0)
				return;

			current_floor = floors[new_id];
			Player.instance.set_worldpos(current_floor.StairDownX * 16, current_floor.StairDownY * 16);
			Cell t = current_floor[current_floor.StairDownX, current_floor.StairDownY];
			current_floor.discovered(t.broom_id);
			update_minimap();
		}

		/// <summary>
		/// Jumps to any floor id and cell without bounds checks, revealing only the room of the
		/// target cell.
		/// </summary>
		public void go(int id, int x, int y)
		{
			current_floor = floors[id];
			Player.instance.set_worldpos(x * 16, y * 16);
			//remove hidden tiles
			Cell t = current_floor[x, y];
			current_floor.discovered(t.broom_id);
			update_minimap();
		}

		public void update_minimap()
		{
			Player p = Player.instance;
			WinMiniMap w = (WinMiniMap)Gui.instance["minimap"];
			if (w != null)
			{
				w.update_map(p.CX, p.CY, true);
			}
		}

		/// <summary>
		/// Keeps living entities on the current floor that a diagonal-enabled path reaches, keyed
		/// so that SortedList orders them by path length, then angle, then list position.
		/// </summary>
		public SortedList<int, TurnEntity> get_monsters_by_distance(int cx, int cy)
		{
			SortedList<int, TurnEntity> val = new SortedList<int, TurnEntity>();

			int cpt = 0;
			Pathfinder pf = new Pathfinder();
			pf.diag_mode = true;
			foreach (TurnEntity e in current_floor.entities)
			{
				if (e["life"].Value <= 0)
					continue;

				// The grid is rebuilt for each entity, so doors opened or closed between calls are
				// reflected.
				int[,] m = get_pf_env();
				// TRAPWALL_COUNT_PER_LEVEL_MIN (10) serves here as the path length limit: entities
				// more than 10 path steps away are skipped.
				if (pf.path(m, 0, 0, w, h, new PathPoint(cx, cy), new PathPoint(e.CX, e.CY) ) && pf.result.Count <= TRAPWALL_COUNT_PER_LEVEL_MIN)
				{
					// Angle of the query point seen from the entity, in degrees; adding 360 then
					// taking modulo 360 maps -90 to 270, giving 0 to 359.
					int angle = (int)(Math.Atan2(cy - e.CY, cx - e.CX) * 180 / Math.PI);
					angle += 360;
					angle = angle % 360;

					// Example: a path of 4 steps, angle 90, entity index 2 gives 4090002; the
					// index keeps keys distinct, since SortedList.Add throws on a duplicate key.
					int index = (pf.result.Count * 1000000) + (angle * 1000) + cpt;

					val.Add(index, e);					
				}

				cpt++;
			}

			Console.WriteLine("sorted monsters: " + val.Count);
			return val;
		}

		/// <summary>
		/// Marks blocked cells as 1 and free cells as 0, reading whichever floor is current on the
		/// static instance.
		/// </summary>
		protected virtual int[,] get_pf_env()
		{
			int[,] grid = new int[w, h];

			MapBase m = Dungeon.instance.CurrentFloor;

			int x1 = 0; int y1 = 0; int x2 = w-1; int y2 = h-1;

			for (int y = y1; y <= y2; y++)
			{
				for (int x = x1; x <= x2; x++)
				{
					Cell c = m[x, y];
					// Plain walls and closed doors block; a wall cell that holds an open door
					// stays passable.
					if (c.wall && c.door == null)
						grid[y, x] = 1;
					else
						if (c.door != null && c.door.Closed)
							grid[y, x] = 1;
						else
							grid[y, x] = 0;
				}
			}

			return grid;
		}


		/// <summary>
		/// Zeroes the life of every living monster on the current floor and reports it as attacked
		/// by the player; monsters with Category 7 or above are spared unless boss is true.
		/// </summary>
		public void kill_em_all(bool boss = true)
		{
			Player p = Player.instance;
			foreach (TurnEntity e in current_floor.entities)
			{
				if (e is Monster)
				{
					int cat = ((Monster)e).Category;
					if (cat < 7 || boss)
					{
						if (e["life"].Value > 0)
						{
							e["life"].set(0);
							// Life is set to 0 before been_attacked so the entity sees itself dead
							// when that call runs.
							e.been_attacked(p, -1, false, false);
						}
					}
				}
			}
		}
    }
}
