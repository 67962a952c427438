using System;
using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// Object which holds a list of CanTimeMessages
    /// </summary>
    public class CanTimeMessageList : CanObject
    {
        /// <summary>
        /// Message list
        /// </summary>
        public List<CanTimeMessage> MessageList;

        /// <summary>
        /// Constructor
        /// </summary>
        public CanTimeMessageList()
        {
            // A public field, so callers may replace the list with null; only this constructor
            // guarantees it is non-null.
            MessageList = new List<CanTimeMessage>();
        }


    }
}
