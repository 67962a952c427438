using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// A named schedule made of cycles run in list order.
    /// </summary>
    public class LinSchedule : LinObject
    {
        /// <summary>
        /// A collection of cycles that make up the entire period of time used for a complete execution of a specified schedule
        /// </summary>
        public LinkedList<LinCycle> Cycles { get; private set; }

        /// <summary>
        /// Represents the high-level network schedules that detail timing and relationships between events (messages) on a LIN network
        /// </summary>
        public LinSchedule()
        {

            // Never null and never replaced, since the setter is private.
            Cycles = new LinkedList<LinCycle>();
        }
    }
}
