namespace Constructor
{

    /// <summary>
    /// Direction used only in camera
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Back and Forth name the camera's depth directions, alongside the four screen directions.
        /// </summary>
        Up,
        Down,
        Left,
        Right,
        Back,
        Forth
    }

    /// <summary>
    /// Used to customise the instancing technique to be used for preferences
    /// </summary>
    public enum InstancingTechnique
    {
        /// <summary>
        /// Pulls the latest batch of instanced blocks from the State
        /// </summary>
        VFetchInstancing,

        /// <summary>
        /// Does not use instancing but overrides State
        /// </summary>
        NoInstancing,

        /// <summary>
        /// Does not use instancing neither State
        /// </summary>
        NoInstancingOrStateBatching
    }
}
