/*
 * Records the two networks of the comparator that produced a difference, taking the references at
 * construction, so later reassigning the comparator's networks does not change them here.
 */
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;

namespace Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences
{
    public class CanDifferenceBase : DbDifference
    {
        public CanDifferenceBase(CanComparatorBase generatingComparator)
            : base(generatingComparator)
        {
            this.BaseNetwork = generatingComparator.BaseNetwork;
            this.RevisedNetwork = generatingComparator.RevisedNetwork;
        }

        public CanNetwork BaseNetwork { get; set; }

        public CanNetwork RevisedNetwork { get; set; }
    }
}
