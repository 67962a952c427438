/*
 * Finds attribute changes between the signals of a base CAN message and a revised one.
 * ProcessDifferences pairs each selected base signal with every revised signal that SameAs accepts
 * under a fixed threshold. It hands each pair to a delegate supplied by the subclass and keeps
 * every non-null difference the delegate returns. Each of the four subclasses here compares one
 * attribute: offset, units, maximum or multiplier. Each one reports a Modified difference tagged
 * with that attribute's change type. Adding an attribute check means adding a subclass whose
 * DoComparison passes its own delegate, plus a Comparator attribute at the signal attribute level.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using static Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanSignalDifference;

#endregion

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators
{
    /// <summary>
    ///     Basic comparator for signals. Will do a maximum jump on a signal to check for a signal name change.
    ///     This is the common base class that all attribute signal comparsions inherit from.
    /// </summary>
    public class CanSignalAttributeComparatorBase : CanSignalComparatorBase
    {
        /// <summary>
        /// Passed to SameAs together with 50 when pairing signals. Every comparator that goes
        /// through ProcessDifferences uses this value, so changing it changes which pairs all of
        /// them see.
        /// </summary>
        private const uint SIGNAL_SAMENESS_THRESHOLD = 2;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="baseNet">base network</param>
        /// <param name="revisedNet">revised network</param>
        /// <param name="baseMsg">base message</param>
        /// <param name="revisedMsg">revised message</param>
        public CanSignalAttributeComparatorBase(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        /// <summary>
        ///     Internal comparison operation that is used by all of the inherited signal attribute comparators to compare a
        ///     signal attribute's value. The delegate is applied to each matching pair of base and revised signals.
        /// </summary>
        /// <param name="predicate">comparison applied to each matching signal pair</param>
        /// <param name="baseItems">base signals</param>
        /// <param name="revisedItems">revised signals</param>
        /// <returns>the differences found</returns>
        protected List<CanDifferenceBase> ProcessDifferences(ComparisonDelegate predicate,
            IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();
            // A cross join of every base signal with every revised signal. Because of the
            // short-circuit &&, an unselected base signal never reaches SameAs. For example, 10
            // selected base signals and 12 revised signals mean up to 120 SameAs calls. Cast
            // throws InvalidCastException when the query runs if any item is not a CanSignal.
            var differenceResults = from baseSignal in baseItems.Cast<CanSignal>()
                from revisedSignal in revisedItems.Cast<CanSignal>()
                select new {baseSignal, revisedSignal} into signals
                where signals.baseSignal.IsSelectedObject() && signals.baseSignal.SameAs(signals.revisedSignal,SIGNAL_SAMENESS_THRESHOLD, 50)
                select new {signals.baseSignal, signals.revisedSignal};

            // The query is deferred and only runs in the loop below.
            CanSignalDifference diff = null;
            foreach (var result in differenceResults)
            {
                // A null from the delegate means the pair does not differ in that attribute.
                // Nothing removes duplicates, so a base signal that SameAs pairs with two revised
                // signals can give two differences.
                if ((diff=predicate(result.baseSignal,result.revisedSignal)) != null)
                {
                    differences.Add(diff);
                }
            }

            // Empty inputs, or no accepted pairs, give an empty list rather than null.
            return differences;
        }
    }

    /// <summary>
    /// Signal offset comparator.
    /// </summary>
    [Comparator("Signal offset comparison", CompatibilityIdsEnum.CAN,
        ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalOffsetComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalOffsetComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            // The anonymous delegate captures this, so every difference records the offset
            // comparator as its source.
            return ProcessDifferences(delegate(CanSignal baseSig, CanSignal revisedSig)
            {
                // Compares the offset values with the != operator, with no tolerance.
                if (baseSig.Offset != revisedSig.Offset)
                {
                    var sig = new CanSignalDifference(this)
                    {
                        BaseSignal = baseSig,
                        RevisedSignal = revisedSig,
                        DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                        SignalDifferenceType = SignalModifiedTypeEnum.OffsetChanged,
                    };
                    return sig;
                }
                // Equal offsets give no difference, and ProcessDifferences drops the pair.
                return null;
            }, baseItems, revisedItems);
        }
    }

    /// <summary>
    /// Signal units comparator
    /// </summary>
    [Comparator("Signal units comparison", CompatibilityIdsEnum.CAN,
        ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalUnitsComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalUnitsComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            return ProcessDifferences(delegate (CanSignal baseSig, CanSignal revisedSig)
            {
                // Any inequality of Units under != counts as a units change. The values are
                // compared as they are, with no normalising first.
                if (baseSig.Units != revisedSig.Units)
                {
                    var sig = new CanSignalDifference(this)
                    {
                        BaseSignal = baseSig,
                        RevisedSignal = revisedSig,
                        DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                        SignalDifferenceType = SignalModifiedTypeEnum.UnitsChanged,
                    };
                    return sig;
                }
                return null;
            }, baseItems, revisedItems);

        }
    }

    /// <summary>
    /// Signal max comparator
    /// </summary>
    [Comparator("Signal maximum value comparison", CompatibilityIdsEnum.CAN,
       ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalMaxComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalMaxComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            return ProcessDifferences(delegate (CanSignal baseSig, CanSignal revisedSig)
            {
                // A pair whose Max values differ under != gives a MaxChanged entry. Pairs with
                // equal maxima give null and are skipped.
                if (baseSig.Max != revisedSig.Max)
                {
                    var sig = new CanSignalDifference(this)
                    {
                        BaseSignal = baseSig,
                        RevisedSignal = revisedSig,
                        DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                        SignalDifferenceType = SignalModifiedTypeEnum.MaxChanged,
                    };
                    return sig;
                }
                return null;
            }, baseItems, revisedItems);
        }
    }

    /// <summary>
    /// Signal multiplier comparator
    /// </summary>
    [Comparator("Signal multiplier comparison", CompatibilityIdsEnum.CAN,
       ComparatorLevel = ComparisonLevels.SignalAttributeLevel)]
    public class CanSignalMultiplierComparator : CanSignalAttributeComparatorBase
    {
        public CanSignalMultiplierComparator(CanNetwork baseNet, CanNetwork revisedNet, CanMessage baseMsg,
            CanMessage revisedMsg) : base(baseNet, revisedNet, baseMsg, revisedMsg)
        {
        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            return ProcessDifferences(delegate (CanSignal baseSig, CanSignal revisedSig)
            {
                // Multiplier values are compared with the != operator, with no tolerance. Any
                // inequality produces a MultiplierChanged difference.
                if (baseSig.Multiplier != revisedSig.Multiplier)
                {
                    var sig = new CanSignalDifference(this)
                    {
                        BaseSignal = baseSig,
                        RevisedSignal = revisedSig,
                        DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                        SignalDifferenceType = SignalModifiedTypeEnum.MultiplierChanged,
                    };
                    return sig;
                }
                return null;
            }, baseItems, revisedItems);

        }
    }

}
