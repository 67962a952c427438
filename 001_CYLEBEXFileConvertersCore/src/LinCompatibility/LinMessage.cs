using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// A LIN frame and its signals; subclasses add only the message kind and carry no extra data.
    /// </summary>
    public class LinMessage : LinObject
    {
        /// <summary>
        /// A string containing all the individual values that make up a message and the
        /// messages containing them
        /// </summary>
        public Dictionary<string, LinSignal> Signals { get; private set; }

        /// <summary>
        /// Creates an instance of a LIN message
        /// </summary>
        public LinMessage()
        {
            // Signals are keyed by name, so adding two signals with the same name throws.
            Signals = new Dictionary<string, LinSignal>();
        }
    }
}
