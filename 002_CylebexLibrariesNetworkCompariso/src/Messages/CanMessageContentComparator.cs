/*
 * Reports two kinds of Modified difference for CAN messages paired between a base and a revised
 * network: a changed DLC and changed signals. DoComparison runs the DLC search first and the
 * signal search second and concatenates the two lists, so one message pair can yield two
 * CanMessageDifference entries. Both searches cross-join every base item with every revised item
 * and keep the pairs for which SameAs holds. For signals, IsSignalsModified gets the enabled
 * level-3 signal comparators from ComparatorDiscovery, runs each over the two signal collections
 * and merges their results into the message difference.
 */
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.Comparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages
{
    [Comparator("Message content comparison", CompatibilityIdsEnum.CAN, ComparatorLevel = 2, ConcernedTypes = new[] { typeof(CanSignalComparatorBase) })]
    public class CanMessageContentComparator : CanMessageComparatorBase
    {
        public CanMessageContentComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork) : base(baseNetwork, revisedNetwork) { }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();
            differences.AddRange(FindModifiedDlc(baseItems, revisedItems));
            differences.AddRange(FindModifiedSignals(baseItems, revisedItems));
            return differences;
        }

        private IEnumerable<CanDifferenceBase> FindModifiedSignals(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();

            // Both casts in the from clauses throw if an item is not a CanMessage. The query is
            // deferred, so IsSignalsModified runs inside the foreach below, once for each selected
            // pair that passes SameAs. Pairs whose signal comparators return nothing are dropped.
            var modifiedMessages = from CanMessage baseMsg in baseItems
                                   from CanMessage revisedMsg in revisedItems
                                   where baseMsg.IsSelectedObject() && baseMsg.SameAs(revisedMsg)
                                   let signalDifferences = IsSignalsModified(baseMsg, revisedMsg)
                                   where signalDifferences.Count > 0
                                   select new { BaseMessage = baseMsg, RevisedMessage = revisedMsg, SignalDifferences = signalDifferences };

            foreach (var item in modifiedMessages)
            {
                var difference = new CanMessageDifference(this);
                difference.BaseMessage = item.BaseMessage;
                difference.BaseNetwork = BaseNetwork;
                difference.RevisedMessage = item.RevisedMessage;
                difference.RevisedNetwork = RevisedNetwork;
                difference.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                difference.MessageDifferenceType = CanMessageDifference.MessageModifiedTypeEnum.SignalsChanged;
                // Add signal level comparison results
                difference.SignalDifferences.AddRange(item.SignalDifferences.Cast<CanSignalDifference>());
                differences.Add(difference);
            }
            return differences;
        }

        /// <summary>
        /// Compare Signals of two messages
        /// </summary>
        /// <param name="baseMsg">Message in Base Database</param>
        /// <param name="revisedMsg">Same Message in Revised Database</param>
        /// <returns>List of Signal Differences</returns>
        internal List<CanDifferenceBase> IsSignalsModified(CanMessage baseMsg, CanMessage revisedMsg)
        {
            var differences = new List<CanDifferenceBase>();
            // Level 3, both networks and both messages are passed, which matches the parameters of
            // the signal comparator constructor. If no comparator is enabled, the list stays empty
            // and the caller treats the message's signals as unchanged.
            var signalComparators = ComparatorDiscovery.Instance.GetEnabledComparators<CanSignalComparatorBase>(3, BaseNetwork, RevisedNetwork, baseMsg, revisedMsg).Cast<CanSignalComparatorBase>();
            foreach (CanComparatorBase item in signalComparators)
            {
                // Each comparator sees all signals of both messages. Results are appended in
                // comparator order and are not deduplicated, so two comparators reporting the same
                // signal give two entries.
                differences.AddRange(item.DoComparison(baseMsg.Signals.Values.Cast<CanObject>(), revisedMsg.Signals.Values.Cast<CanObject>()));
            }

            return differences;
        }

        private IEnumerable<CanDifferenceBase> FindModifiedDlc(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();
            // Every SameAs pair is tested here, without the IsSelectedObject filter used in the
            // signal search. If one base message matches two revised messages with other DLCs, two
            // differences result.
            var modifiedMessages = from CanMessage baseMsg in baseItems
                                   from CanMessage revisedMsg in revisedItems
                                   where baseMsg.SameAs(revisedMsg) && baseMsg.Dlc != revisedMsg.Dlc
                                   select new { BaseMessage = baseMsg, RevisedMessage = revisedMsg };

            foreach (var item in modifiedMessages)
            {
                var difference = new CanMessageDifference(this);
                difference.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                difference.MessageDifferenceType = CanMessageDifference.MessageModifiedTypeEnum.DlcChanged;
                difference.BaseNetwork = BaseNetwork;
                difference.BaseMessage = item.BaseMessage;
                difference.RevisedNetwork = RevisedNetwork;
                difference.RevisedMessage = item.RevisedMessage;
                differences.Add(difference);
            }
            return differences;
        }

    }
}
