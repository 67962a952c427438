using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.CanDbReader
{
    /// <summary>
    /// Implements a converter that can write a CANdb .dbc file from a CAN network object. Note that some
    /// features are not supported by the file format and will be lost when converted.
    /// </summary>
    public class CANdbWriter : IDataWriter
    {
        /// <summary>
        /// Supported file extensions.
        /// </summary>
        private List<String> supportedExtensions;
        /// <summary>
        /// Allows GUI updates while the conversion is going on.
        /// </summary>
        public event StatusUpdateDelegate StatusUpdate;
        /// <summary>
        /// Event that will tell us that the conversion is starting up.
        /// </summary>
        public event EventHandler ConversionStarted;
        /// <summary>
        /// Event that tell us that the conversion failed.
        /// </summary>
        public event EventHandler ConversionFailed;
        /// <summary>
        /// Event that tells that the conversion has completed successfully.
        /// </summary>
        public event EventHandler ConversionComplete;
        /// <summary>
        /// The CAN network that is being converted.
        /// </summary>
        private CanNetwork canNet;
        /// <summary>
        /// StringBuilder object used to hold the text-converted .dbc file.
        /// </summary>
        private StringBuilder dbcFile;
        /// <summary>
        /// StringBuilder object used to hold the comments section of the .dbc file.
        /// </summary>
        private StringBuilder commentsSection;

        /// <summary>
        /// Supported file extensions.
        /// </summary>
        public List<string> SupportedExtensions
        {
            get { 
                if ( supportedExtensions == null)
                {
                    supportedExtensions = new List<String>();
                    supportedExtensions.Add("dbc");
                }
               return supportedExtensions;
            }
        }

        /// <summary>
        /// Name of the supported data format.
        /// </summary>
        public string DataFormatName
        {
            get { return "CANdb"; }
        }

        /// <summary>
        /// A description of the data format.
        /// </summary>
        public string DataFormatDescription
        {
            get { return "CANdb Database"; }
        }

        /// <summary>
        /// Compatibility id.
        /// </summary>
        public string CompatibilityId
        {
            get { return "755BC705-AE99-4f50-A3EF-DC75A3F99C54"; }
        }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string FileName
        {
            get { return dataFile; }
            set { dataFile = value; }
        }

        /// <summary>
        /// Converts the supplied network data in .dbc text form.
        /// </summary>
        /// <param name="netData">Data to convert.</param>
        /// <returns>The network data in .dbc syntax.</returns>
        public string GetTextData(ObjectItem netData)
        {
            if ((netData != null) && 
                   (netData is CanNetwork)) {
                canNet = (CanNetwork)netData;
                // The text is built whether or not a file name has been set.
                ProcessNetworkFile();
            }
            // When netData is null or not a CanNetwork, the text from the previous conversion is
            // returned as it stands.
            return dbcFile.ToString();
        }

        /// <summary>
        /// Converts the network data into .dbc syntax and then writes it out 
        /// to the file.
        /// </summary>
        /// <param name="netData">Network data object.</param>
        public void WriteData(ObjectItem netData)
        {
            GetTextData(netData);
            // Writes whatever text GetTextData left in the buffer, replacing any existing file at
            // that path.
            File.WriteAllText(dataFile, dbcFile.ToString());
        }

        /// <summary>
        /// Private data file name.
        /// </summary>
        private String dataFile = "";

        private void ProcessNetworkFile()
        {
            // Fresh builders on each run keep output from an earlier network from being carried
            // into this one.
            dbcFile = new StringBuilder();
            commentsSection = new StringBuilder();
            // The sections are written in this order because the file format expects the header,
            // then the node list, then the messages, then the comments.
            WriteHeaderText();
            WriteNodes();
            WriteMessages();
            dbcFile.Append(commentsSection.ToString());
        }

        /// <summary>
        /// Adds one line to the comments section when the comment is not empty.
        /// Example: CM_ SG_ 291 OilTemp "Sump temperature";
        /// </summary>
        /// <param name="owner">Object type and the name or id that identify the commented object.</param>
        /// <param name="comment">The comment text.</param>
        private void AddComment(String owner, String comment)
        {
            if (!String.IsNullOrEmpty(comment))
                commentsSection.Append(String.Format("CM_ {0} \"{1}\";\n", owner, comment));
        }

        /// <summary>
        /// Writes the message information to the CAN database file.
        /// Example of one message:
        /// BO_ 232 102H: 8 Vector__XXX
        ///  SG_ Variable : 12|1@0+ (1,0) [0|0] "" Vector__XXX
        ///  SG_ Variable2 : 13|1@0+ (1,0) [0|0] "" Vector__XXX
        /// </summary>
        private void WriteMessages()
        {
            foreach (KeyValuePair<String, CanMessage> message in canNet.Messages)
            {
                // start with the Vector__XXX.  If there is a node in the network that transmits
                // the message, change it to that node instead
                String theTransmitter = "Vector__XXX";
                foreach (KeyValuePair<String, CanNode> node in canNet.Nodes)
                {
                    // The first node found listing the message by name becomes the sender; later
                    // nodes that also transmit it are ignored, since the BO_ line holds only one
                    // transmitter.
                    if (node.Value.TxMessages.ContainsKey(message.Value.Name))
                    {
                        theTransmitter = node.Value.Name;
                        break;
                    }
                }

                uint messageId = (message.Value.IdType == CanMessage.IdFormat.Standard) ?
                    message.Value.Id : message.Value.Id | 0x80000000;
                // BO_ 232 102H: 8 Vector__XXX
                dbcFile.Append(String.Format("\nBO_ {0} {1}: {2} {3}\n", messageId,
                    message.Value.Name.Replace(' ', '_'), message.Value.Dlc, theTransmitter));
                AddComment("BO_ " + messageId, message.Value.Comment);

                foreach (KeyValuePair<String, CanSignal> signal in message.Value.Signals)
                {
                    // the bit length needs to be at least one
                    if (signal.Value.BitLength == 0)
                        signal.Value.BitLength = 1;
                    AddComment("SG_ " + messageId + " " + signal.Value.Name.Replace(' ', '_'), signal.Value.Comment);

                    // SG_ Variable : 12|1@0+ (1,0) [0|0] "" Vector__XXX
                    this.dbcFile.Append(string.Format("SG_ {0} : {1}|{2}@{3}{4} ",
                        signal.Value.Name.Replace(' ', '_'),
                        // A Motorola start bit is stored as CanDbReader converts it; undo that conversion.
                        (signal.Value.BitFormatting == CanSignal.BitFormat.MotorolaBw) ?
                            CanSignal.ConvertSignalIntelMotFw((UInt16)(CanSignal.ConvertSignalMotBw(message.Value.Dlc, signal.Value.StartBit) - signal.Value.BitLength + 1)) :
                            signal.Value.StartBit,
                        signal.Value.BitLength,
                        (signal.Value.BitFormatting == CanSignal.BitFormat.MotorolaBw) ? 0 : 1,
                        (signal.Value.ValueType == CanSignal.DataType.@uint) ? "+" : "-"));
                    // Multiplier, offset and range are formatted with the invariant culture, so "."
                    // is the decimal point whatever the machine locale is.
                    dbcFile.Append(string.Format(CultureInfo.InvariantCulture, "({0},{1}) ", signal.Value.Multiplier, signal.Value.Offset));
                    dbcFile.Append(string.Format(CultureInfo.InvariantCulture, "[{0}|{1}] ", signal.Value.Min, signal.Value.Max));
                    dbcFile.Append(string.Format("\"{0}\" ", signal.Value.Units));

                    // Tracks whether any receiver was written, so commas go only between names and
                    // the placeholder node is used when the list would otherwise be empty.
                    var receivers = false;
                    // find all of the nodes that receive this message
                    foreach (CanNode node in canNet.Nodes.Values)
                    {
                        // Receivers are matched on the dictionary key of the message, while the
                        // transmitter search above matches on the message name, so the two lookups
                        // agree only when the key equals the name.
                        if (node.RxMessages.ContainsKey(message.Key))
                        {
                            if (receivers) dbcFile.Append(",");
                            dbcFile.Append(node.Name);
                            receivers = true;
                        }
                    }
                    if (!receivers) dbcFile.Append("Vector__XXX");
                    dbcFile.Append("\n");
                }
            }
        }

        /// <summary>
        /// Writes the node information to the CAN database file.
        /// Example:
        /// BU_: Vector__XXX station1 station2
        /// </summary>
        private void WriteNodes()
        {
            // The placeholder node is listed first so that messages and signals with no real
            // sender or receiver can refer to it.
            dbcFile.Append("BU_: Vector__XXX ");
            foreach (KeyValuePair<String, CanNode> node in canNet.Nodes)
            {
                dbcFile.Append(node.Value.Name + " ");
                AddComment("BU_ " + node.Value.Name, node.Value.Comment);
            }
            dbcFile.Append("\n\n");
        }

        /// <summary>
        /// Writes the header text to the CAN database file.
        /// </summary>
        private void WriteHeaderText()
        {
            dbcFile.AppendLine("VERSION \"\"");
            dbcFile.AppendLine("BS_:");
        }
    }
}
