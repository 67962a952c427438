/*
 * Reports signals whose comment text changed between the base and revised messages. It reuses the
 * shared pairing in CanSignalAttributeComparatorBase: only selected base signals, paired through
 * SameAs, reach the delegate. For each pair it compares Comment and emits a Modified
 * CommentChanged difference when the two differ.
 */
#region Using Directives

using System.Collections.Generic;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using static Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanSignalDifference;

#endregion

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators
{
    [Comparator("Signal comments comparison", CompatibilityIdsEnum.CAN,
   ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalCommentComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalCommentComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            return ProcessDifferences(delegate (CanSignal baseSig, CanSignal revisedSig)
            {
                // Uses the != operator on Comment, so any difference in text counts as a change.
                if (baseSig.Comment != revisedSig.Comment)
                {
                    var sig = new CanSignalDifference(this)
                    {
                        BaseSignal = baseSig,
                        RevisedSignal = revisedSig,
                        DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                        SignalDifferenceType = SignalModifiedTypeEnum.CommentChanged,
                    };
                    return sig;
                }
                // Matching comments give null, so ProcessDifferences adds nothing for this pair.
                return null;
            }, baseItems, revisedItems);
        }
    }
}
