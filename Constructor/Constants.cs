using System;
using Microsoft.Xna.Framework;

namespace Constructor
{
    /// <summary>
    /// Sizes and limits shared by the blocks, the collision rules and the play states.
    /// </summary>
    public sealed class Constants
    {
        /// <summary>
        /// One stud cell along X and Z, and one level along Y. Y is a multiple of 4, the step the
        /// camera's look-at height moves by each frame.
        /// </summary>
        public static readonly Vector3 SpaceUnit = new Vector3(10, 12, 10);

        /// <summary>
        /// Half a stud cell, from a cell's corner to its stud.
        /// </summary>
        public static readonly float Margin = SpaceUnit.X / 2;

        /// <summary>
        /// Nothing is attached at or above this height.
        /// </summary>
        public static readonly float MaxHeight = 20 * SpaceUnit.Y;

        /// <summary>
        /// The build mode's block reserve.
        /// </summary>
        public static readonly int MaxBlocks = 500;

        /// <summary>
        /// Ticks between two moves of the cursor while a direction is held.
        /// </summary>
        public static readonly long RepeatRate = TimeSpan.FromSeconds(0.15).Ticks;
    }
}
