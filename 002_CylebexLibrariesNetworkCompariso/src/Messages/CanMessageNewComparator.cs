/*
 * Reports messages that appear in the revised set but not in the base set, one Added message
 * difference per message. DoComparison hands both sets to FindNewIds, which filters the revised
 * items through IsIdNew and wraps each remaining message in a CanMessageDifference. Each
 * difference carries both networks and only the revised message.
 */
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages
{
    [Comparator("Message added comparison", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN, ComparatorLevel = 2)]
    public class CanMessageNewComparator : CanMessageComparatorBase
    {
        public CanMessageNewComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork) : base(baseNetwork, revisedNetwork) { }
	
        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> diffList = new List<CanDifferenceBase>();

            diffList.AddRange(FindNewIds(baseItems, revisedItems));

            return diffList;
        }

        private IEnumerable<CanDifferenceBase> FindNewIds(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> newMessageDifferences = new List<CanDifferenceBase>();

            // The typed range variable casts every revised item to CanMessage, so a non-message
            // item throws InvalidCastException. The query is deferred and runs once, inside the
            // foreach below.
            var newMessages = from CanMessage revisedMsg in revisedItems
                              where IsIdNew(revisedMsg, baseItems)
                              select revisedMsg;
           
            foreach(var message in newMessages)
                {
                    CanMessageDifference diff = new CanMessageDifference(this);

                    diff.DifferenceType = DbDifference.DifferenceTypeEnum.Added;
                    diff.MessageDifferenceType = CanMessageDifference.MessageModifiedTypeEnum.Added;
                    diff.BaseNetwork = BaseNetwork;
                    diff.RevisedNetwork = RevisedNetwork;
                    diff.RevisedMessage = message;

                    newMessageDifferences.Add(diff);
                }

            return newMessageDifferences;
        }

        /// <summary>
        /// A message is new only when no base item shares its Id and its name is not a key of
        /// BaseNetwork.Messages. The name check looks at the whole base network, not at baseItems,
        /// so with per-node sets a message with an unseen Id but a name known elsewhere in the base
        /// network stays unreported: revised Id 0x200 named "Status", no 0x200 in baseItems,
        /// "Status" in the base network gives false.
        /// </summary>
        internal bool IsIdNew(CanMessage revisedMsg, IEnumerable<CanObject> baseItems)
        {
            bool result = false;

            var matchedMessage = (from CanMessage baseMsg in baseItems
                                  where baseMsg.Id == revisedMsg.Id
                                  select baseMsg).FirstOrDefault();
            if(matchedMessage == null && !BaseNetwork.Messages.ContainsKey(revisedMsg.Name))
            {  
                result = true;
            }
            return result;
            
        }
    }
}
