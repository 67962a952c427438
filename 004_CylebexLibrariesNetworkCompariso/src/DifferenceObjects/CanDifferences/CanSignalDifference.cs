/*
 * Describes one change to a signal inside a message. The constructor takes the base and revised
 * messages from the generating CanSignalComparatorBase, while the two signals and the kind of
 * change are set afterwards through properties. ToString selects a sentence by DifferenceType and
 * then SignalDifferenceType; only matching pairs produce text, and any other pair falls through to
 * a generic modified-in-an-unknown-way sentence.
 */
using System.Linq;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;

namespace Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences
{
    public class CanSignalDifference : CanDifferenceBase
    {
        /// <summary>
        /// Pairs with DifferenceType: Added is described only under Added, Removed only under
        /// Removed, and the remaining kinds only under Modified.
        /// </summary>
        public enum SignalModifiedTypeEnum
        {
            Added,
            Removed,
            NameChanged,
            StartBitChanged,
            BitLengthChanged,
            OffsetChanged,
            MultiplierChanged,
            DataTypeChanged,
            CommentChanged,
            UnitsChanged,
            MaxChanged,
            MinChanged
        }

        public CanSignalDifference(CanSignalComparatorBase generatingComparator)
            : base(generatingComparator)
        {
            // Copied from the comparator's current BaseMsg and RevisedMsg, so a difference keeps
            // the message pair that was set when it was created.
            this.BaseMessage = generatingComparator.BaseMsg;
            this.RevisedMessage = generatingComparator.RevisedMsg;
        }

        public CanMessage BaseMessage { get; set; }
        public CanMessage RevisedMessage { get; set; }
        public CanSignal BaseSignal { get; set; }
        public CanSignal RevisedSignal { get; set; }
        /// <summary>
        /// Defaults to Added, the first member, when never set.
        /// </summary>
        public  SignalModifiedTypeEnum SignalDifferenceType { get; set; }

        public override string ToString()
        {
            // An empty string marks that no case matched; the check below relies on every matched
            // case producing non-empty text.
            var s = "";
            
            switch (this.DifferenceType)
            {
                // Added text reads only RevisedSignal and RevisedMessage.
                case DifferenceTypeEnum.Added:
                    if (this.SignalDifferenceType == SignalModifiedTypeEnum.Added)
                    {
                        s = "The signal \"" + this.RevisedSignal.Name + "\" was added to message \"" +
                            this.RevisedMessage.Name + "\"";
                    }
                    break;

                case DifferenceTypeEnum.Modified:
                    // Modified text names the message from RevisedMessage but the signal by its
                    // base name, and reads the changed field from both signals, so BaseSignal,
                    // RevisedSignal and RevisedMessage must all be set.
                    switch (this.SignalDifferenceType)
                    {
                        case SignalModifiedTypeEnum.NameChanged:
                            s = "The signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was renamed to \"" + this.RevisedSignal.Name + "\"";
                            break;
                        case SignalModifiedTypeEnum.BitLengthChanged:
                            s = "The bit length of signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.BitLength.ToString() + " to " + this.RevisedSignal.BitLength.ToString();
                            break;
                        case SignalModifiedTypeEnum.MinChanged:
                            s = "The minimum value of signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.Min.ToString() + " to " + this.RevisedSignal.Min.ToString();
                            break;
                        case SignalModifiedTypeEnum.MaxChanged:
                            s = "The maxiumum value of signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.Max.ToString() + " to " + this.RevisedSignal.Max.ToString();
                            break;
                        case SignalModifiedTypeEnum.UnitsChanged:
                            // Units and comments are shown in quotes; a null value prints as
                            // nothing between the quotes.
                            s = "The units for signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from \"" + this.BaseSignal.Units + "\" to \"" + this.RevisedSignal.Units + "\"";
                            break;
                        case SignalModifiedTypeEnum.OffsetChanged:
                            s = "The offset for signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.Offset.ToString() + " to " + this.RevisedSignal.Offset.ToString();
                            break;
                        case SignalModifiedTypeEnum.MultiplierChanged:
                            s = "The multiplier for signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.Multiplier.ToString() + " to " + this.RevisedSignal.Multiplier.ToString();
                            break;
                        case SignalModifiedTypeEnum.CommentChanged: 
                            s = "The comment for signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from \"" + this.BaseSignal.Comment + "\" to \"" + this.RevisedSignal.Comment + "\"";
                            break;
                        case SignalModifiedTypeEnum.StartBitChanged:
                            s = "The start bit for signal \"" + this.BaseSignal.Name + "\" in message \"" + this.RevisedMessage.Name +
                                "\" was changed from " + this.BaseSignal.StartBit.ToString() + " to " + this.RevisedSignal.StartBit.ToString();
                            break;
                    }
                    break;
                case DifferenceTypeEnum.Removed:
                    // Removed text reads only BaseSignal and BaseMessage.
                    switch (this.SignalDifferenceType)
                    {
                        case SignalModifiedTypeEnum.Removed:
                            s = "The signal \"" + this.BaseSignal.Name + "\" in message \"" + this.BaseMessage.Name +
                                "\" was deleted";
                            break;
                    }
                    break;
            }

            // Reached for any unmatched pair, such as Modified with DataTypeChanged or Added with
            // NameChanged; it reads BaseSignal and BaseMessage, so those must be set for any pair
            // the switches do not cover.
            if (s == "")
            {
                s = "The signal \"" + this.BaseSignal.Name + "\" in message \"" + this.BaseMessage.Name +
                    "\" was modified in an unknown way.";
            }
            return s;

        }
    }
}
