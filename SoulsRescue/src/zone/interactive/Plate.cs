/*
 * Pressure plate that, when entity_interact_by_move runs, fires one of three effects picked at
 * random in the constructor. The three effects are a chest in a free neighbouring cell, rnd(3)+1
 * monsters around the plate, or an arrow shot at the player from a wall on the same row. Chest and
 * monster plates then set state 1 and stay down for good. The arrow plate stays armed, and
 * update_all raises it again once the player stands on another cell.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
	class Plate:Interactive
	{
		bool check_player = false;
		int state = 0; // 0:desactive 1:activer
		int type_fx = 0;
		BlockEvent eb = new BlockEvent();

        public Plate(SpriteModel model, Cell from):base(model, from)
        {
		  state = 0;
          block = false;
		  from.add_sprite(this, 1, 0, true, 0);
		  type_fx = Time.rnd(3);
		  set_default_animation("up");
        }

        public override void update_all()
        {
			if(state==0)
			{
				if(check_player)
				{
					Player p = Player.instance;
					// Compares the player's current cell with the plate's, and only while state is
					// 0.
					if(p.CX!=cell.X||p.CY!=cell.Y)
					{
						set_animation("up", true, false, true);
						SoundLibrary.play("plateup");
						check_player = false;
					}
				}
			}
			base.update_all();
        }

        public override void entity_interact_by_move()
        {
          if (state == 0)
          {
			  set_animation("down", true, false, true);
			  SoundLibrary.play("platedown");
              check_player = true;
			  effect();
          }
        }

        void effect()
        {
			if(type_fx==0)
			{
				// gold
				foreach(Cell cell in this.cell.neighbor_list)
				{
					if(cell.wall)continue;
					if(cell.any_door)continue;
					if(cell.Deadly)continue;
					if(cell.interactive_count()>0)continue;

					Chest ch = new Chest(Sprite.get_m("items.chest"), cell, cell.Z);
					cell.add_sprite(ch, 3, 0, true, 0);
					break;
				}
				
				state = 1;
			}
		else if (type_fx == 1)
			{
				// If fewer valid neighbours exist than nb_mob, fewer monsters spawn. Unlike the
				// chest case, cells that hold interactives are not skipped.
				int nb_mob = Time.rnd(3) + 1;
				int spawned = 0;
				// mob
				foreach (Cell cell in this.cell.neighbor_list)
				{
					if(cell.wall)continue;
					if(cell.any_door)continue;
					if(cell.Deadly)continue;

					MapBase map = Dungeon.instance[cell.Z];

					TurnEntity new_mob = (TurnEntity)System.Activator.CreateInstance(map.monster_types[Time.rnd(3)]);
					map.add_entity(new_mob, cell);
					Monster.set_monster((Monster)new_mob, cell.Z, Time.rnd(3) + cell.Z);
					new_mob.update();

					spawned++;
					if (spawned < nb_mob) continue;

					break;
				}

				state = 1;
			}
		else if (type_fx == 2)
			{
				// arrow
				int rndside = Time.rnd(2); if (rndside == 0) rndside = -1;
				MapBase map = Dungeon.instance[cell.Z];
				Cell target_cell = null;
				for(int i=0;i<10;i++)
				{
					Cell c = map[cell.X+i*rndside,cell.Y];
					if(c.wall&&!c.any_door)
					{
						target_cell = c;
						break;
					}
					else continue;
				}
				if (target_cell == null)
				{
					rndside *= -1;
					for (int i = 0; i < 10; i++)
					{
						Cell c = map[cell.X + i * rndside, cell.Y];
						if (c.wall && !c.any_door)
						{
							target_cell = c;
							break;
						}
						else continue;
					}
				}
				if(target_cell!=null)
				{
					// The arrow flies from that wall cell toward the player for 10% of max life,
					// for example 6 out of 60. eb stays in events_block until the arrow raises
					// on_finished.
					spell.Arrow arrow = new spell.Arrow(999);
					float dmg = Player.instance["life"].fMax * 0.1f;
					arrow.cast(target_cell.X,target_cell.Y,target_cell.X*16,target_cell.Y*16,Player.instance, dmg);
					arrow.on_finished += Arrow_on_finished;
					Player.instance.events_block.Add(eb);
				}
			}
        }

		void Arrow_on_finished()
        {
			Player.instance.events_block.Remove(eb);
		}
	}
}
