using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators
{
    /// <summary>
    /// A base class from which Can specific Comparators can be dervived
    /// </summary>
    public class CanComparatorBase : ComparatorBase
    {
        /// <summary>
        /// Passed to the file converter discovery to select a reader able to produce a CanNetwork.
        /// </summary>
        public const string CompatibilityId = "755BC705-AE99-4f50-A3EF-DC75A3F99C54";
        #region constructors

        /// <summary>
        /// Networks are kept as given; null is not checked here.
        /// </summary>
        protected CanComparatorBase(CanNetwork baseNetwork, CanNetwork revisedNetwork)
        {
            this.BaseNetwork = baseNetwork;
            this.RevisedNetwork = revisedNetwork;
        }
        #endregion constructors

        #region properties

        public CanNetwork BaseNetwork { get; set; }

        public CanNetwork RevisedNetwork { get; set; }

        #endregion properties

        #region Locals
        /// <summary>
        /// Execute a comparison of the two sets of objects provided.
        /// </summary>
        /// <remarks>
        /// Normally it would be expected that a comparator operates on a specific type of item.
        /// </remarks>
        /// <param name="baseItems"></param>
        /// <param name="revisedItems"></param>
        /// <returns></returns>
        public virtual IEnumerable<DifferenceObjects.CanDifferences.CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, IEnumerable<CanObject> revisedItems)
        {
            yield break;
        }
        #endregion
    }
}
