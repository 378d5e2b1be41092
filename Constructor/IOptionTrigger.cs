namespace Constructor
{
    /// <summary>
    /// Implement this if you need to get called when an Option is selected.
    /// </summary>
    public interface IOptionTrigger
    {
        /// <summary>
        /// Item is selected
        /// </summary>
        void OnSelect();
    }
}
