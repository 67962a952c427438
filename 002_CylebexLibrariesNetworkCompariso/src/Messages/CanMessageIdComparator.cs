/*
 * Reports CAN messages whose identifier changed between the base and the revised network.
 * FindModifiedIds takes each selected base message and asks IsIdModified for a revised message
 * with the same Name but another Id. Each hit becomes a Modified CanMessageDifference of type
 * IdChanged that carries both networks and both messages.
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
    [Comparator("Message id comparison", CompatibilityIdsEnum.CAN, ComparatorLevel = 2)]
    public class CanMessageIdComparator : CanMessageComparatorBase
    {
        public CanMessageIdComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork) : base(baseNetwork, revisedNetwork) { }

        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();

            differences.AddRange(FindModifiedIds(baseItems, revisedItems));

            return differences;
        }

        internal CanMessage IsIdModified(CanMessage baseMsg, IEnumerable<CanObject> revisedItems)
        {
            // Pairs messages by Name, not by SameAs, and returns the first revised message with an
            // equal Name and a different Id, or null. Example: a base message with Id 0x100 and a
            // revised one with Id 0x101 under the same name return the revised message; equal Ids
            // return null. If two revised messages share the name, the one with a different Id is
            // still found even when the other keeps the Id.
            var modifiedMsg = (from CanMessage revisedMsg in revisedItems
                               where revisedMsg.Name == baseMsg.Name && baseMsg.Id != revisedMsg.Id
                               select revisedMsg).FirstOrDefault();
            return modifiedMsg;
        }

        private IEnumerable<CanDifferenceBase> FindModifiedIds(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var differences = new List<CanDifferenceBase>();


            // The query is deferred, so IsIdModified scans all revised items once for each
            // selected base message during the foreach.
            var modifiedMessages = from CanMessage baseMsg in baseItems
                                   where baseMsg.IsSelectedObject()
                                   let revisedMsg = IsIdModified(baseMsg, revisedItems)
                                   where revisedMsg != null
                                   select new { BaseMessage = baseMsg, RevisedMessage = revisedMsg };

            foreach (var item in modifiedMessages)
            {
                var difference = new CanMessageDifference(this);
                difference.BaseNetwork = BaseNetwork;
                difference.RevisedNetwork = RevisedNetwork;
                difference.BaseMessage = item.BaseMessage;
                difference.RevisedMessage = item.RevisedMessage;
                difference.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                difference.MessageDifferenceType = CanMessageDifference.MessageModifiedTypeEnum.IdChanged;
                differences.Add(difference);
            }
            return differences;
        }
    }
}
