using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// An ordered run of windows; a LinkedList keeps the order the windows were read in, which is
    /// the order they occupy in time.
    /// </summary>
    public class LinCycle : LinObject
    {
        /// <summary>
        /// A collection of windows that comprise this cycle
        /// </summary>
        public LinkedList<LinWindow> Windows { get; private set; }

        /// <summary>
        /// A specific cycle in a schedule
        /// </summary>
        public LinCycle()
        {
            // Created here and never replaced, since the setter is private; callers add to this
            // list rather than assign a new one.
            Windows = new LinkedList<LinWindow>();
        }
    }
}
