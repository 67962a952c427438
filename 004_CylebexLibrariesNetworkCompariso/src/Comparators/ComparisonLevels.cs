namespace Cylebex.Libraries.NetworkComparison.Comparators
{
    /// <summary>
    /// The comparator levels that ComparatorAttribute.ComparatorLevel takes; node comparators run at level 1.
    /// </summary>
    public static class ComparisonLevels
    {
        /// <summary>
        /// Message comparators; DiffEngine.GenerateDifferences() starts here
        /// </summary>
        public const int FrameLevel = 2;

        /// <summary>
        /// Signal comparators, run per message pair by the message content comparator
        /// </summary>
        public const int SignalLevel = 3;

        /// <summary>
        /// Signal attribute comparators, run by the signal attribute comparator
        /// </summary>
        public const int SignalAttributeLevel = 4;
    }
}
