/*
 * Base for node comparators that only passes both networks up to CanComparatorBase;
 * CanNodeDifference requires one of these as its generating comparator.
 */
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using Cylebex.Libraries.NetworkComparison.Comparisons;

namespace Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators
{
    public class CanNodeComparatorBase : CanComparatorBase
    {
        public  CanNodeComparatorBase(CanNetwork baseNet, CanNetwork revisedNet)
            :base(baseNet, revisedNet)
        {
            
        }
    }
}
