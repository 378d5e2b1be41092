/*
 * One menu entry with a name, a value, and visible/enabled flags. Selecting an enabled entry does
 * one of three things: an enum value advances to its next member, wrapping around, with the
 * "Music" entry also pausing or continuing the track; a trigger value runs its OnSelect; other
 * values do nothing.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace Constructor
{
	public sealed class Option
	{
		private volatile bool enabled = true;
		private volatile bool visible = true;
		private readonly string name;
		private object value;

		public Option(string name, object value)
		{
			this.name = name;
			this.value = value;
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public string Name
		{
			get { return name; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public void Select()
		{
			if (enabled)
			{
				if (value is Enum)
				{
					Enum[] values = Util.GetEnumValues(value.GetType());
					// Finds the position of the current value so the next member can be chosen.
					int index = 0;
					foreach (object val in values)
					{
						if (val.Equals(value))
							break;
						index++;
					}

					// Wraps from the last member to the first; for Switch this flips On to Off and
					// Off to On.
					if (index == values.Length - 1)
						value = values.GetValue(0);
					else
						value = values.GetValue(index + 1);

					if (name == "Music")
					{
						if (value.Equals(Options.Switch.Off))
							SoundProxy.PauseTrack();
						else
							SoundProxy.ContinueTrack();
					}
				}
				else if (value is IOptionTrigger)
					(value as IOptionTrigger).OnSelect();
			}
		}

		#region Object Overrides

		/// <summary>
		/// Enum-valued entries read "Name: Value", for example "Sound: On"; others show just the
		/// name.
		/// </summary>
		public override string ToString()
		{
			string result = name;

			if (value is Enum)
				result = string.Format("{0}: {1}", name, value);

			return result;
		}

		#endregion
	}
}
