/*
 * Reports CAN messages that keep their identifier in the revised network but have a different
 * name. DoComparison delegates to FindRenamedMessages. That method filters the selected base
 * messages and, for each one, asks IsMessageRenamed for a revised message with the same Id and a
 * different Name. Each matching pair becomes one Modified/NameChanged difference that carries both
 * messages and both networks.
 */
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages
{
    [Cylebex.Libraries.NetworkComparison.Comparators.Comparator("Message name comparison", CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
        ComparatorLevel = ComparisonLevels.FrameLevel)]
    public class CanMessageNameComparator : CanMessageComparatorBase
    {
        public CanMessageNameComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork)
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

            Differences.AddRange(FindRenamedMessages(baseItems, revisedItems));
            return Differences;
        }

        #region private methods

        /// <summary>
        /// Finds the renamed frames.
        /// </summary>
        /// <param name="baseItems">The base items.</param>
        /// <param name="revisedItems">The revised items.</param>
        /// <returns></returns>
        private IEnumerable<CanDifferenceBase>
            FindRenamedMessages(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> Differences = new List<CanDifferenceBase>();
            // This variable is shared between the where and select clauses. LINQ to Objects runs
            // select on an element right after that element passes where, so select reads the
            // revised message that IsMessageRenamed just stored for the same base message.
            CanMessage revisedMsg = null;
            // The typed range variable casts every base item to CanMessage, so any item that is
            // not a message raises an InvalidCastException when the query is enumerated.
            // Unselected messages are skipped before the revised list is searched.
            var Frames = from CanMessage baseMsg in baseItems
                         where baseMsg
                            .IsSelectedObject() &&
                            (revisedMsg = IsMessageRenamed(baseMsg, revisedItems)) != null
                         select new { BaseMessage = baseMsg, RevisedMessage = revisedMsg };

            foreach (var Frame in Frames)
            {
                CanMessageDifference NameChanged = new CanMessageDifference(this);
                NameChanged.BaseMessage = Frame.BaseMessage;
                NameChanged.BaseNetwork = this.BaseNetwork;
                NameChanged.RevisedMessage = Frame.RevisedMessage;
                NameChanged.RevisedNetwork = this.RevisedNetwork;
                NameChanged.DifferenceType = DbDifference.DifferenceTypeEnum.Modified;
                NameChanged.MessageDifferenceType
                    = CanMessageDifference.MessageModifiedTypeEnum.NameChanged;

                Differences.Add(NameChanged);
            }
            
            return Differences; 
        }

        /// <summary>
        /// Determines whether a message has had its name changed
        /// </summary>
        /// <param name="baseMsg">The base message.</param>
        /// <param name="revisedItems">The revised frames.</param>
        /// <returns></returns>
        internal CanMessage IsMessageRenamed(CanMessage baseMsg, IEnumerable<CanObject> revisedItems)
        {
            // Takes the first revised message with an equal Id and an unequal Name, or null if
            // there is none. Example: base Id 256 named EngineSpeed and revised Id 256 named
            // EngSpd returns the revised message. The same Id with the same name returns null, so
            // unchanged and missing messages are not reported here.
            CanMessage msg = revisedItems.Cast<CanMessage>()
                .Where(revisedMsg => revisedMsg.Id == baseMsg.Id &&
                            baseMsg.Name != revisedMsg.Name)
                .FirstOrDefault();
            return msg;
        }

        #endregion private methods
    }
}
