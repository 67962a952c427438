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
        MessageName = 0,

        /// <summary>
        /// Compare the message ID
        /// </summary>
        MessageId = 1,

        /// <summary>
        /// Compare the contents of the signal names
        /// </summary>
        SignalNamesContent = 2,

        /// <summary>
        /// Compare the signal attributes
        /// </summary>
        SignalAttributes = 3
    }
}
