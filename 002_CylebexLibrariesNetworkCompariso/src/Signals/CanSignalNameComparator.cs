/*
 * Detects renamed signals by pairing two kinds of signal. One is a selected base signal whose name
 * is gone from the revised set. The other is a revised signal whose name is absent from the base
 * set and whose other attributes almost all agree with it. Each such pair becomes a Modified,
 * NameChanged signal difference.
 */
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals
{
    [Comparator("Signal name comparison", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN, ComparatorLevel = 3)]
    public class CanSignalNameComparator : CanSignalComparatorBase
    {
        /// <summary>
        /// Passed to SameAs, where a pair matches when fewer than 2 of its 8 compared attributes
        /// differ. Only differently named pairs reach SameAs, so the name already counts as one
        /// difference and the other seven must all be equal. A pair that also differs in Offset
        /// scores 2 and is rejected.
        /// </summary>
        private const uint SIGNAL_SAMENESS_THRESHOLD = 2;

        public CanSignalNameComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork, CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNetwork, revisedNetwork, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> difference = new List<CanDifferenceBase>();

            // Every selected base signal is tried against every revised signal. As for nodes, a
            // base signal whose name is still among the revised signals was not renamed, and a
            // revised signal whose name is among the base signals is not a new name.
            var nameDifferences = from baseSignal in baseItems.Cast<CanSignal>()
                from revisedSignal in revisedItems.Cast<CanSignal>()
                where baseSignal.IsSelectedObject() &&
                      !revisedItems.Any(item => item.Name == baseSignal.Name) &&
                      !baseItems.Any(item => item.Name == revisedSignal.Name) &&
                      baseSignal.SameAs(revisedSignal, SIGNAL_SAMENESS_THRESHOLD) &&
                      baseSignal.Name != revisedSignal.Name
                select new { baseSignal, revisedSignal };

            // Enumerating the query runs SameAs, which copies the base UniqueIdentifier onto each
            // matched revised signal. A revised signal that matches several base signals keeps the
            // last one's identifier and appears in several differences.
            foreach (var signal in nameDifferences)
            {
                var diff = new CanSignalDifference(this);

                diff.BaseSignal = signal.baseSignal;
                diff.RevisedSignal = signal.revisedSignal;
                diff.SignalDifferenceType = CanSignalDifference.SignalModifiedTypeEnum.NameChanged;
                diff.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;

                difference.Add(diff);
            }

            return difference;
        }
    }
}
