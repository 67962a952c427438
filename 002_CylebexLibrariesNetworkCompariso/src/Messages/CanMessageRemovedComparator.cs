/*
 * Reports selected base CAN messages that have no counterpart in the revised network.
 * FindRemovedIds filters the base messages through IsIdDeleted. IsIdDeleted treats a message as
 * deleted only when no revised message shares its Id and a CanMessageIdComparator also finds no
 * modified-Id match for it. Each such message becomes one Removed/Deleted difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages
{
    [Cylebex.Libraries.NetworkComparison.Comparators.Comparator("Message removed comparison", 
        CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
        ComparatorLevel = ComparisonLevels.FrameLevel)]
    public class CanMessageRemovedComparator : CanMessageComparatorBase
    {
        public CanMessageRemovedComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork)
            : base(baseNetwork, revisedNetwork)
        { }

        /// <summary>
        /// Does the comparison.
        /// </summary>
        /// <returns>An enumerable of differences</returns>
        public override IEnumerable<CanDifferenceBase>
            DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> Differences = new List<CanDifferenceBase>();

            Differences.AddRange(FindRemovedIds(baseItems, revisedItems));
            return Differences;
        }

        #region private methods

        /// <summary>
        /// Determines whether the specified ID is deleted.
        /// </summary>
        /// <param name="baseMsg">The base message.</param>
        /// <param name="revisedItems">The revised items.</param>
        /// <returns>True is id deleted, false otherwise</returns>
        internal bool IsIdDeleted(CanMessage baseMsg, IEnumerable<CanObject> revisedItems)
        {
            bool IsDeleted = false;
            // A new Id comparator is built on every call, using this comparator's networks. It
            // only rules out messages whose Id changed, so those messages are not also reported as
            // removals.
            CanMessageIdComparator IdComparator =
                    new CanMessageIdComparator(this.BaseNetwork, this.RevisedNetwork);

            var Count = revisedItems.Cast<CanMessage>()
                .Where(revisedMsg => revisedMsg.Id == baseMsg.Id).Count();

            // The && short-circuits, so IsIdModified runs only when no revised message has the
            // same Id. Example: base Id 256 with revised Ids 256 and 300 gives Count 1, so the
            // message is not deleted. With revised Id 300 alone, the result depends on
            // IsIdModified returning null.
            if (Count == 0 && IdComparator.IsIdModified(baseMsg, revisedItems) == null)
                IsDeleted = true;

            return IsDeleted;
        }

        /// <summary>
        /// Finds the IDs that have been removed from the network.
        /// </summary>
        /// <param name="baseItems">The base items.</param>
        /// <param name="revisedItems">The revised items.</param>
        /// <returns>An enumerable of differences reflecting which IDs were removed</returns>
        private IEnumerable<CanDifferenceBase>
            FindRemovedIds(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> Differences = new List<CanDifferenceBase>();
            // Each base item is cast to CanMessage, and unselected messages are filtered out
            // before the deletion check runs.
            var Messages = from CanMessage baseMsg in baseItems
                          where baseMsg.IsSelectedObject() &&
                              IsIdDeleted(baseMsg, revisedItems)
                          select baseMsg;

            foreach (var Message in Messages)
            {
                // Only BaseMessage is set, because a removed message has no revised counterpart.
                // Neither network is assigned on this difference.
                CanMessageDifference IdChanged = new CanMessageDifference(this);
                IdChanged.BaseMessage = Message;
                IdChanged.DifferenceType = DbDifference.DifferenceTypeEnum.Removed;
                IdChanged.MessageDifferenceType = CanMessageDifference.MessageModifiedTypeEnum.Deleted;

                Differences.Add(IdChanged);
            }
            
            return Differences;
        }

        #endregion private methods
    }
}
