/*
 * Describes one message-level change between the base and revised networks. ToString picks its
 * sentence first from DifferenceType and, for Modified, from MessageDifferenceType, reading the
 * base message, the revised message or both. Any pair it does not match falls back to an
 * unknown-modification sentence. SignalDifferences starts as an empty list for attached signal
 * differences.
 */
using System.Collections.Generic;
using System.Linq;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences
{
    public class CanMessageDifference : CanDifferenceBase
    {
        /// <summary>
        /// The finer kind of change, read by ToString only when DifferenceType is Modified; Added
        /// and Deleted here are not consulted by ToString.
        /// </summary>
        public enum MessageModifiedTypeEnum
        {
            IdChanged,
            NameChanged, 
            Added,
            Deleted,
            DlcChanged,
            SignalsChanged
        }

        #region Constructors

        public CanMessageDifference(CanComparatorBase generatingComparator)
            : base( generatingComparator)
        {

            // Created here so callers can add to it; the setter is private, so the list object
            // itself cannot be replaced from outside.
            this.SignalDifferences = new List<CanSignalDifference>();
            
        }
        #endregion

        #region Instance Data (Properties etc)

        public CanMessage BaseMessage { get; set; }
        public CanMessage RevisedMessage { get; set; }
        /// <summary>
        /// Gets or sets Modified
        /// </summary>
        public MessageModifiedTypeEnum MessageDifferenceType { get; set; }

        public override string ToString()
        {
            var s = "";
            // Removed reads only BaseMessage and Added reads only RevisedMessage, so each must be
            // set for its case.
            switch (this.DifferenceType)
            {
                case DifferenceTypeEnum.Removed:
                    s = "The message \"" + BaseMessage.Name + "\" was deleted in the revised network";
                    break;
                case DifferenceTypeEnum.Added:
                    s = "The message \"" + RevisedMessage.Name + "\" was added to the revised network";
                    break;
                case DifferenceTypeEnum.Modified:
                    switch (this.MessageDifferenceType)
                    {
                        case MessageModifiedTypeEnum.NameChanged:
                            s = "Message \"" + BaseMessage.Name + "\" was renamed to \"" + RevisedMessage.Name + "\"";
                            break;
                        case MessageModifiedTypeEnum.IdChanged:
                            // Ids print in uppercase hex after a 0x prefix: an id of 291 prints as
                            // 0x123.
                            s = "Message \"" + BaseMessage.Name + "\" had ID 0x" + BaseMessage.Id.ToString("X") +
                                " that was then changed to 0x" + RevisedMessage.Id.ToString("X");
                            break;
                        case MessageModifiedTypeEnum.DlcChanged:
                            s = "Message \"" + BaseMessage.Name + "\" had its DLC changed from " +
                                BaseMessage.Dlc.ToString() + " to " + RevisedMessage.Dlc.ToString();
                            break;
                        case MessageModifiedTypeEnum.SignalsChanged:
                            s = "The signals in \"" + BaseMessage.Name + "\" were modified";
                            break;
                        default:
                            break;
                    }
                    break;
            }

            // Reached when the pair matches no case, such as Modified with Added; this fallback
            // still reads BaseMessage.
            if (s == "")
            {
                s = "Unknown Modification: Base Message \"" + BaseMessage.Name + "\"";
            }
            return s;
        }

        /// <summary>
        /// Gets or sets SignalDifferences
        /// </summary>
        public List<CanSignalDifference> SignalDifferences { get; private set; }

        #endregion

    }
}
