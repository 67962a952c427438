/*
 * Finds message-level changes inside nodes that exist in both networks. DoComparison pairs each
 * selected base node with every revised node of the same name. For each pair, HasContentChanged
 * runs all enabled frame-level message comparators over the Tx messages and, separately, over the
 * Rx messages. The results become at most one TxMessagesChanged and one RxMessagesChanged node
 * difference per pair, each holding its message differences as children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages;
using Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Nodes
{
    [Comparator("Node content comparisons", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
        ComparatorLevel = 1, ConcernedTypes = new Type[]{typeof(CanMessageComparatorBase)})]
    public class CanNodeContentComparator : CanNodeComparatorBase
    {
        public CanNodeContentComparator(CanNetwork baseNet, CanNetwork revisedNet)
            : base(baseNet, revisedNet)
        {

        }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> nodeDifferences = new List<CanDifferenceBase>();

            IEnumerable<CanDifferenceBase> comparator;

            // Nodes are matched by a cross join filtered on name equality through SameAs. A base
            // node that is not selected, or that has no same-named revised node, yields no pair,
            // and duplicate revised names yield one pair each.
            var nodePairs = from baseNode in baseItems.Cast<CanNode>()
                            from revisedNode in revisedItems.Cast<CanNode>()
                            where baseNode.IsSelectedObject() && baseNode.SameAs(revisedNode)
                            select new { baseNode, revisedNode };

            foreach (var nodePair in nodePairs)
            {
                // HasContentChanged returns a list that may be empty, in which case AddRange adds
                // nothing.
                if ((comparator = HasContentChanged(nodePair.baseNode, nodePair.revisedNode)) != null)
                {
                    nodeDifferences.AddRange(comparator);
                }
            }

            return nodeDifferences;
        }

        private IEnumerable<CanDifferenceBase> HasContentChanged(CanNode baseNode, CanNode revisedNode)
        {
            // The enabled comparators are looked up again for every node pair, using this
            // comparator's networks. Each comparator then runs twice: Tx sets are compared only
            // with Tx sets, and Rx only with Rx.
            var comparatorList = ComparatorDiscovery.Instance.GetEnabledComparators<CanMessageComparatorBase>(ComparisonLevels.FrameLevel, BaseNetwork, RevisedNetwork);
            List<CanDifferenceBase> result = new List<CanDifferenceBase>();

            List<CanDifferenceBase> txMsgResult = new List<CanDifferenceBase>();
            List<CanDifferenceBase> rxMsgResult = new List<CanDifferenceBase>();


            foreach (var comparator in comparatorList)
            {
                txMsgResult.AddRange(
                    comparator.DoComparison(baseNode.TxMessages.Values.Cast<CanObject>(), revisedNode.TxMessages.Values.Cast<CanObject>()));
                rxMsgResult.AddRange(
                    comparator.DoComparison(baseNode.RxMessages.Values.Cast<CanObject>(), revisedNode.RxMessages.Values.Cast<CanObject>()));
            }

            if (txMsgResult.Count > 0)
            {
                var nodeDifference = new CanNodeDifference(this, baseNode, revisedNode);
                nodeDifference.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                nodeDifference.NodeDifferenceType = CanNodeDifference.NodeDifferencesEnum.TxMessagesChanged;

                // Every result is cast to CanMessageDifference, so a message comparator that
                // returns any other difference type throws here.
                nodeDifference.MessageDifferences.AddRange(from diff in txMsgResult
                                                           select (CanMessageDifference)diff);

                result.Add(nodeDifference);
            }

            if (rxMsgResult.Count > 0)
            {
                var nodeDifference = new CanNodeDifference(this, baseNode, revisedNode);
                nodeDifference.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;

                nodeDifference.NodeDifferenceType = CanNodeDifference.NodeDifferencesEnum.RxMessagesChanged;
                nodeDifference.MessageDifferences.AddRange(from diff in rxMsgResult
                                                           select (CanMessageDifference)diff);

                result.Add(nodeDifference);
            }
            return result;
        }
    }
}
