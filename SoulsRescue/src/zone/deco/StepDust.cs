/*
 * Short-lived dust decoration: it plays its idle animation once with random flips, then fades from
 * alpha 128 to 0 and flags itself for removal.
 */
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.deco
{
    class StepDust : SpriteScaled
    {
        float alpha = 128;
        int mode = 0;

        public StepDust() : base(Sprite.get_m("gui.stepdust00"))
        {
            animation_controller.on_animation_finished += Animation_controller_on_animation_finished;

            set_animation("idle", true, false, true, 1);
            Alpha = (byte)alpha;

            if (Time.rnd100() > 50) flip_h = true;
            if (Time.rnd100() > 50) flip_v = true;
        }

		/// <summary>
		/// Code 1 is the tag passed with the idle animation in the constructor, so only the end of
		/// that animation starts the fade.
		/// </summary>
		void Animation_controller_on_animation_finished(int code)
		{
            if(code==1)
            {
				// leave
				mode = 1;
            }
		}

        public override void update_all()
        {
            if (mode == 1)
            {
                // alpha is a float because per-frame decrements below 1 would be lost in the byte
                // Alpha. At 127 per unit of elapsedf, 128 reaches 0 in about one unit.
                alpha -= Time.elapsedf * 127;
                if (alpha <= 0)
                {
                    alpha = 0;
                    remove_me = true;
                }
                Alpha = (byte)alpha;
            }
            base.update_all();
        }
	}
}
