using System;
using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// A message defined on a CAN network, and the signals it carries
    /// </summary>
    public class CanMessage : CanMessageBase
    {
        /// <summary>
        /// All signals contained in this message, indexed by signal name
        /// </summary>
        private Dictionary<string, CanSignal> messageSignals;

        /// <summary>
        /// Creates a message with no signals
        /// </summary>
        public CanMessage()
        {
            messageSignals = new Dictionary<string, CanSignal>();
            // Null until a reader links the message to its network, so writers must check it
            // before following it.
            PublishedBy = null;
        }

        /// <summary>
        /// All signals contained in this message
        /// </summary>
        public Dictionary<String, CanSignal> Signals
        {
            get { return messageSignals; }
        }

        /// <summary>
        /// The period at which this message is transmitted
        /// </summary>
        public UInt32 CycleTime { get; set; }

        /// <summary>
        /// The network this message belongs to
        /// </summary>
        public CanNetwork PublishedBy { get; set; }
    }
}
