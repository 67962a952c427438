using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators
{
    /// <summary>
    /// implements a base class for comparators that work on a message and the contained signals
    /// </summary>
    public class CanMessageComparatorBase : CanComparatorBase
    {
        /// <summary>
        /// Comparator base for messages and their signals.
        /// </summary>
        public CanMessageComparatorBase(CanNetwork baseNet, CanNetwork revisedNet)
            :base(baseNet, revisedNet)
        {
            
        }
    }
}
