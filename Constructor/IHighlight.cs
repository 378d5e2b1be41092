namespace Constructor
{
    /// <summary>
    /// Implement this if you don't want a top-level OptionTrigger to be called.
    /// useful for highlighting
    /// </summary>
    public interface IHighlight
    {
        /// <summary>
        /// Apply the highlight
        /// </summary>
        void Apply();

        /// <summary>
        /// Cancel the highlight
        /// </summary>
        void Cancel();
    }
}
