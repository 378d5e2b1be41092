/*
 * Pausable timer built on DateTime.Now ticks, also read as seconds left of a countdown. Elapsed
 * ticks are the total saved at the last pause plus the time since start while running. Setting
 * Countdown stops the watch and stores a duration; Start must follow, because Start resets and
 * runs only when the watch is stopped.
 */
using System;

namespace Constructor
{
	public sealed class StopWatch
	{
		private long total = 0;
		private DateTime start = DateTime.Now;
		private volatile Boolean paused = true, started = false;
		private long countdown;

		public int Countdown
		{
			get
			{
				int secs = 0;
				// Time left is clamped at zero and truncated to whole seconds, and hours are
				// dropped: 89.6 seconds left reads as 89.
				TimeSpan span = new TimeSpan((countdown - Ticks) > 0 ? (countdown - Ticks) : 0);
				secs = span.Seconds + (span.Minutes * 60);
				return secs;
			}
			set
			{
				Stop();
				TimeSpan span = new TimeSpan(0, 0, value);
				countdown = span.Ticks;
			}
		}

		public void Start()
		{
			if (!started) {
				Reset();
				paused = false;
				started = true;
			}
		}

		public void Stop() { started = false; }

		public void Reset()
		{
			total = 0;
			start = DateTime.Now;

			started = false;
		}

		/// <summary>Pause or resume the stopwatch (true = Pause, false = Resume)</summary>
		public void Pause(bool flag)
		{
			if (started) {
				if (flag == true && paused == false) {
					total = total + (DateTime.Now.Ticks - start.Ticks);
					paused = true;
				}
				else if (flag == false && paused == true) {
					paused = false;
					start = DateTime.Now;
				}
			}
		}

		public long Ticks
		{
			get
			{
				long tmp = 0;

				if (started) {
					// Handle when paused (see Pause)
					DateTime stop = DateTime.Now;
					// While paused, start and stop are equal, so only the saved total counts.
					if (paused == true)
						stop = start;

					tmp = total + (stop.Ticks - start.Ticks);
				}
				return tmp;
			}
			set
			{
				total = value;
				start = DateTime.Now;
				started = true;
				paused = false;
			}
		}
	}
}
