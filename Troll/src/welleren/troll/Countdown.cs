/*
 * Timer driven by update: while started it subtracts Time.elapsedf, and once the counter reaches
 * zero it resets to the base value, raises on_countdown with param, and starts again if repeat is
 * set. A new instance stays stopped until Start is called.
 */
namespace welleren.troll
{
	public class Countdown
	{
		public event d_countdown on_countdown = null;
		public delegate void d_countdown(Countdown sender, int param);

		private float counter = 0;
		private float base_counter = 0;

		private bool started = false;
		private bool repeat = false;
		private int param = 0;

		public Countdown(float value, int param = 0, bool repeat = false) 
		{
			this.repeat = repeat;
			this.param = param;
			this.base_counter = value;
			Reset();
		}

		public void Start()
		{
			started = true;
		}

		public void Restart()
		{
			this.Reset();
			this.Start();
		}

		public void Restart(float new_value)
		{
			this.base_counter = new_value;
			this.Reset();
			this.Start();
		}

		public void Stop()
		{
			started = false;
		}

		public void Reset()
		{
			started = false;
			counter = base_counter;
		}

		public void update()
		{
			if (started)
			{
				counter -= Time.elapsedf;

				if (counter <= 0)
				{
					// Any overshoot below zero is dropped. Reset runs before the handler, so a
					// Start inside the handler takes effect, but for a repeating timer a Stop
					// inside the handler is undone.
					Reset();
					if (on_countdown != null) on_countdown(this, param);
					if (repeat) Start();
				}
			}
		}
	}
}
