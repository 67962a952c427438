using System;
using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{

    /// <summary>
    /// A class that represents a CAN network, including it's associated nodes and messages
    /// </summary>
    public class CanNetwork : CanObject
    {
        /// <summary>
        /// All nodes on this network, indexed by node name, provides
        /// consumer compatibility for which messages the node consumes
        /// and produces
        /// </summary>
        private Dictionary<string, CanNode> networkNodes;
      
        /// <summary>
        /// Messages are defined globally on a CAN network, and referenced either as transmitted
        /// form a particular node, or received by a given node on the same network
        /// </summary>
        private Dictionary<string, CanMessage> canMessages;

        /// <summary>
        /// The various sets of value tables (collection of labels for each value) that could potentially be used with any number of signals in a network
        /// </summary>
        private Dictionary<string, CanSignalValueTable> valueTables;

        /// <summary>
        ///  A non-terrible way we can allow multiple messages to share a common limit table instead of copying multiple copies of the same value to messages
        ///  that share the same signal interpretation
        /// </summary>
        private Dictionary<string, CanSignalLookupTable> lookupTables;
        
        /// <summary>
        /// The speed the network runs at
        /// </summary>
        private int bitRate = 250;

       
        /// <summary>
        /// Initialise the object with empty lists 
        /// </summary>
        public CanNetwork()
        {
            // Only these two maps exist after construction; value and lookup tables must be
            // created by whoever fills them.
            networkNodes = new Dictionary<string, CanNode>();
           
            canMessages = new Dictionary<string, CanMessage>();

        }

        /// <summary>
        /// All nodes, identified by name on any arbitrary CAN network
        /// </summary>
        public Dictionary<String, CanNode> Nodes 
        {
            get { return networkNodes; }
        }

        /// <summary>
        /// All messages, identified by name on any CAN network
        /// </summary>
        public Dictionary<String, CanMessage> Messages
        {
            get { return canMessages; }
        }

        /// <summary>
        /// The collection of value tables defined globally on the network
        /// </summary>
        public Dictionary<String, CanSignalValueTable> ValueTables
        {
            get { return valueTables; }
            set { valueTables = value; }
        }

        /// <summary>
        /// Get or set the collection of lookup tables that can be shared by multiple messages on
        /// the network
        /// </summary>
        public Dictionary<String, CanSignalLookupTable> LookupTables
        {
            get { return lookupTables; }
            set { lookupTables = value; }
        }
      
        /// <summary>
        /// Determine the physical baud rate that the network is operating at
        /// </summary>
        public int BitRate
        {
            get { return bitRate; }
            set { bitRate = value; }
        }
        
        
    }
}
