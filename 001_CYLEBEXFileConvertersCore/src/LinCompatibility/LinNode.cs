using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// Base for master, slave and composite nodes. Lists rather than dictionaries, so the same
    /// message may appear twice.
    /// </summary>
    public class LinNode : LinObject
    {
        /// <summary>
        /// A list of messages that can be transmitted by this node
        /// </summary>
        public List<LinMessage> TxMessages { get; private set; }

        /// <summary>
        /// A list of messages and their associated signals that are consumed by this node
        /// </summary>
        public List<LinMessage> RxMessages { get; private set; }

        /// <summary>
        /// A constructor that initialises collections of messages
        /// </summary>
        public LinNode()
        {
            TxMessages = new List<LinMessage>();
            RxMessages = new List<LinMessage>();
        }

    }
}
