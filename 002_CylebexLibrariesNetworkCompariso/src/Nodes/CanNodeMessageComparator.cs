/*
 * Registers a level-2 CAN node comparator whose DoComparison ignores both item sets and returns a
 * new empty list, so it contributes no differences for any input.
 */
using System.Collections.Generic;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages;
using Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Nodes
{
    [Comparator("Node frames comparator", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN, ComparatorLevel = 2)]
    public class CanNodeMessageComparator : CanNodeComparatorBase
    {
        /// <summary>
        /// Only forwards both networks to the base class.
        /// </summary>
        public CanNodeMessageComparator(CanNetwork baseNet, CanNetwork revisedNet) : base(baseNet, revisedNet) {}

        public override IEnumerable<Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanDifferenceBase> DoComparison(IEnumerable<CYLEBEX.FileConverters.Core.CanCompatibility.CanObject> baseItems, IEnumerable<CYLEBEX.FileConverters.Core.CanCompatibility.CanObject> revisedItems)
        {
            // A fresh list is created on each call, so one caller adding to its result does not
            // affect what another call returns.
            List<Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanDifferenceBase> differences = new List<Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanDifferenceBase>();

            return differences;
        }
    }
}
