using System;
using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// A CAN node with its own transmit and receive message maps keyed by message name. The same
    /// CanMessage object may sit in both a node map and CanNetwork.Messages.
    /// </summary>
    public class CanNode : CanObject
    {
        /// <summary>
        /// All messages transmitted on the bus, and their relevant settings
        /// </summary>
        Dictionary<string, CanMessage> txMessages;

        /// <summary>
        /// All messages received by the node, and their relevant settings
        /// </summary>
        Dictionary<string, CanMessage> rxMessages;

        /// <summary>
        /// Busoff or active
        /// </summary>
        private CanNodeState state;

        /// <summary>
        /// The version of CAN the node is compatible with
        /// </summary>
        private string spec = "2.0B";

        /// <summary>
        /// An enum that can be used to determine whether a node is still transmitting data, or has been taken offline
        /// due to bus errors
        /// </summary>
        public enum CanNodeState
        {
            /// <summary>
            /// Active is the first member, so a new node reads as Active until State is set.
            /// </summary>
            Active,
            Passive
        }

        /// <summary>
        /// Creates a new node to live on a CAN bus
        /// </summary>
        public CanNode()
        {
            // Both maps exist from construction and have no setter, so callers fill them in place.
            txMessages = new Dictionary<string,CanMessage>();
            rxMessages = new Dictionary<String,CanMessage>();
        }

        /// <summary>
        /// All messages transmitted by this node
        /// </summary>
        public Dictionary<String, CanMessage> TxMessages 
        { 
            get { return txMessages; } 
        }

        /// <summary>
        /// All messages received by this node
        /// </summary>
        public Dictionary<String, CanMessage> RxMessages 
        { 
            get { return rxMessages; } 
        }


        /// <summary>
        /// Whether the node is active (transmitting normally), or passive (not transmtting due to errors)
        /// </summary>
        public CanNodeState State
        {
            get { return state; }
            set { state = value; }
        }
        
        /// <summary>
        /// The can specification version the node has been designed around
        /// </summary>
        public string Specification
        {
            get { return spec; }
            set { spec = value; }
        }

    }
}
