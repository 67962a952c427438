using System;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// One time slot within a LinCycle; TimePeriod is unsigned, so a negative slot length cannot be
    /// stored.
    /// </summary>
    public class LinWindow : LinObject
    {
        /// <summary>
        /// The time slot alotted to the message/event
        /// </summary>
        public UInt32 TimePeriod { get; set; }

        /// <summary>
        /// This is only present when this window is a reference to another message.  In this case,
        /// the value stored is the name of the other message
        /// </summary>
        public String ReferencedMessage { get; set; }

    }
}
