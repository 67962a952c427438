/*
 * Describes a change to one node between the two networks, holding both nodes and a list of
 * message differences. Its constructor requires a CanNodeComparatorBase, which supplies the
 * networks through CanDifferenceBase. The text comes from DifferenceType combined with
 * NodeDifferenceType.
 */
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators;

namespace Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences
{
    /// <summary>
    /// Difference in a node; only Modified with Tx, Rx or name changes produces a description
    /// from ToString.
    /// </summary>
    public class CanNodeDifference : CanDifferenceBase
    {
        public enum NodeDifferencesEnum
        {
            TxMessagesChanged,
            RxMessagesChanged, 
            NameChanged, 
            Added, 
            Removed
        }
        #region members

        /// <summary>
        /// Created in the constructor and exposed through MessageDifferences with no setter, so
        /// callers add to this same list.
        /// </summary>
        private List<CanMessageDifference> msgDifferences;

        #endregion

        #region Constructors

        /// <summary>
        /// Neither node is checked for null here; ToString dereferences BaseNode for each text it
        /// builds.
        /// </summary>
        public CanNodeDifference(CanNodeComparatorBase comparator, CanNode baseNode, CanNode revisedNode)
            : base(comparator)
        {
            this.msgDifferences = new List<CanMessageDifference>();
            this.BaseNode = baseNode;
            this.RevisedNode = revisedNode;
        }

        #endregion

        #region Instance Data (Properties etc)

        /// <summary>
        /// Gets the msgDifferences.
        /// </summary>
        public List<CanMessageDifference> MessageDifferences
        {
            get
            {
                return this.msgDifferences;
            }
        }

        public CanNode BaseNode { get; set; }
        public CanNode RevisedNode { get; set; }

        /// <summary>
        /// Defaults to TxMessagesChanged, the first enum member, when never set.
        /// </summary>
        public  NodeDifferencesEnum NodeDifferenceType { get; set; }

        /// <summary>
        /// Writes Description as a side effect for Tx, Rx and name changes; all other cases return
        /// whatever Description already holds, possibly null.
        /// </summary>
        public override string ToString()
        {
            switch (this.DifferenceType)
            {
                case DifferenceTypeEnum.Modified:
                    // Tx and Rx text read only BaseNode, while a rename also reads RevisedNode, so
                    // both must be set for NameChanged.
                    switch (this.NodeDifferenceType)
                    {
                        case NodeDifferencesEnum.TxMessagesChanged:
                            this.Description = "The transmitted messages from node \"" + this.BaseNode.Name + "\" were modified";
                            break;
                        case NodeDifferencesEnum.RxMessagesChanged:
                            this.Description = "The received messages from node \"" + this.BaseNode.Name + "\" were modified";
                            break;
                        case NodeDifferencesEnum.NameChanged:
                            this.Description = "Node \"" + this.BaseNode.Name + "\" was renamed to \"" + this.RevisedNode.Name + "\"";
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return this.Description;
        }
        #endregion

    }
}
