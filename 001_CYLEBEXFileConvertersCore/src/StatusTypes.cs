namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// Encapsulates parse status values- whether this represents information, a warning, debug info or an error
    /// </summary>
    public enum StatusTypes
    {
        /// <summary>
        /// The parser encounter an issue that is recoverable.  Data in the imported file has been assigned a generic value
        /// </summary>
        Warning,

        /// <summary>
        /// An error that could not be ignored has been encountered, and the parser cannot continue
        /// </summary>
        Error,

        /// <summary>
        /// An informational message
        /// </summary>
        Information,

        /// <summary>
        /// Debugging information, only available in debug builds
        /// </summary>
        Debug,
    }
}
