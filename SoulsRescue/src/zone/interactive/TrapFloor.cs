/*
 * Floor trap that fires only while state is 0. When fired it costs the player 20% of max life,
 * cancels autopilot, and holds a block event in the player's events_block until its "on" animation
 * ends. It re-arms once the player's destination is another cell.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class TrapFloor : Interactive
    {
        int base_turn = 0;
        protected BlockEvent be = null;

        public TrapFloor(SpriteModel model, Cell from):base(model, from)
        {
            block = false;
			state = 0;
			set_default_animation("idle");
			AnimationController.on_animation_finished += AnimationController_on_animation_finished;

			from.add_sprite(this, 4, 0, true, 0);
        }

		void AnimationController_on_animation_finished(int code)
		{
			// 100 is the code passed with the "on" animation in trap_on, so only the end of that
			// animation releases the block event.
			if(code==100)// retrait de l'evenement bloquant
			{
				Player.instance.events_block.Remove(be);
				be = null;
			}
		}

		public override void update_all()
        {
			if(state==1)
			{
				Player player = Player.instance;
				bool outside = false;
				// Uses the destination cell, so the trap resets as soon as the player heads
				// elsewhere, not after arrival.
				if (player.DestCX != cell.X || player.DestCY != cell.Y) outside = true;

				if(outside) trap_off();
			}

			base.update_all();
        }


        public override void entity_interact_by_move()
		{
			// state works as the armed flag here: 0 means ready, 1 means triggered and waiting for
			// the player to leave.
			if (state == 0) trap_on();
		}

		void trap_on()
		{
			state = 1;
			base_turn = TurnManager.instance.TurnCounter;
			set_animation("on", true, false, true, 100);
			be = new BlockEvent();
			Player.instance.events_block.Add(be);
			Player.instance.clear_autopilot();
			Player pl = Player.instance;
			Attribut fLife = pl["life"];

			// The cast truncates: max life 55 gives 11, and 57 gives 11 (from 11.4). The hit
			// animation below plays only if the player survives.
			int dmg = (int)(fLife.Max * 0.2f);
			fLife.add(-dmg);
			pl.check_life();
			if (fLife.Value > 0)
			{
				pl.Sprite.set_animation("hit", true, false, false);
			}

			SoundLibrary.play("trapsfloor");
		}

		void trap_off()
		{
			state = 0;
			set_animation("off");
		}
    }
}
