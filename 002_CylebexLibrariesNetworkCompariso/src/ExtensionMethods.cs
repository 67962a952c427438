using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Messages;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Nodes;
using CYLEBEX.FileConverters.Core;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators
{
    /// <summary>
    /// Matching helpers shared by the CAN comparators; a successful match copies the base item's
    /// UniqueIdentifier onto the revised item, so calling SameAs changes the revised object.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Compares the names and identifiers of one message to another. A match is found when
        /// the names or the identifiers of the input CAN messages match.
        /// 
        /// If a match is found, the unique identifier of the revised message will be set to the unique 
        /// identifier of the base message.
        /// </summary>
        /// <param name="baseMsg">A CAN Message from the base comparison file</param>
        /// <param name="revisedMsg">A CAN message from the revised comparison file</param>
        /// <returns>Whether the messages are the same or not</returns>
        public static bool SameAs( this CanMessage baseMsg, CanMessage revisedMsg )
        {
            bool result = false;

            // When either the name or the Id matches the result is true, so a message renamed with
            // the same Id still pairs with its base.
            if (baseMsg.Name == revisedMsg.Name && baseMsg.Id == revisedMsg.Id)
            {
                result = true;
            }
            else if (baseMsg.Name == revisedMsg.Name || baseMsg.Id == revisedMsg.Id)
            {
                result = true;
            }
            else
                result = false;

            // The identifier is only copied on a match; a failed comparison leaves the revised
            // message untouched.
            if (result == true)
                revisedMsg.UniqueIdentifier = baseMsg.UniqueIdentifier;
            
            return result;
        }

        /// <summary>
        /// Nodes match on name alone, and unlike the other overloads no identifier is copied.
        /// </summary>
        public static bool SameAs(this CanNode baseNode, CanNode revisedNode)
        {
            if (baseNode.Name == revisedNode.Name)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts mismatched attributes out of eight, subtracts sameNameWeighting when the names
        /// agree, and matches when the total falls below samenessThreshold.
        /// </summary>
        public static bool SameAs(this CanSignal baseSignal, CanSignal revisedSignal, uint samenessThreshold, int sameNameWeighting)
        {
            bool result = false;

            int difference = 0;

            // All the attributes of the base signal that need comparing
            List<bool> sigData = new List<bool> { 
                       baseSignal.Multiplier == revisedSignal.Multiplier,
                       baseSignal.Offset == revisedSignal.Offset,
                       baseSignal.StartBit == revisedSignal.StartBit,
                       baseSignal.BitLength == revisedSignal.BitLength,
                       baseSignal.Units == revisedSignal.Units,
                       baseSignal.Min == revisedSignal.Min,
                       baseSignal.Max == revisedSignal.Max,
                       baseSignal.Name == revisedSignal.Name
                    };

            foreach (var currentComparison in sigData)
            {
                if (currentComparison == false)
                {
                    difference++;
                }
            }

            // Weight the attribute names, so same names will be linked ahead of anything else
            if (baseSignal.Name == revisedSignal.Name)
            {
                // With the default weighting of 50, the same name with all seven other attributes
                // different gives 7 - 50 = -43, which is below any threshold, so a shared name
                // always matches.
                difference -= sameNameWeighting;
            }

            // Comparing int with uint promotes both to long, so a negative difference stays
            // negative here.
            if (difference < samenessThreshold)
            {
                result = true;
            }

            if (result == true)
                revisedSignal.UniqueIdentifier = baseSignal.UniqueIdentifier;

            return result;
        }

        /// <summary>
        /// Uses a name weighting of 50, which is larger than the eight attributes that can differ.
        /// </summary>
        public static bool SameAs( this CanSignal baseSignal, CanSignal revisedSignal, uint samenessThreshold )
        {
            return baseSignal.SameAs(revisedSignal, samenessThreshold, 50);
        }
    }
}
