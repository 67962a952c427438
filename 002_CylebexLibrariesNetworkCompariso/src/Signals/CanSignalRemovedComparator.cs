/*
 * Reports selected base signals of a message that have no matching signal in the revised item
 * list. DoComparison filters the base signals through IsRemovedSignal, which counts the revised
 * signals that SameAs judges equal to the base signal. Each base signal with no match becomes one
 * Removed difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals
{
    [Cylebex.Libraries.NetworkComparison.Comparators.Comparator("Signal removed comparison", 
        CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
            ComparatorLevel = ComparisonLevels.SignalLevel)]
    public class CanSignalRemovedComparator : CanSignalComparatorBase
    {
        private const uint SIGNAL_SAMENESS_THRESHOLD = 2;
        public CanSignalRemovedComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork, 
            CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNetwork, revisedNetwork, baseMsg, revisedMsg) 
        { }


        /// <summary>
        /// Does the comparison.
        /// </summary>
        /// <returns>An enumerable of differences</returns>
        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems,
            IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> Differences = new List<CanDifferenceBase>();
            // Every base and revised item is cast to CanSignal, so both lists must hold only
            // signals. Unselected base signals are never checked.
            var RemovedSignals = from CanSignal baseSignal in baseItems
                                 where baseSignal.IsSelectedObject() &&
                                   IsRemovedSignal(baseSignal, revisedItems)
                                 select baseSignal;

            foreach(var RemovedSignal in RemovedSignals)
            {
                // Only BaseSignal is set, because a removed signal has no revised counterpart.
                CanSignalDifference SignalRemoved = new CanSignalDifference(this);
                SignalRemoved.BaseSignal = RemovedSignal;
                SignalRemoved.DifferenceType = DbDifference.DifferenceTypeEnum.Removed;
                SignalRemoved.SignalDifferenceType
                    = CanSignalDifference.SignalModifiedTypeEnum.Removed;

                Differences.Add(SignalRemoved);
            }
            
            return Differences;
        }

        /// <summary>
        /// A signal counts as removed only when no revised signal passes SameAs with threshold
        /// SIGNAL_SAMENESS_THRESHOLD and the fixed argument 50. Because Count is used, the whole
        /// revised list is scanned even after a match is found.
        /// </summary>
        internal bool IsRemovedSignal(CanSignal baseSignal, IEnumerable<CanObject> revisedItems)
        {
            var count = revisedItems.Cast<CanSignal>()
                .Where(revisedSignal => baseSignal.SameAs(revisedSignal, 
                    SIGNAL_SAMENESS_THRESHOLD, 50)).Count();
            if(count == 0)
                return true;
            return false;
        }
    }
}
