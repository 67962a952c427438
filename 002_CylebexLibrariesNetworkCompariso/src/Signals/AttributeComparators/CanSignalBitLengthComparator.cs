/*
 * Reports signals whose bit length differs between the base and revised versions of a message.
 * DoComparison passes ProcessDifferences an anonymous ComparisonDelegate along with both item
 * lists. The delegate judges one base/revised signal pair at a time.
 */
using System.Collections.Generic;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators
{
    [Cylebex.Libraries.NetworkComparison.Comparators.Comparator("Signal bit length comparison", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
        ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalBitLengthComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalBitLengthComparator(CanNetwork baseNet, CanNetwork revisedNet,
            CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNet, revisedNet, baseMsg, revisedMsg) { }

        /// <summary>
        /// Does the comparison.
        /// </summary>
        /// <returns>An enumerable of differences</returns>
        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems,
            IEnumerable<CanObject> revisedItems)
        {
            // The anonymous method matches ComparisonDelegate. It returns null when the lengths
            // are equal and a new difference otherwise.
            return ProcessDifferences(delegate(CanSignal baseSig, CanSignal revisedSig)
                {
                    // Example: base BitLength 8 and revised BitLength 12 differ, which gives a
                    // Modified difference of type BitLengthChanged holding both signals.
                    if (baseSig.BitLength != revisedSig.BitLength)
                    {
                        CanSignalDifference BitLengthModified = new CanSignalDifference(this);
                        BitLengthModified.BaseSignal = baseSig;
                        BitLengthModified.RevisedSignal = revisedSig;
                        BitLengthModified.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                        BitLengthModified.SignalDifferenceType = CanSignalDifference.SignalModifiedTypeEnum.BitLengthChanged;

                        return BitLengthModified;
                    }

                    // Equal lengths yield null rather than a difference object.
                    return null;
                },
                baseItems, revisedItems);
        }
    }
}
