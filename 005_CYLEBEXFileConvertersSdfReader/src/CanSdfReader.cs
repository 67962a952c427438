/*
 * Reads a CAN system definition XML file into a CanNetwork object tree, which ReadData returns.
 * ReadData loads the document and registers the namespace prefixes. It then decides from the
 * messages whether the file is J1939 or plain CAN, and fills the network settings, the messages
 * with their signals, and the nodes, in that order. Each message is read from either its CAN or
 * its J1939 child, signals are resolved through idref attributes into a shared signal list, and
 * nodes link by name to messages already stored in the network. The document, namespace manager,
 * J1939 flag and network under construction are instance fields used by all these steps, and each
 * ReadData call overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using System.Globalization;
using System.Diagnostics;

namespace CYLEBEX.FileConverters.SdfReader
{
    /// <summary>
    /// Implements IDataReader: a caller sets FileName and calls ReadData to get the root
    /// CanNetwork.
    /// </summary>
    public class CanSdfReader : IDataReader
    {
        /// <summary>
        /// Used only for parsing. Length, Mode, SafetyIndex, idref and the CAN id are parsed with
        /// the current culture instead.
        /// </summary>
        private CultureInfo britishCulture;
        /// <summary>
        /// Set by DetectFileType; LoadMessages and LoadNodes use it to choose between the J1939 and
        /// CAN children of each message.
        /// </summary>
        private bool _isJ1939Sdf;

        public CanSdfReader()
        {
            // Looked up once per reader; GetCultureInfo returns a cached, read-only culture.
            britishCulture = CultureInfo.GetCultureInfo("en-GB");
        }

        private List<string> supportedExtensions;
        /// <summary>
        /// Built on first access, with extensions listed without a leading dot. The same list
        /// instance is returned every time, so changes a caller makes to it persist.
        /// </summary>
        public List<string> SupportedExtensions
        {
            get
            {
                if (supportedExtensions == null)
                {
                    supportedExtensions = new List<string>();
                    supportedExtensions.Add("sdf");
                    supportedExtensions.Add("xml");
                }

                return supportedExtensions;
            }
        }

        public string DataFormatName
        {
            get { return "CAN System Definition File"; }
        }

        public string DataFormatDescription
        {
            get { return "CAN SDF System File"; }
        }

        /// <summary>
        /// Fixed identifier string, returned unchanged on every call.
        /// </summary>
        public string CompatibilityId
        {
            get { return ("755BC705-AE99-4f50-A3EF-DC75A3F99C54"); }
        }

        private string filename;

        /// <summary>
        /// Must be set before ReadData; the reader checks the path only with File.Exists.
        /// </summary>
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }

        public event StatusUpdateDelegate StatusUpdate;

        public event EventHandler ConversionStarted;

        public event EventHandler ConversionFailed;

        public event EventHandler ConversionComplete;
        
        /// <summary>
        /// Network built by the current ReadData call. LoadNodes looks messages up in it, so
        /// LoadMessages must fill it first.
        /// </summary>
        private CanNetwork newNetwork; 
        /// <summary>
        /// Loaded document, queried by absolute paths from every Load and Read method.
        /// </summary>
        XmlDocument sdfDocument;
        /// <summary>
        /// Maps the prefixes used in the XPath queries; InitialiseNameSpaces must set it before any
        /// query runs.
        /// </summary>
        private XmlNamespaceManager nsMan;
        
        /// <summary>
        /// A missing file is not an error: rootObject is then an empty CanNetwork. Malformed XML or
        /// a required value that cannot be parsed throws out of this method instead.
        /// </summary>
        public void ReadData(out ObjectItem rootObject)
        {
            newNetwork = new CanNetwork();

            if (File.Exists(FileName))
            {
                sdfDocument = new XmlDocument();
                // With no resolver, Load does not fetch external resources that the file
                // references, such as a DTD.
                sdfDocument.XmlResolver = null;
                sdfDocument.Load(FileName);

                InitialiseNameSpaces();

                // Must run before LoadMessages and LoadNodes, since both branch on the flag it
                // sets. LoadMessages in turn must come before LoadNodes, because nodes link to
                // messages by name.
                DetectFileType();
                
                LoadNetworkData();
                LoadMessages();
                LoadNodes();
            }

            rootObject = newNetwork;
        }

        /// <summary>
        /// A single Message with a J1939 child is enough to treat the whole file as J1939; every
        /// message is then read through the J1939 path, even one that has only a CAN child.
        /// </summary>
        private void DetectFileType()
        {
            XmlNodeList xNodes = sdfDocument.SelectNodes("/System/me:Messages/Message/J1939", nsMan);

            if (xNodes.Count > 0) //j1939
            {
                
                _isJ1939Sdf = true;
            }
            else
                _isJ1939Sdf = false; //can
        }
      
        private void LoadMessages()
        {
            // Message carries no prefix, so it must be in no namespace, while Messages must be in
            // urn:message.
            XmlNodeList xNodes = sdfDocument.SelectNodes("/System/me:Messages/Message", nsMan);

            foreach (XmlNode msgNode in xNodes)
            {
                CanMessage newMessage = new CanMessage();

                if (!_isJ1939Sdf)
                {
                    ReadCanMessage(msgNode, newMessage);
                }

                else
                {
                    ReadJ1939Message(msgNode, newMessage);
                }

                
                // Messages are keyed by name, and LoadNodes relies on that key to link publishers
                // and subscribers.
                newNetwork.Messages.Add(newMessage.Name, newMessage);
            }
        }

        /// <summary>
        /// Fills one message from its J1939 child, building the id from its PDU fields and then
        /// reading its signals.
        /// </summary>
        private void ReadJ1939Message(XmlNode msgNode, CanMessage newMessage)
        {
            newMessage.Name = ReadXmlString(msgNode, "J1939/Name");
            newMessage.Comment = ReadXmlString(msgNode, "J1939/Comment");

            // J1939 messages always get an extended id; the IDFormat, MessageType and CycleTime
            // elements are not read on this path.
            newMessage.IdType = CanMessageBase.IdFormat.Extended;

            // A missing element, a non-numeric value and an explicit 0 all give 0 here.
            int pdu_format = ReadXmlInt(msgNode, "J1939/PDUFormat", 0x00);
            int pdu_specific = ReadXmlInt(msgNode, "J1939/PDUSpecific", 0x00);
            int data_page = ReadXmlInt(msgNode, "J1939/DataPage", 0x00);
            int priority = ReadXmlInt(msgNode, "J1939/Priority", 0x00);

            newMessage.Id = 0x00;
            // PDUFormat goes in bits 8-15 and PDUSpecific in bits 0-7. For example, PF 0xF0, PS
            // 0x04, page 0 and priority 3 give 0xF000, then 0xF004, then 0xF004, then 0x0C00F004.
            // DataPage and Priority are shifted without masking, so a page of 2 sets bit 17.
            newMessage.Id = (uint)((pdu_format & 0xff) << 8);
            newMessage.Id = (uint)(newMessage.Id | (pdu_specific & 0xff));
            newMessage.Id = (uint)(newMessage.Id | (data_page << 16));
            newMessage.Id = (uint)(newMessage.Id | (priority << 26)); 

            // A missing MessageSize gives the default of 8; a size of 0 is kept.
            newMessage.Dlc = UInt16.Parse(ReadXmlString(msgNode, "J1939/MessageSize", "8"), britishCulture);          
           
            ReadJ1939Signals(msgNode, newMessage);
        }

        /// <summary>
        /// Does the same work as ReadSignals, but resolves each reference to the J1939 part of the
        /// shared signal definition.
        /// </summary>
        private void ReadJ1939Signals(XmlNode msgNode, CanMessage newMessage)
        {
            // The path is relative to the message element, so only this message's signal
            // references are listed.
            XmlNodeList nodeSignals = msgNode.SelectNodes("J1939/Signals/Signal");

            foreach (XmlNode signalNode in nodeSignals)
            {
                CanSignal newSignal = new CanSignal();
                newSignal.StartBit = UInt16.Parse(signalNode.Attributes["StartBit"].Value, britishCulture);
                // idref is parsed as a number and formatted back, so "007" looks up @id='7'. A
                // missing StartBit or idref attribute throws.
                uint refId = UInt32.Parse(signalNode.Attributes["idref"].Value);
                XmlNode signalBaseNode = sdfDocument.SelectSingleNode("/System/si:Signals/Signal[@id='" + refId.ToString() + "']/J1939", nsMan);

                if (signalBaseNode != null)
                {
                    newSignal.Name = ReadXmlString(signalBaseNode, "Name");
                    newSignal.Comment = ReadXmlString(signalBaseNode, "Comment");
                    // Numbers use en-GB, so the decimal separator is "." whatever the machine
                    // culture is. An empty Multiplier becomes 1.0, leaving values unscaled.
                    newSignal.Multiplier = Double.Parse(ReadXmlString(signalBaseNode, "Multiplier", "1.0"), britishCulture);
                    newSignal.Offset = Double.Parse(ReadXmlString(signalBaseNode, "Offset", "0.0"), britishCulture);
                    newSignal.Units = ReadXmlString(signalBaseNode, "Units");
                    newSignal.Min = Double.Parse(ReadXmlString(signalBaseNode, "Min", "0.0"), britishCulture);
                    newSignal.Max = Double.Parse(ReadXmlString(signalBaseNode, "Max", "0.0"), britishCulture);
                    // Length has no default, so an empty or missing Length makes UInt16.Parse
                    // throw.
                    newSignal.BitLength = UInt16.Parse(ReadXmlString(signalBaseNode, "Length"));
                    // Mode is parsed as a 16-bit unsigned value and stored as an int, so it ranges
                    // from 0 to 65535.
                    newSignal.SignalMode = (int)UInt16.Parse(ReadXmlString(signalBaseNode, "Mode", "0"));
                    newSignal.SafetyIndex = UInt16.Parse(ReadXmlString(signalBaseNode, "SafetyIndex", "0"));

                    // Any value other than the Motorola words (in any case) is read as Intel.
                    switch (ReadXmlString(signalBaseNode, "BitFormat", "Intel").ToLower())
                    {
                        case "motorola":
                        case "motorola forward":
                            newSignal.BitFormatting = CanSignal.BitFormat.MotorolaFw;
                            break;
                        case "motorola backward":
                            newSignal.BitFormatting = CanSignal.BitFormat.MotorolaBw;
                            break;
                        case "intel":
                        default:
                            newSignal.BitFormatting = CanSignal.BitFormat.Intel;
                            break;
                    }

                    // float and double both map to float; unrecognised text falls back to int, as
                    // an empty value does.
                    switch (ReadXmlString(signalBaseNode, "DataType", "int").ToLower())
                    {
                        case "int":
                            newSignal.ValueType = CanSignal.DataType.@int;
                            break;
                        case "uint":
                            newSignal.ValueType = CanSignal.DataType.@uint;
                            break;
                        case "float":
                        case "double":
                            newSignal.ValueType = CanSignal.DataType.@float;
                            break;
                        default:
                            newSignal.ValueType = CanSignal.DataType.@int;
                            break;
                    }

                    newMessage.Signals.Add(newSignal.Name, newSignal);

                }
                else
                {
                    // An unresolved reference ends the whole ReadData call, and the partly built
                    // network is not returned.
                    throw new Exception("Couldn't find signal ref " + refId.ToString());
                }
                
            }
        }

        /// <summary>
        /// Fills one message from its CAN child. Unlike the J1939 path, it reads the id as given
        /// and also sets cycle time, id format and frame type.
        /// </summary>
        private void ReadCanMessage(XmlNode msgNode, CanMessage newMessage)
        {
            newMessage.Name = ReadXmlString(msgNode, "CAN/Name");
            newMessage.Comment = ReadXmlString(msgNode, "CAN/Comment");

            string idString = ReadXmlString(msgNode, "CAN/CanID", "0x00");

            // Only a lower-case "0x" prefix marks a hexadecimal id, so "0x100" becomes 256; an id
            // without it is decimal.
            NumberStyles idStyle = NumberStyles.Integer;
            if (idString.StartsWith("0x"))
            {
                // The prefix is removed because HexNumber parsing does not accept a leading "0x".
                idString = idString.Remove(0, 2);
                idStyle = NumberStyles.HexNumber;
            }

            // An id that is non-numeric or negative throws here and ends the read.
            newMessage.Id = UInt32.Parse(idString, idStyle);

            string dlcString = ReadXmlString(msgNode, "CAN/MessageSize", "8");
            newMessage.Dlc = UInt16.Parse(dlcString, britishCulture);
            // A negative CycleTime makes Convert.ToUInt32 throw an OverflowException; a missing or
            // non-numeric value gives 0.
            newMessage.CycleTime = Convert.ToUInt32(ReadXmlInt(msgNode, "CAN/CycleTime", 0));

            // The text is trimmed and lower-cased, so "Standard (11 bit)" matches in any case.
            // Anything else, including a missing element, gives Extended.
            switch (ReadXmlString(msgNode, "CAN/IDFormat", "Extended (29 bit)").Trim().ToLower())
            {
                case "extended (29 bit)":
                    newMessage.IdType = CanMessageBase.IdFormat.Extended;
                    break;
                case "standard (11 bit)":
                    newMessage.IdType = CanMessageBase.IdFormat.Standard;
                    break;
                default:
                    newMessage.IdType = CanMessageBase.IdFormat.Extended;
                    break;
            }

            // Only "remote", in any case, gives a remote frame; every other value gives Standard.
            switch (ReadXmlString(msgNode, "CAN/MessageType", "Standard").Trim().ToLower())
            {
                case "standard":
                    newMessage.MessageFrameType = CanMessageBase.FrameType.Standard;
                    break;
                case "remote":
                    newMessage.MessageFrameType = CanMessageBase.FrameType.Remote;
                    break;
                default:
                    newMessage.MessageFrameType = CanMessageBase.FrameType.Standard;
                    break;
            }

            ReadSignals(msgNode, newMessage);
        }

        /// <summary>
        /// Each Signal under the message holds only its StartBit and an idref. The rest comes from
        /// the CAN child of the signal with that id in /System/si:Signals, so several messages can
        /// share one definition at different start bits.
        /// </summary>
        private void ReadSignals(XmlNode msgNode, CanMessage newMessage)
        {
            XmlNodeList nodeSignals = msgNode.SelectNodes("CAN/Signals/Signal");

            foreach (XmlNode signalNode in nodeSignals)
            {
                CanSignal newSignal = new CanSignal();

                newSignal.StartBit = UInt16.Parse(signalNode.Attributes["StartBit"].Value, britishCulture);
                uint refId = UInt32.Parse(signalNode.Attributes["idref"].Value);
                XmlNode signalBaseNode = sdfDocument.SelectSingleNode("/System/si:Signals/Signal[@id='" + refId.ToString() + "']/CAN", nsMan);

                if (signalBaseNode != null)
                {
                    newSignal.Name = ReadXmlString(signalBaseNode, "Name");
                    newSignal.Comment = ReadXmlString(signalBaseNode, "Comment");
                    newSignal.Multiplier = Double.Parse(ReadXmlString(signalBaseNode, "Multiplier", "1.0"), britishCulture);
                    newSignal.Offset = Double.Parse(ReadXmlString(signalBaseNode, "Offset", "0.0"), britishCulture);
                    newSignal.Units = ReadXmlString(signalBaseNode, "Units");
                    newSignal.Min = Double.Parse(ReadXmlString(signalBaseNode, "Min", "0.0"), britishCulture);
                    newSignal.Max = Double.Parse(ReadXmlString(signalBaseNode, "Max", "0.0"), britishCulture);
                    newSignal.BitLength = UInt16.Parse(ReadXmlString(signalBaseNode, "Length"));
                    newSignal.SignalMode = (int)UInt16.Parse(ReadXmlString(signalBaseNode, "Mode", "0"));
                    newSignal.SafetyIndex = UInt16.Parse(ReadXmlString(signalBaseNode, "SafetyIndex", "0"));

                    switch (ReadXmlString(signalBaseNode, "BitFormat", "Intel").ToLower())
                    {
                        case "motorola":
                        case "motorola forward":
                            newSignal.BitFormatting = CanSignal.BitFormat.MotorolaFw;
                            break;
                        case "motorola backward":
                            newSignal.BitFormatting = CanSignal.BitFormat.MotorolaBw;
                            break;
                        case "intel":
                        default:
                            newSignal.BitFormatting = CanSignal.BitFormat.Intel;
                            break;
                    }

                    switch (ReadXmlString(signalBaseNode, "DataType", "int").ToLower())
                    {
                        case "int":
                            newSignal.ValueType = CanSignal.DataType.@int;
                            break;
                        case "uint":
                            newSignal.ValueType = CanSignal.DataType.@uint;
                            break;
                        case "float":
                        case "double":
                            newSignal.ValueType = CanSignal.DataType.@float;
                            break;
                        default:
                            newSignal.ValueType = CanSignal.DataType.@int;
                            break;
                    }

                    newMessage.Signals.Add(newSignal.Name, newSignal);  
                
                }
                else
                {
                    throw new Exception("Couldn't find signal ref " + refId.ToString());
                }               
            }
        }

        /// <summary>
        /// Builds one CanNode for each node attached to network 0 and links it to the already
        /// loaded messages it publishes or subscribes to.
        /// </summary>
        private void LoadNodes()
        {
            // Only Node elements that are referand by a ref in a
            //  /System/ne:Networks/Network/CAN/NetworkNodes/Node/@idref 
            //  attribute will be enumerated
            XmlNodeList xNodes = sdfDocument.SelectNodes(
                "/System/no:Nodes/Node" +
                "[@id=" + 
                    "/System/ne:Networks/Network[@id='0']/CAN/NetworkNodes/Node/@idref]",
                nsMan);
            
            foreach (XmlNode nodeNode in xNodes)
            {
                CanNode newNode = new CanNode();
                newNode.Name = ReadXmlString(nodeNode, "CAN/Name");
                newNode.Comment = ReadXmlString(nodeNode, "CAN/Comment");
                // Specification defaults to "2.0B" and state to Active when the element is missing
                // or blank.
                newNode.Specification = ReadXmlString(nodeNode, "CAN/CANSpecification", "2.0B"); 
                // The compare is case-sensitive, so "active" in lower case gives Passive.
                newNode.State = (ReadXmlString(nodeNode, "CAN/BusState", "Active") == "Active") 
                    ? CanNode.CanNodeState.Active 
                    : CanNode.CanNodeState.Passive;

                // Picks the CAN or J1939 part, as the messages were read, of each message whose id
                // is listed under this node's PublishMessages.
                XmlNodeList txNodes = sdfDocument.SelectNodes(
                    "/System/me:Messages/Message" +
                    "[@id=" +
                        "/System/no:Nodes/Node" +
                        "[@id='" + 
                            nodeNode.Attributes["id"].Value + 
                        "']/CAN/PublishMessages/Message/@idref" +
                    "]/" + (_isJ1939Sdf ? "J1939" : "CAN"), 
                    nsMan);

                foreach (XmlNode msgNode in txNodes)
                {
                    // The name is read from the same CAN or J1939 part that LoadMessages used as
                    // the key, so the lookup below matches.
                    string msgName = ReadXmlString(msgNode, "Name");

                    // A name missing from the master list only logs a warning.
                    if (newNetwork.Messages.ContainsKey(msgName))
                    {
                        newNode.TxMessages.Add(msgName, newNetwork.Messages[msgName]);
                    }
                    else
                    {
                        Trace.TraceWarning("Message \"" + msgName + "\" published by node "
                            + newNode.Name + " was not found in the master list\n");
                    }
                }

                // Same query as the publish list, but over SubscribeMessages, filling RxMessages.
                XmlNodeList rxNodes = sdfDocument.SelectNodes(
                    "/System/me:Messages/Message" +
                    "[@id=" +
                        "/System/no:Nodes/Node" +
                        "[@id='" +
                            nodeNode.Attributes["id"].Value +
                        "']/CAN/SubscribeMessages/Message/@idref" +
                    "]/" + (_isJ1939Sdf ? "J1939" : "CAN"),
                    nsMan);

                foreach (XmlNode msgNode in rxNodes)
                {
                    string msgName = ReadXmlString(msgNode, "Name");

                    if (newNetwork.Messages.ContainsKey(msgName))
                    {
                        newNode.RxMessages.Add(msgName, newNetwork.Messages[msgName]);
                    }
                    else
                    {
                        Trace.TraceWarning("Message \"" + msgName + "\" subscribed by node "
                            + newNode.Name + " was not found in the master list\n");
                    }
                }

                // add in the new node
                newNetwork.Nodes.Add(newNode.Name, newNode);
            }
        }

        /// <summary>
        /// Reads the CAN part of the first Network element in document order, whatever its id,
        /// whereas LoadNodes uses only the network with id '0'.
        /// </summary>
        private void LoadNetworkData()
        {
            newNetwork.Name = ReadXmlString(sdfDocument, "/System/ne:Networks/Network/CAN/Name", "Network 1");
            newNetwork.Comment = ReadXmlString(sdfDocument, "/System/ne:Networks/Network/CAN/Comment");
            // The default is the BitRate the new CanNetwork already holds, so a missing, zero or
            // non-numeric value leaves it unchanged.
            newNetwork.BitRate = ReadXmlInt(sdfDocument, "/System/ne:Networks/Network/CAN/BitRate", newNetwork.BitRate);
        }

        /// <summary>
        /// Returns the integer in the trimmed text of the matched node's first child. A missing
        /// node, an empty element or unparsable text gives 0.
        /// </summary>
        private int ReadXmlInt(XmlNode target, string xPath)
        {
            int readValue = 0;
            XmlNode readNode = target.SelectSingleNode(xPath, nsMan);

            if (readNode != null && readNode.HasChildNodes)
            {
                if (!Int32.TryParse(readNode.FirstChild.Value.Trim(), out readValue))
                {
                    readValue = 0;
                }
            }

            return readValue;
        }

        /// <summary>
        /// Because 0 also means "not found", an explicit 0 in the file is replaced by defaultValue
        /// as well. For example, BitRate 0 keeps the network's existing rate, while CycleTime 0
        /// with a default of 0 stays 0.
        /// </summary>
        private int ReadXmlInt(XmlNode target, string xPath, int defaultValue)
        {
            int readValue = ReadXmlInt(target, xPath);

            if (readValue == 0)
            {
                readValue = defaultValue;
            }

            return readValue;
        }

        /// <summary>
        /// Paths are evaluated relative to target, or from the document root when they start with
        /// '/'. Only the first child is read, so text split by a comment or a child element is cut
        /// short.
        /// </summary>
        private string ReadXmlString(XmlNode target, string xPath)
        {
            XmlNode readNode = target.SelectSingleNode(xPath, nsMan);

            if (readNode != null && readNode.HasChildNodes)
            {
                return readNode.FirstChild.Value.Trim();
            }

            return "";
        }

        /// <summary>
        /// Whitespace-only text counts as empty because the one-argument overload trims, so "  "
        /// becomes defaultValue.
        /// </summary>
        private string ReadXmlString(XmlNode target, string xPath, string defaultValue)
        {
            string readValue = ReadXmlString(target, xPath);

            if (readValue == "")
            {
                readValue = defaultValue;
            }

            return readValue.Trim();
        }

        /// <summary>
        /// Unprefixed names in the queries, such as System and Message, match only elements in no
        /// namespace. The prefixed ones must carry exactly these URIs in the file, or the queries
        /// return nothing.
        /// </summary>
        private void InitialiseNameSpaces()
        {
            nsMan = new XmlNamespaceManager(new NameTable());

            nsMan.AddNamespace("pg", "urn:documentation");
            nsMan.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            nsMan.AddNamespace("su", "urn:subsystem");
            nsMan.AddNamespace("no", "urn:node");
            nsMan.AddNamespace("ga", "urn:gateway");
            nsMan.AddNamespace("ne", "urn:network");
            nsMan.AddNamespace("sc", "urn:schedule");
            nsMan.AddNamespace("me", "urn:message");
            nsMan.AddNamespace("si", "urn:signal");
            nsMan.AddNamespace("dt", "urn:datatransform");
            nsMan.AddNamespace("er", "urn:errata");
        }
    }
}
