/*
 * Pulses an object's colour darker and back, one step per Apply call. It reduces each channel by
 * up to 100 (2 per step over 50 steps), clamped at 0. Cancel restores the original colour and
 * stops further changes. Equality and hashing depend only on the target object, so two highlights
 * on the same object compare equal.
 */
using System;
using Microsoft.Xna.Framework;

namespace Constructor
{
	public sealed class PulsatingHighlight : IHighlight
	{
		enum Direction
		{
			Down,
			Up
		}

		static readonly int Cycle = 50;
		static readonly byte colorInc = 2;
	    int progress;
		readonly Microsoft.Xna.Framework.Graphics.Color original;
		readonly GameObject obj;
		bool cancelled;
		Direction dir = Direction.Up;

		/// <summary>
		/// With no target, Apply does nothing and Cancel only sets the flag.
		/// </summary>
		public PulsatingHighlight()
		{
		}

		public PulsatingHighlight(GameObject obj)
		{
			this.obj = obj;
			original = obj.color;
		}

		#region IHighlight Members

		public void Apply()
		{
			if (!cancelled && obj != null)
			{
				// progress counts 0 to 50 while darkening, then back down to 0, and repeats.
				// Direction.Down is the phase where progress increases.
				if (progress == 0)
					dir = Direction.Down;
				if (progress == Cycle)
					dir = Direction.Up;

                // At progress 50, a channel of 80 would reach -20 and is clamped to 0.
                obj.color.R = (byte)MathHelper.Clamp(original.R - (colorInc * progress), 0, 255);
                obj.color.G = (byte)MathHelper.Clamp(original.G - (colorInc * progress), 0, 255); 
                obj.color.B = (byte)MathHelper.Clamp(original.B - (colorInc * progress), 0, 255);

				if (dir == Direction.Up)
					progress--;
				if (dir == Direction.Down)
					progress++;
			}
		}

		public void Cancel()
		{
			if (obj != null)
				obj.color = original;
			cancelled = true;
		}

		#endregion

		#region Object Overrides

		public override bool Equals(object obj)
		{
			bool result = false;

			if( obj is PulsatingHighlight )
			{
				PulsatingHighlight h = obj as PulsatingHighlight;
				result = this.obj == h.obj;
			}

			return result;
		}

		public override int GetHashCode()
		{
		    int result = 0;

		    if( obj != null )
		        result = obj.GetHashCode();

		    return result;
		}

		#endregion
	}
}
