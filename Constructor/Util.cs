/*
 * Shared helpers. They enumerate enum members through reflection, detect single key or button
 * presses by comparing current and previous input states, and shuffle arrays with random swaps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
	public sealed class Util
	{
        /// <summary>
        /// The seed is the current millisecond, a value from 0 to 999.
        /// </summary>
        public static readonly Random Random = new Random(DateTime.Now.Millisecond);

		public static Enum[] GetEnumValues(Type enumType)
		{
			if (enumType.BaseType == typeof(Enum))
			{
				// An enum's public static fields are its named members, so Switch yields On and
				// Off.
				FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
				Enum[] result = new Enum[fields.Length];

				for (int i = 0; i < result.Length; i++)
				{
					result[i] = (Enum) fields[i].GetValue(null);
				}
				return result;
			}
            
            // Reached for any type whose base type is not Enum.
            throw new Exception("Given type is not an Enum type");
		}

		public static List<T> GetValues<T>()
		{
			Type type = typeof(T);
			List<T> values = new List<T>();

            // Unlike GetEnumValues, a non-enum type gives an empty list instead of an exception.
            if (type.IsEnum)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
                foreach (FieldInfo fi in fields)
                {
                    T info = (T)fi.GetValue(null);
                    values.Add(info);
                }
            }

			return values;
		}

        public static bool SinglePress(Keys key, KeyboardState current, KeyboardState prev)
        {
            // True only on the frame the key goes down, not while it is held.
            return current.IsKeyDown(key) && prev.IsKeyUp(key);
        }

        public static bool SinglePress(Buttons button, GamePadState current, GamePadState prev)
        {
            return current.IsButtonDown(button) && prev.IsButtonUp(button);
        }

        internal static void Shuffle(object[] array)
        {
            // Always performs 20 random swaps, whatever the array length; a swap may pick the same
            // index twice and leave the array unchanged.
            for( int i = 0, count = 20; i < count; ++i)
            {
                int target = Random.Next(array.Length);
                int src    = Random.Next(array.Length);

                object tmp = array[src];
                array[src] = array[target];
                array[target] = tmp;
            }
        }
	}
}
