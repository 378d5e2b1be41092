namespace Constructor
{
    public enum GameType
    {
        /// <summary>
        /// Plays the game in free mode = no limit to building construction
        /// </summary>
        Recreational,

        /// <summary>
        /// Uses the triggers to only allow certain blocks for construction
        /// at each trigger level
        /// </summary>
        Challange
    }
}
