/*
 * Reports signals whose minimum value differs between the base and revised sets. DoComparison
 * builds a delegate that yields a Modified, MinChanged difference for an unequal pair and null for
 * an equal one. It passes that delegate with both item sets to ProcessDifferences from the base
 * class.
 */
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators
{
    [Comparator("Signal minimum value comparison", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN, ComparatorLevel = 4)]
    public class CanSignalMinComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalMinComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNet, revisedNet, baseMsg, revisedMsg) { }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            ComparisonDelegate comparator = delegate(CanSignal baseSig, CanSignal revisedSig)
            {
                // Any inequality counts, with no tolerance: base Min 0 against revised Min -40
                // gives a difference holding both signals.
                if (baseSig.Min != revisedSig.Min)
                {
                    CanSignalDifference diff = new CanSignalDifference(this);

                    diff.BaseSignal = baseSig;
                    diff.RevisedSignal = revisedSig;
                    diff.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                    diff.SignalDifferenceType = CanSignalDifference.SignalModifiedTypeEnum.MinChanged;

                    return diff;
                }

                // Null marks an unchanged pair.
                return null;
            };

            return ProcessDifferences(comparator, baseItems, revisedItems);
        }
    }
}
