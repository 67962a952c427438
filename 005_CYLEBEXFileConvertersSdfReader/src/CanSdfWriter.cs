/*
 * Turns a CanNetwork object into a CAN system definition XML document, which is either returned as
 * a string or saved to FileName. GetTextData and WriteData both call ProcessData, which checks the
 * input and has ProcessNetwork build a new XmlDocument under a System root: messages and the
 * signals they reference first, then one network whose nodes are defined in their own section.
 * Messages, signals, value tables and nodes link to each other by id and idref numbers taken from
 * one shared counter. A node's published and subscribed messages are found by XPath queries over
 * the messages already written, so messages must be inserted before networks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Diagnostics;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using CYLEBEX.FileConverters.Core.CanCompatibility;


namespace CYLEBEX.FileConverters.SdfReader
{
    //Class to support the conversion to the CAN system definition file format
    public class CanSdfWriter : IDataWriter
    {
        #region IDataWriter Members

        private List<string> supportedExtensions;
        public List<string> SupportedExtensions
        {
            get
            {
                // The list is built on first access and the same instance is returned afterwards,
                // so any change a caller makes to it stays for later callers.
                if (supportedExtensions == null)
                {
                    supportedExtensions = new List<string>();
                    supportedExtensions.Add("sdf");
                    supportedExtensions.Add("xml");
                }
                return supportedExtensions;
            }
        }

        public string DataFormatName { get { return "CAN System Definition File"; } }
        public string DataFormatDescription { get { return "CAN SDF System File"; } }

        public string CompatibilityId { get { return "755BC705-AE99-4f50-A3EF-DC75A3F99C54"; } }

        private String dataFile = "";
        public string FileName
        {
            get { return dataFile; }
            set { dataFile = value; }
        }

        StatusUpdateDelegate statusUpdateEvent;
        public event StatusUpdateDelegate StatusUpdate
        {
            add { statusUpdateEvent += value; }
            remove { statusUpdateEvent -= value; }
        }

        #region Event handling methods
        /// <summary>
        /// Informs handlers that the data conversion has started.
        /// </summary>
        public event EventHandler ConversionStarted;
        /// <summary>
        /// Informs handlers that the data conversion has failed.
        /// </summary>
        public event EventHandler ConversionFailed;
        /// <summary>
        /// Informs handlers that the data conversion has completed.
        /// </summary>
        public event EventHandler ConversionComplete;
        #endregion



        /// <summary>
        /// Messages, signals, value tables and nodes all take their ids from this one counter, so
        /// no two of them in a document share a number. Because 0 is never handed out, ReadXmlInt
        /// can use 0 to mean not found.
        /// </summary>
        private uint stupidGlobalCounter = 1; // Start at 1 for the first Id wanted in the sdf file.
        /// <summary>
        /// Both a null input and a non-CanNetwork input fall into the else branch and throw. A
        /// valid network with an empty FileName returns false without building anything, so
        /// GetTextData also needs FileName to be set.
        /// </summary>
        private bool ProcessData(ObjectItem netData)
        {
            if (netData != null && netData is CanNetwork)
            {
                if (dataFile != "")
                {

                    networkToSave = (CanNetwork)netData;
                    ProcessNetwork();

                    if (sdfDocument != null)
                        return true;
                }
            }
            else
                throw new Exception("Supplied data was of an invalid format or null");
            return false;
        }

        /// <summary>
        /// On success the built document is serialised without indentation. If ProcessData returns
        /// false or serialisation throws, the error is traced and an empty string is returned
        /// instead of an exception.
        /// </summary>
        public string GetTextData(ObjectItem netData)
        {
            if (ProcessData(netData))
            {
                try
                {
                    //Save document to string
                    StringBuilder docOut = new StringBuilder();
                    XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                    settings.Indent = false;
                    XmlWriter xmlOut = XmlWriter.Create(docOut, settings);
                    sdfDocument.WriteTo(xmlOut);
                    // Closing the writer flushes its buffered output into the StringBuilder;
                    // reading docOut before this could give incomplete XML.
                    xmlOut.Close();
                    return docOut.ToString();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
            return "";
        }

        /// <summary>
        /// Saves to FileName. A save failure is traced and then thrown on to the caller.
        /// </summary>
        public void WriteData(ObjectItem netData)
        {
            // If ProcessData returns false because FileName is empty, nothing is written and no
            // error is raised.
            if (ProcessData(netData))
            {
                try
                {
                    sdfDocument.Save(dataFile);

                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                    // The bare throw rethrows the original exception with its stack trace, after
                    // it has been traced.
                    throw;
                }
            }
        }

        #endregion

        // Namespace handling
        private XmlNamespaceManager nsMan;
        private void InitialiseNameSpaces()
        {
            // A new manager is made for each document. Its prefix-to-URI pairs must match the ones
            // passed to CreateElement below, or XPath queries such as /System/me:Messages will
            // find nothing.
            nsMan = new XmlNamespaceManager(new NameTable());

            /* Namespace i.e
                * <Data 
                    xmlns:pg="urn:documentation"
                    xmlns:xs="http://www.w3.org/2001/XMLSchema"
                    xmlns:su="urn:subsystem" 
                    xmlns:no="urn:node" 
                    xmlns:ga="urn:gateway" 
                    xmlns:ne="urn:network" 
                    xmlns:sc="urn:schedule"
                    xmlns:me="urn:message"
                    xmlns:si="urn:signal"
                    xmlns:dt="urn:datatransform"
                    xmlns:er="urn:errata"
                    xsi:noNamespaceSchemaLocation="CANSDF_Core.xsd"
                    xsi:schemaLocation="urn:errata CANSDF_Errata.xsd">
                */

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

        CanNetwork networkToSave;
        XmlDocument sdfDocument;

        private void ProcessNetwork()
        {
            // signalsRootNode and nodesRoot point into the previous document. They are cleared
            // here so the lazy creation in ProcessSignals and SaveNodeData runs again; otherwise
            // later calls would keep appending to, and searching, the old tree.
            sdfDocument = new XmlDocument();
            signalsRootNode = null;
            nodesRoot = null;
            InitialiseNameSpaces();

            // No XML declaration is added, so System stays the document's first child.
            // ProcessSignals and SaveNodeData depend on this when they use sdfDocument.FirstChild.
            XmlNode systemRoot = sdfDocument.AppendChild(sdfDocument.CreateElement("System"));

            // Messages must come first, because SaveNodeData, called from InsertNetworks, looks up
            // message ids in the document by name.
            InsertMessages(systemRoot);
            InsertNetworks(systemRoot);

        }

        // <si:Signals   xmlns:si="urn:signal">
        XmlNode signalsRootNode;
        XmlNode nodesRoot;

        /// <summary>
        /// Each message becomes a Message element with a fresh id and a CAN child that holds its
        /// fields. ProcessSignals then fills the message's Signals list. Example trace: message A
        /// gets id 1; its first signal gets 2 and that signal's value table 3; its second signal
        /// gets 4; message B then gets 5.
        /// </summary>
        private void InsertMessages(XmlNode rootNode)
        {
            // Insert Messages node
           XmlNode msgRoot = rootNode.AppendChild(rootNode.OwnerDocument.CreateElement("me:Messages", "urn:message"));
           // Ids are handed out in the order the Messages dictionary yields its values.
           foreach( CanMessage msg in networkToSave.Messages.Values )
           {
                XmlNode xnMsgRoot = msgRoot.AppendChild(msgRoot.OwnerDocument.CreateElement("Message"));
                XmlAttribute xaIdAttribute = xnMsgRoot.Attributes.Append(xnMsgRoot.OwnerDocument.CreateAttribute("id"));
                xaIdAttribute.Value = (stupidGlobalCounter++).ToString();
                // xnMsgRoot is reassigned to the CAN child, so the fields below go under CAN while
                // the id attribute stays on Message.
                xnMsgRoot = xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("CAN"));
                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("Name")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.Name));

                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("Comment")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.Comment));

                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("MessageSize")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.Dlc.ToString()));

                // Any IdType other than Standard is written as the extended 29-bit form.
                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("IDFormat")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.IdType == CanMessageBase.IdFormat.Standard ? "Standard (11 bit)" : "Extended (29 bit)"));

                // Any frame type other than Standard is written as Remote.
                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("MessageType")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.MessageFrameType == CanMessageBase.FrameType.Standard ? "Standard" : "Remote"));

                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("CanID")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.Id.ToString()));

                xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("CycleTime")).AppendChild
                    (xnMsgRoot.OwnerDocument.CreateTextNode(msg.CycleTime.ToString()));

                XmlNode xnMsgSignalsRoot = xnMsgRoot.AppendChild(xnMsgRoot.OwnerDocument.CreateElement("Signals")); 
                // Signals does not become a Signals class, but more of a reference to signalsNode, keyed by <sdfSignalid, bitstart> msg can contain multiple signals with same id in a single message.
                ProcessSignals( msg, xnMsgSignalsRoot );
           }

        }



        private void ProcessSignals(CanMessage msg, XmlNode signalsNode)
        {
            /*
                * <Signals>                  
                <Signal id="1">
                    <CAN>
                        <Name>SW_AIRCON_FAN_SPEED</Name>
                        <Comment>Fan speed selector on/off selector</Comment>
                        <Multiplier>1</Multiplier>
                        <Offset>0</Offset>
                        <Min>0</Min>
                        <Max>15</Max>
                        <Units/>
                        <SafetyIndex>F</SafetyIndex>
                        <Value>0</Value>
                        <Length>4</Length>
                        <SignalType>Standard</SignalType>
                        <Mode>0</Mode>
                        <BitFormat>Intel</BitFormat>
                        <DataType>int</DataType>
                    </CAN>
                </Signal>
                ...
             * Each message refers to its signals with <Signal idref="1" StartBit="0"/>
             */
            if (signalsRootNode == null)
            {
                // The shared si:Signals section is created on the first call. That call happens
                // inside InsertMessages' loop, so the section lands in System after me:Messages.
                signalsRootNode = sdfDocument.FirstChild.AppendChild
                    (sdfDocument.CreateElement("si:Signals", "urn:signal"));
            }
            foreach (CanSignal sig in msg.Signals.Values)
            {
                // Signals are de-duplicated by name. The query returns the CAN element of an
                // existing Signal with the same Name. XPathLiteral keeps names that contain quote
                // characters from breaking the expression.
                XmlNode sdfSignalRoot = signalsRootNode.SelectSingleNode("Signal/CAN[Name=" + XPathLiteral(sig.Name) + "]", nsMan);
                // Only the first signal with a given name has its fields written. Later signals
                // with that name just get another reference with their own StartBit, so their
                // other properties are not written.
                if (sdfSignalRoot == null)
                {
                    sdfSignalRoot = signalsRootNode.AppendChild(signalsRootNode.OwnerDocument.CreateElement("Signal"));
                    XmlAttribute xa = sdfSignalRoot.Attributes.Append(sdfSignalRoot.OwnerDocument.CreateAttribute("id"));
                    // The id goes on the Signal element, while the fields below go under its CAN
                    // child. That is why the id is read back later with "../@id".
                    xa.Value = (stupidGlobalCounter++).ToString();

                    sdfSignalRoot = sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("CAN"));
                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Name")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Name));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Comment")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Comment));

                    // Invariant culture is used so that fractional values are written with a '.'
                    // decimal separator, whatever the machine's locale.
                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Multiplier")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Multiplier.ToString(CultureInfo.InvariantCulture)));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Offset")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Offset.ToString(CultureInfo.InvariantCulture)));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Min")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Min.ToString(CultureInfo.InvariantCulture)));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Max")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Max.ToString(CultureInfo.InvariantCulture)));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Units")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.Units));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("SafetyIndex")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.SafetyIndex.ToString()));

                    // Value is always written as 0, not taken from the signal.
                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Value")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode("0"));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Length")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.BitLength.ToString()));

                    // A ModeType not listed in the switch leaves the SignalType element empty.
                    String modeString = "";
                    switch (sig.ModeType)
                    {
                        case CanSignal.SignalType.Mode:
                            modeString = "Mode";
                            break;
                        case CanSignal.SignalType.ModeDependant:
                            modeString = "Mode Dependant";
                            break;
                        case CanSignal.SignalType.Standard:
                            modeString = "Standard";
                            break;
                    }

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("SignalType")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(modeString));

                    sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("Mode")).AppendChild
                    (sdfSignalRoot.OwnerDocument.CreateTextNode(sig.SignalMode.ToString()));

                    // A bit format not listed here writes no BitFormat element at all.
                    switch (sig.BitFormatting)
                    {

                        case CanSignal.BitFormat.Intel:
                            sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("BitFormat")).AppendChild
                                (sdfSignalRoot.OwnerDocument.CreateTextNode("Intel")); break;
                        case CanSignal.BitFormat.MotorolaBw:
                            sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("BitFormat")).AppendChild
                                (sdfSignalRoot.OwnerDocument.CreateTextNode("Motorola Backward")); break;
                        case CanSignal.BitFormat.MotorolaFw:
                            sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("BitFormat")).AppendChild
                                (sdfSignalRoot.OwnerDocument.CreateTextNode("Motorola Forward")); break;
                    }

                    // Both double and float are written as "float". Any other value type writes no
                    // DataType element.
                    switch (sig.ValueType)
                    {
                        case CanSignal.DataType.@int: sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("DataType")).AppendChild
                            (sdfSignalRoot.OwnerDocument.CreateTextNode("int")); break;
                        case CanSignal.DataType.@uint: sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("DataType")).AppendChild
                            (sdfSignalRoot.OwnerDocument.CreateTextNode("uint")); break;
                        case CanSignal.DataType.@double:
                        case CanSignal.DataType.@float: sdfSignalRoot.AppendChild(sdfSignalRoot.OwnerDocument.CreateElement("DataType")).AppendChild
                            (sdfSignalRoot.OwnerDocument.CreateTextNode("float")); break;
                    }
                }
                // sdfSignalRoot is the CAN element in both branches, so "../@id" reaches the
                // Signal's id whether the signal was just created or found.
                int sigId = ReadXmlInt(sdfSignalRoot, "../@id");
                XmlNode xnMsgSignals = signalsNode.AppendChild(signalsNode.OwnerDocument.CreateElement("Signal"));
                // The message's Signals list holds only references: idref points to the shared
                // Signal definition, and StartBit records where that signal sits in this message.
                xnMsgSignals.Attributes.Append(signalsNode.OwnerDocument.CreateAttribute("idref")).Value = sigId.ToString();
                xnMsgSignals.Attributes.Append(signalsNode.OwnerDocument.CreateAttribute("StartBit")).Value = sig.StartBit.ToString();

                // A value table is written once, under the signal's CAN element, with its own
                // DataTransforms block under System; a reused signal that has one gets no other.
                if (sig.ValueTable != null && sdfSignalRoot["ValueTable"] == null)
                {
                    CreateValueTable(sdfSignalRoot, sig);
                }
            }
        }

        /*
       * <!-- Aircon Request -->
       <dt:DataTransforms xmlns:dt="urn:datatransform">
           <ValueTable id="112">
              <Name>SW_AIRCON_STATUS</Name>
              <Comment/>
              <ValueTableItems>
                <ValueTableItem>
                  <Input>0</Input>
                  <Output>Aircon OFF</Output>
                </ValueTableItem>
                <ValueTableItem>
                  <Input>1</Input>
                  <Output>Aircon ON</Output>
                </ValueTableItem>
                <ValueTableItem>                  
                  <Input>2</Input>
                  <Output>N/A</Output>
                </ValueTableItem>
                <ValueTableItem>
                  <Input>3</Input>
                  <Output>ERROR</Output>
                </ValueTableItem>
              </ValueTableItems>     
            </ValueTable>
       </dt:DataTransforms>
       * <ValueTable idref="112"/>
       */

        private void CreateValueTable(XmlNode newSignal, CanSignal sig)
        {


            // Each value table gets its own dt:DataTransforms block appended to System, so several
            // tables produce several such blocks, not one shared section.
            XmlNode vtRoot = newSignal.OwnerDocument.DocumentElement.AppendChild(
                newSignal.OwnerDocument.CreateElement("dt:DataTransforms", "urn:datatransform"));

            vtRoot = vtRoot.AppendChild(vtRoot.OwnerDocument.CreateElement("ValueTable"));
            uint vtId;
            // The id is kept in vtId so that the same number can be written into the signal's
            // idref below.
            vtRoot.Attributes.Append(vtRoot.OwnerDocument.CreateAttribute("id")).Value = (vtId = stupidGlobalCounter++).ToString();

            // This idref element under the signal's CAN element is what ProcessSignals checks for,
            // so a signal never gets a second table.
            XmlNode vtXMLnode = newSignal.AppendChild(newSignal.OwnerDocument.CreateElement("ValueTable"));
            vtXMLnode.Attributes.Append(vtXMLnode.OwnerDocument.CreateAttribute("idref")).Value = vtId.ToString();

            vtRoot.AppendChild(vtRoot.OwnerDocument.CreateElement("Name")).AppendChild
                (vtRoot.OwnerDocument.CreateTextNode(sig.ValueTable.Name));

            vtRoot.AppendChild(vtRoot.OwnerDocument.CreateElement("Comment")).AppendChild
                (vtRoot.OwnerDocument.CreateTextNode(sig.ValueTable.Comment));

            XmlNode vtItemsRoot = vtRoot.AppendChild(vtRoot.OwnerDocument.CreateElement("ValueTableItems"));

            // One item is written per map entry, in the dictionary's order: the numeric key
            // becomes Input and its name becomes Output.
            foreach (KeyValuePair<uint, string> kvp in sig.ValueTable.ValueMap)
            {
                /*
                 * <ValueTableItem>
                    <Input>3</Input>  <-VALUE
                    <Output></Output> < VALUE NAME
                  </ValueTableItem>
                 */

                XmlNode vtItem = vtItemsRoot.AppendChild(vtItemsRoot.OwnerDocument.CreateElement("ValueTableItem"));

                vtItem.AppendChild(vtItem.OwnerDocument.CreateElement("Input")).AppendChild
                   (vtItem.OwnerDocument.CreateTextNode(kvp.Key.ToString()));

                vtItem.AppendChild(vtItem.OwnerDocument.CreateElement("Output")).AppendChild
                   (vtItem.OwnerDocument.CreateTextNode(kvp.Value));
            }
        }


        /// <summary>
        /// Returns the integer text of the first node the XPath expression selects, or 0 if nothing
        /// is selected, the node has no text, or the text does not parse. Example: id="7" gives 7,
        /// a missing node gives 0, and "abc" gives 0.
        /// </summary>
        private int ReadXmlInt(XmlNode target, String xPath)
        {
            int retVal = 0;
            XmlNode xn = target.SelectSingleNode(xPath, nsMan);
            // For an attribute node the value is held in its text child. HasChildNodes skips empty
            // nodes, so FirstChild is never null here.
            if (xn != null && xn.HasChildNodes && !int.TryParse(xn.FirstChild.Value.Trim(), out retVal))
                retVal = 0;
            return retVal;
        }

        private void InsertNetworks(XmlNode rootNode)
        {
            // The network section always has a single Network element with the fixed id 0. Because
            // 0 is outside the counter, which starts at 1, it never clashes with another id.
            XmlNode networkRoot/*
                  * <ne:Networks   xmlns:ne="urn:network">
                  *             <Network id="0">
      <CAN>
       <Name>Lighting2</Name>
       <Comment/>
       <BitRate>500000</BitRate>
       <MaxDataFieldLength>64</MaxDataFieldLength>
       <MinDataFieldLength>0</MinDataFieldLength>
      </CAN>
     <NetworkNodes>
      <Node idref="3"/>
      <Node idref="6"/>
      <Node idref="7"/>
      <Node idref="5"/>
      <Node idref="14"/>
     </NetworkNodes>
    </Network>
    */
                = rootNode.AppendChild(rootNode.OwnerDocument.CreateElement("ne:Networks", "urn:network")).AppendChild(rootNode.OwnerDocument.CreateElement("Network"));
            networkRoot.Attributes.Append(networkRoot.OwnerDocument.CreateAttribute("id")).Value = "0";

            networkRoot = networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("CAN"));
            networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("Name")).AppendChild
                (networkRoot.OwnerDocument.CreateTextNode(networkToSave.Name));

            networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("Comment")).AppendChild
                (networkRoot.OwnerDocument.CreateTextNode(networkToSave.Comment));

            networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("BitRate")).AppendChild
                (networkRoot.OwnerDocument.CreateTextNode(networkToSave.BitRate.ToString()));

            // The data field length limits are fixed at 64 and 0 rather than taken from the
            // network.
            networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("MaxDataFieldLength")).AppendChild
                (networkRoot.OwnerDocument.CreateTextNode("64"));

            networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("MinDataFieldLength")).AppendChild
                (networkRoot.OwnerDocument.CreateTextNode("0"));

            XmlNode nodesRefRoot = networkRoot.AppendChild(networkRoot.OwnerDocument.CreateElement("NetworkNodes")); //Network/NetworkNodes/Node[@idref]
            // Each node gets a reference here under NetworkNodes, and SaveNodeData also creates
            // its full definition in the no:Nodes section.
            foreach (CanNode node in networkToSave.Nodes.Values)
            {
                SaveNodeData(nodesRefRoot, node);
            }
        }

        private void SaveNodeData(XmlNode nodesRefRoot, CanNode node)
        {


            XmlNode nodeRoot = nodesRefRoot.AppendChild(nodesRefRoot.OwnerDocument.CreateElement("Node")); //Network/NetworkNodes/Node[@idref]
            // One counter value serves as both the idref under NetworkNodes and the id of the
            // definition in no:Nodes, which links the two.
            uint nodeId = stupidGlobalCounter++;
            nodeRoot.Attributes.Append(nodeRoot.OwnerDocument.CreateAttribute("idref")).Value = nodeId.ToString();

            // The no:Nodes section is created on the first node. It is appended to System after
            // ne:Networks, because InsertNetworks has already added that section.
            if (nodesRoot == null)
                nodesRoot = sdfDocument.FirstChild.AppendChild(
                    sdfDocument.CreateElement("no:Nodes", "urn:node"));

            // nodeRoot is reused to hold the new definition element; the reference element created
            // above is already complete.
            nodeRoot = nodesRoot.AppendChild(nodesRoot.OwnerDocument.CreateElement("Node"));
            nodeRoot.Attributes.Append(nodeRoot.OwnerDocument.CreateAttribute("id")).Value = nodeId.ToString(); 

            nodeRoot = nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("CAN"));

            nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("Name")).AppendChild
                (nodeRoot.OwnerDocument.CreateTextNode(node.Name));

            nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("Comment")).AppendChild
                (nodeRoot.OwnerDocument.CreateTextNode(node.Comment));

            nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("CANSpecification")).AppendChild
                (nodeRoot.OwnerDocument.CreateTextNode(node.Specification));

            nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("BusState")).AppendChild
                (nodeRoot.OwnerDocument.CreateTextNode(node.State.ToString()));

            // Message names are turned into message ids by searching the written messages. A name
            // that matches nothing returns 0, which maps to -1, and the message is skipped. If
            // several messages share a name, SelectSingleNode picks the first in document order.
            XmlNode subscribedMessages = nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("SubscribeMessages"));
            foreach (String msgName in node.RxMessages.Keys)
            {
                int msgId = ReadXmlInt(
                    sdfDocument, "/System/me:Messages/Message[CAN/Name=" + XPathLiteral(msgName) + "]/@id", -1);

                if (msgId > -1)
                {
                    subscribedMessages.AppendChild(
                        subscribedMessages.OwnerDocument.CreateElement("Message")
                        ).Attributes.Append(subscribedMessages.OwnerDocument.CreateAttribute("idref")).Value = msgId.ToString();
                }
            }

            XmlNode publishedMessages = nodeRoot.AppendChild(nodeRoot.OwnerDocument.CreateElement("PublishMessages"));
            // Published messages are resolved the same way as subscribed ones, and unknown names
            // are skipped in the same way.
            foreach (String msgName in node.TxMessages.Keys)
            {
                int msgId = ReadXmlInt(
                    sdfDocument, "/System/me:Messages/Message[CAN/Name=" + XPathLiteral(msgName) + "]/@id", -1);
                if (msgId > -1)
                {
                    publishedMessages.AppendChild(
                        publishedMessages.OwnerDocument.CreateElement("Message")
                        ).Attributes.Append(publishedMessages.OwnerDocument.CreateAttribute("idref")).Value = msgId.ToString();
                }
            }
        }

        /// <summary>
        /// This maps ReadXmlInt's 0 result to the caller's default. That is safe for ids because
        /// the counter never hands out 0. Example: a missing message yields 0, which becomes -1.
        /// </summary>
        private int ReadXmlInt(XmlNode target, String xPath, int defaultValue)
        {
            int retVal = ReadXmlInt(target, xPath);
            if( retVal == 0 )
                retVal = defaultValue;
            return retVal;
        }

        // Quotes a value as an XPath string literal, whatever quotes it holds.
        private static string XPathLiteral(string value)
        {
            // A null value becomes the empty literal '', which matches only an empty name.
            if (value == null)
                return "''";
            // With no apostrophe, single quotes are used: abc becomes 'abc'.
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // With an apostrophe but no double quote, double quotes are used: O'Neil becomes
            // "O'Neil".
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // With both kinds of quote, the value is split at each apostrophe and rejoined with
            // concat. For example, a'b"c becomes concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
