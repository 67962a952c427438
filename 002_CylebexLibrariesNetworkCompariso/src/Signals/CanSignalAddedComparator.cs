/*
 * Reports the signals of a revised message that have no counterpart among the base message's
 * signals as Added differences. DoComparison filters the revised signals through IsNewSignal,
 * which tests each one against every base signal with SameAs, using the threshold constant and a
 * fixed 50. Each signal that passes the filter is wrapped in a CanSignalDifference.
 */
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.Comparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals
{
    [Comparator("Signal added comparison", CompatibilityIdsEnum.CAN, ComparatorLevel = 3)]
    public class CanSignalAddedComparator : CanSignalComparatorBase
    {


        /// <summary>
        /// Acceptable difference basis. 
        /// Ex: 2 -> signal MaxValue and Physical Value acceptable for difference
        /// </summary>
        const uint SIGNAL_SAMENESS_THRESHOLD = 2;

        public CanSignalAddedComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork, CanMessage baseMsg, CanMessage revisedMsg) :
            base(baseNetwork, revisedNetwork, baseMsg, revisedMsg)
        { }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();
            // Cast throws if a revised item is not a CanSignal. Each revised signal is checked
            // against the whole base list, so the cost grows with the product of the two counts.
            var addedSignals = from CanSignal revisedSignal in revisedItems
                               where IsNewSignal(revisedSignal, baseItems)
                               select revisedSignal;

            foreach (var item in addedSignals)
            {
                // Only RevisedSignal is set, because an added signal has no base counterpart.
                // Networks and messages are not assigned to the difference here.
                var difference = new CanSignalDifference(this);
                difference.RevisedSignal = item;
                difference.DifferenceType = DbDifference.DifferenceTypeEnum.Added;
                difference.SignalDifferenceType = CanSignalDifference.SignalModifiedTypeEnum.Added;
                differences.Add(difference);
            }
            return differences;
        }

        /// <summary>
        /// Checks whether no signal of the base items matches the revised signal
        /// </summary>
        internal bool IsNewSignal(CanSignal revisedSignal, IEnumerable<CanObject> baseItems)
        {
            // Count() == 0 holds when no base signal passes SameAs, and also when baseItems is
            // empty. So when the base message had no signals, every signal of the revised message
            // is reported as Added.
            return baseItems.Cast<CanSignal>().Where(baseSignal => revisedSignal
                .SameAs(baseSignal, SIGNAL_SAMENESS_THRESHOLD, 50)).Count() == 0;
        }
    }
}
