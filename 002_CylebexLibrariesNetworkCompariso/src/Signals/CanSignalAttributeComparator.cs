/*
 * Runs every enabled signal-attribute comparator over one base/revised message pair and merges the
 * results. The constructor keeps the messages and networks. DoComparison asks ComparatorDiscovery
 * for the enabled CanSignalAttributeComparatorBase comparators at SignalAttributeLevel, built for
 * those same networks and messages. It then gives each comparator the same signal lists and
 * appends its differences in the order they are returned.
 */
using System;
using System.Collections.Generic;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals
{
    [Cylebex.Libraries.NetworkComparison.Comparators.Comparator("Signal attribute comparisons", 
        CYLEBEX.FileConverters.CompatibilityIdsEnum.CAN,
            ConcernedTypes = new Type[] { typeof(CanSignalAttributeComparatorBase) },
            ComparatorLevel = ComparisonLevels.SignalLevel)]
    public class CanSignalAttributeComparator : CanSignalComparatorBase
    {
        private const uint SIGNAL_SAMENESS_THRESHOLD = 2;
        /// <summary>
        /// The API base message
        /// </summary>
        private CanMessage baseMsg;
        /// <summary>
        /// The API revised message
        /// </summary>
        private CanMessage revisedMsg;
        /// <summary>
        /// The API base network
        /// </summary>
        private CanNetwork baseNet;
        /// <summary>
        /// The API revised network
        /// </summary>
        private CanNetwork revisedNet;

        public CanSignalAttributeComparator(CanNetwork baseNetwork, CanNetwork revisedNetwork,
            CanMessage baseMsg, CanMessage revisedMsg)
            : base(baseNetwork, revisedNetwork, baseMsg, revisedMsg) 
        {
            this.baseMsg = baseMsg;
            this.revisedMsg = revisedMsg;
            this.baseNet = baseNetwork;
            this.revisedNet = revisedNetwork;
        }

        /// <summary>
        /// Does the comparison.
        /// </summary>
        /// <returns>An enumerable of differences</returns>
        public override IEnumerable<CanDifferenceBase> DoComparison(IEnumerable<CanObject> baseItems, 
            IEnumerable<CanObject> revisedItems)
        {
            List<CanDifferenceBase> Differences = new List<CanDifferenceBase>();
            // Discovery receives this comparator's networks and messages, so each sub-comparator
            // is bound to the message pair being compared here.
            var SignalAttributeComparators =
                ComparatorDiscovery.Instance.GetEnabledComparators<CanSignalAttributeComparatorBase>(
                    ComparisonLevels.SignalAttributeLevel, this.BaseNetwork, this.RevisedNetwork,
                        this.baseMsg, this.revisedMsg);
            
            // If no attribute comparator is enabled, the loop does nothing and an empty list is
            // returned.
            foreach (var Comparator in SignalAttributeComparators)
            {
                // Every sub-comparator sees the full base and revised signal lists, not a
                // pre-matched pair.
                Differences.AddRange(Comparator.DoComparison(baseItems, revisedItems));
            }

            return Differences;
        }
    }
}
