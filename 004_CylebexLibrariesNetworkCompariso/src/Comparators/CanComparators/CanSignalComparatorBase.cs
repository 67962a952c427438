/*
 * Carries the base and revised message alongside the two networks, so that signal comparators and
 * each CanSignalDifference they create know which pair of messages is being compared.
 */
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators
{
    /// <summary>
    /// base comparator class for signal based comparisons
    /// </summary>
    public class CanSignalComparatorBase : CanComparatorBase
    {
        public CanSignalComparatorBase(CanNetwork baseNetwork, CanNetwork revisedNetwork, CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNetwork, revisedNetwork)
        {
            this.BaseMsg = baseMsg;
            this.RevisedMsg = revisedMsg;
        }

        public CanMessage BaseMsg { get; set; }

        public CanMessage RevisedMsg { get; set; }
    }
}
