using System;
using CYLEBEX.FileConverters;

namespace Cylebex.Libraries.NetworkComparison
{
    /// <summary>
    /// Represents the methods available to the user in performing a comparison.
    /// </summary>
    [Flags]
    public enum ComparisonMethods
    {
        /// <summary>
        /// Compare the message name
        /// </summary>
        MessageName = 1,

        /// <summary>
        /// Compare the message ID
        /// </summary>
        MessageId = 2,

        /// <summary>
        /// Compare the contents of the signal names
        /// </summary>
        SignalNamesContent = 4,

        /// <summary>
        /// Compare the signal attributes
        /// </summary>
        SignalAttributes = 8
    }
}
