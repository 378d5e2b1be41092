using System.Collections.Generic;
using System.Linq;

namespace Constructor
{
	/// <summary>
	/// Base collection of options keyed by name. The integer indexer and Items copy the
	/// dictionary's values into a new array on every call, so positional access follows the
	/// dictionary's enumeration order.
	/// </summary>
	public abstract class Options
	{
		public enum Switch
		{
			On,
			Off
		}

		public enum Difficulty
		{
			/// <summary>
			/// Starting at 1 makes Medium 2 and Hard 3.
			/// </summary>
			Easy = 1,
			Medium,
			Hard
		}

		protected readonly Dictionary<string, Option> options = new Dictionary<string, Option>();

		public int Count
		{
			get { return options.Count; }
		}
		
		public Option this[string key]
		{
			get { return options[ key ]; }
		}

		public Option this[int index]
		{
			get { return options.Values.ToArray()[ index ]; }
		}

		public Option[] Items
		{
			get { return options.Values.ToArray(); }
		}
	
		public bool Contains( string key )
		{
			return options.ContainsKey( key );
		}
	}
}
