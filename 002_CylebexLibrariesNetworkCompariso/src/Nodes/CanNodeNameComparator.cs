#region Using Directives

using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

#endregion

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Nodes
{
    /// <summary>
    ///     Will check for a renamed node.
    /// </summary>
    [Comparator("Node name comparison", CompatibilityIdsEnum.CAN, ComparatorLevel = 1)]
    public class CanNodeNameComparator : Comparisons.CanComparators.CanNodeComparatorBase
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="baseNetwork">base network</param>
        /// <param name="revisedNetwork">revised network</param>
        public CanNodeNameComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork):base(baseNetwork, revisedNetwork)
        {
        }

        /// <summary>
        ///     Does the actual renamed node comparisons.
        /// </summary>
        /// <param name="baseItems">base nodes</param>
        /// <param name="revisedItems">revised nodes</param>
        /// <returns>the renamed node differences</returns>
        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            // Wraps the results in a new list so callers get a concrete, already-evaluated
            // collection.
            var returnValue = new List<CanDifferenceBase>();
            returnValue.AddRange(FindRenamedNodes(baseItems, revisedItems));
            return returnValue;
        }

        private IEnumerable<CanDifferenceBase> FindRenamedNodes(IEnumerable<CanObject> baseItems,
            IEnumerable<CanObject> revisedItems)
        {
            var returnValue = new List<CanDifferenceBase>();
            // Captured by the query below. The where clause assigns it and the select reads it for
            // the same base node.
            CanNode revisedNode = null;

            CanNodeDifference diff;
            // This works only because LINQ to Objects runs the where clause and then the select
            // for each element before moving on. Buffering or reordering between the two would
            // pair base nodes with the wrong revised node. Only selected base nodes are checked.
            var renamedNodes = from baseNode in baseItems.Cast<CanNode>()
                where baseNode.IsSelectedObject() && (revisedNode = IsNodeRenamed(baseNode,baseItems,revisedItems))!= null
                select new {BaseNode=baseNode,RevisedNode=revisedNode};

            foreach (var renamedNode in renamedNodes)
            {
                // Both the constructor arguments and the initializer set the base and revised
                // nodes. The initializer runs after the constructor, so its values are the ones
                // left on the object.
                diff = new CanNodeDifference(this,renamedNode.BaseNode,renamedNode.RevisedNode)
                {
                    BaseNetwork = BaseNetwork,
                    RevisedNetwork = RevisedNetwork,
                    BaseNode = renamedNode.BaseNode,
                    RevisedNode = renamedNode.RevisedNode,
                    DifferenceType = DbDifference.DifferenceTypeEnum.Modified,
                    NodeDifferenceType = CanNodeDifference.NodeDifferencesEnum.NameChanged
                };
                returnValue.Add(diff);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the revised node that the base node is taken to have been renamed to, or null
        /// when there is none. A null return keeps the base node out of the results. The revised
        /// node has another name that no base node has, the base node's name is gone from the
        /// revised nodes, and both transmit the same message names, which identify the node.
        /// </summary>
        internal CanNode IsNodeRenamed(CanNode baseNode, IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            var returnValue = (from revNode in revisedItems.Cast<CanNode>()
                               where revNode.Name != baseNode.Name
                                   && !baseItems.Any(item => item.Name == revNode.Name)
                                   && !revisedItems.Any(item => item.Name == baseNode.Name)
                                   && new HashSet<string>(revNode.TxMessages.Keys).SetEquals(baseNode.TxMessages.Keys)
                               select revNode).FirstOrDefault();
            return returnValue;
        }
    }
}
