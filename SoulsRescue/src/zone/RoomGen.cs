/*
 * Models one generated room: its index, size, floor points and doors, plus a parent link to
 * another room. Floor points are later resolved into map cells, and the chain of parents measures
 * how far the room lies from its root.
 */
using System.Collections.Generic;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone {
	class RoomGen {
		
		public int idx = 0;
		public int w = 0;
		public int h = 0;
		public TrollBit broom_id = new TrollBit(Dungeon.ROOMMAX);
		public List<PathPoint> floors = new List<PathPoint>();
		public List<Cell> floor_cells = new List<Cell>();
		public List<Cell> doors = new List<Cell>();
		public RoomGen parent_room = null;
		
		public RoomGen(int idx, int w, int h) {
			this.idx = idx;
			this.w = w;
			this.h = h;
		}
		
		/// <summary>
		/// Rebuilds floor_cells from floors by looking each point up in the map, so it must be
		/// called again after floors changes.
		/// </summary>
		public void set_floor_cells(MapBase map) {
			floor_cells.Clear();
			foreach(PathPoint fl in floors) {
				floor_cells.Add(map[fl.x, fl.y]);
			}
		}
		
		/// <summary>
		/// Counts parent links up to the root, so a root room returns 0 and a child of a root
		/// returns 1.
		/// </summary>
		public int get_room_distance() {
			int distance = 0;
			RoomGen r = this.parent_room;
			while(r != null) {
				distance++;
				r = r.parent_room;
			}
			return distance;
		}
	}
	
}
