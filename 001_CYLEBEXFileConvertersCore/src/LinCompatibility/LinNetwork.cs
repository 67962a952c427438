using System;
using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{

    /// <summary>
    /// A class that represents a LIN network, including it's associated nodes and messages
    /// </summary>
    public class LinNetwork : LinObject
    {
        
        /// <summary>
        /// The LIN version of the database
        /// </summary>
        public float LinVersion { get; set; }

        /// <summary>
        /// Represents the LDF language version supported by the tool that generated the database
        /// </summary>
        public String LanguageVersion { get; set; }

        /// <summary>
        /// The speed of the network, specified by the network's master node
        /// </summary>
        public float BitRate { get; set; }

        /// <summary>
        /// Holds the collection of slave nodes on this network
        /// </summary>
        /// Key is slave node name as string
        public Dictionary<String, LinSlaveNode> SlaveNodes { get; private set; }

        /// <summary>
        /// Holds a reference to the master node that exists on this network
        /// </summary>
        public LinMasterNode MasterNode { get; set; }

        /// <summary>
        /// The collection of schedules that define the messages and timeslots associated with normal and diagnostic operation when online, and other times when offline
        /// </summary>
        public Dictionary<String, LinSchedule> Schedules { get; private set; }

        /// <summary>
        /// The collection of messages that make up the entirety of communication on this network 
        /// </summary>
        public Dictionary<String, LinMessage> Messages { get; private set;  }

        /// <summary>
        /// A list of all frame ID's on the LIN bus that are assigned dynamically.  This information is important when schedules refer to the
        /// messages by a name that may be reassigned (or a value could theoretically be reassigned to another name).
        /// </summary>
        public List<UInt32> DynamicFrameIds { get; private set; }

        /// <summary>
        /// Initialises a new instance of a network, formed at the top level by nodes and messages
        /// </summary>
        public LinNetwork()
        {
            // All collections are created here and have private setters, so they are never null
            // and readers fill them in place. Name keys mean a duplicate node, schedule or message
            // name throws on Add.
            SlaveNodes = new Dictionary<string, LinSlaveNode>();
            Schedules = new Dictionary<string, LinSchedule>();
            Messages = new Dictionary<string, LinMessage>();
            // May hold repeated IDs, since a List does not reject duplicates.
            DynamicFrameIds = new List<UInt32>();
        }

    }


}
