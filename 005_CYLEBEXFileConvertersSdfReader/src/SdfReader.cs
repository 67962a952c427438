/*
 * Reads a LIN system definition XML file into a LinNetwork object tree. ReadData loads the
 * document and registers the namespace prefixes the XPath queries need. It then fills the network
 * in three passes: network settings, master and slave nodes, and messages with their signals. The
 * XmlExtensions helpers read a child element's text and fall back to a given default when that
 * element is absent, empty or unparsable. The document, namespace manager and network are instance
 * fields shared by those passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using CYLEBEX.FileConverters.Core.LinCompatibility;

namespace CYLEBEX.FileConverters.SdfReader
{
  public static class XmlExtensions
  {
    /// <summary>
    /// Takes the first child of the first node matched by the relative XPath valueName, and counts
    /// it only if it is text. An empty element such as &lt;Name/&gt;, or one starting with a
    /// comment or CDATA, yields defaultValue. The unprefixed path matches only elements in no
    /// namespace.
    /// </summary>
    public static string GetStringValue(this XmlNode target, string valueName, string defaultValue)
    {
      string sValue = defaultValue;
      XmlNode valueNode = target.SelectSingleNode(valueName);
      if (valueNode != null && valueNode.HasChildNodes && valueNode.ChildNodes[0].NodeType == XmlNodeType.Text)
      {
        sValue = valueNode.ChildNodes[0].Value;
      }
      return sValue;
    }

    public static float GetFloatValue(this XmlNode target, string valueName, float defaultValue)
    {
      // The default is stringified and reparsed when the node is absent; both use the invariant
      // culture, so "." is the decimal point whatever the machine locale is.
      string sValue = GetStringValue(target, valueName, defaultValue.ToString(CultureInfo.InvariantCulture));
      float nValue = defaultValue;
      // AllowThousands lets "1,234.5" parse as 1234.5, while text such as "fast" fails and the
      // default is kept.
      if (!float.TryParse(sValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nValue))
      {
        nValue = defaultValue;
      }

      return nValue;
    }

    public static int GetIntValue(this XmlNode target, string valueName, int defaultValue)
    {
      string sValue = GetStringValue(target, valueName, defaultValue.ToString());
      int nValue = defaultValue;
      // Parses with the current culture, as the ToString above does; hex such as "0x13" or a
      // decimal such as "12.0" fails and yields defaultValue.
      if (!int.TryParse(sValue, out nValue))
      {
        nValue = defaultValue;
      }

      return nValue;
    }
  }

  public class LinSdfReader : IDataReader
  {
    LinNetwork linNetwork = null;
    XmlDocument linDoc = null;
    XmlNamespaceManager nsMan = null;

    /// <summary>
    /// Maps the prefixes used in the XPath queries to namespace URIs; the Load methods query
    /// through nsMan, so this must run before them.
    /// </summary>
    void InitialiseNameSpaces()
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

    /// <summary>
    /// A missing file is not an error, and rootObject is then an empty LinNetwork. Each call starts
    /// a fresh network, so nothing from an earlier read is merged in.
    /// </summary>
    public void ReadData(out ObjectItem rootObject)
    {
      linNetwork = new LinNetwork();
      if (File.Exists(FileName))
      {
        linDoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched
        // during Load.
        linDoc.XmlResolver = null;
        linDoc.Load(FileName);
        InitialiseNameSpaces();
        LoadNetworkDetails();
        LoadNodes();
        LoadMessages();
      }
      rootObject = linNetwork;
    }

    private void LoadMessages()
    {
      // Each match is the LIN child of a Message, so its parent element carries the id used below
      // to find its signals.
      XmlNodeList messageNodes = linDoc.SelectNodes("/System/me:Messages/Message/LIN", nsMan);
      foreach (XmlNode messageNode in messageNodes)
      {
        LinMessage linMessage = new LinMessage();
        linMessage.Name = messageNode.GetStringValue("Name", "Unnamed Message");
        linMessage.Comment = messageNode.GetStringValue("Comment", "");

        // The LIN part of each signal whose id is listed under this message's Signals.
        XmlNodeList signalNodes = linDoc.SelectNodes(
          "/System/si:Signals/Signal" +
          "[@id=/System/me:Messages/Message[@id='" + messageNode.ParentNode.Attributes["id"].Value + "']/LIN/Signals/Signal/@idref]/LIN",
          nsMan);
        // SelectNodes returns signals in their document order under Signals, not in the order of
        // the message's idrefs.
        LoadSignals(ref linMessage, signalNodes);

        // Dictionary.Add throws ArgumentException if two messages share a name.
        linNetwork.Messages.Add(linMessage.Name, linMessage);
      }
    }

    private void LoadSignals(ref Core.LinCompatibility.LinMessage parentMessage, XmlNodeList signalNodes)
    {
      // Each signal is added to parentMessage by name, so a repeated name makes Add throw.
      foreach (XmlNode signalNode in signalNodes)
      {
        LinSignal signal = new LinSignal();
        signal.Name = signalNode.GetStringValue("Name", "Unnamed Node");
        signal.Comment = signalNode.GetStringValue("Comment", "");
        parentMessage.Signals.Add(signal.Name, signal);
      }
    }
    private void LoadNodes()
    {
      XmlNodeList nodeNodes = linDoc.SelectNodes("/System/no:Nodes/Node/LIN", nsMan);

      foreach (XmlNode nodeNode in nodeNodes)
      {
        // Load a master or slave node type, from which type of node found
        LinNode linNode = null;
        XmlNode typeNode = null;
        // A node with both LINMaster and LINSlave children becomes a master, since LINMaster is
        // checked first.
        if ((typeNode = nodeNode.SelectSingleNode("LINMaster")) != null)
        {
          linNode = new LinMasterNode();
          ((LinMasterNode)linNode).TimeBase = typeNode.GetFloatValue("TimeBase", 0);
          ((LinMasterNode)linNode).NodeJitter = typeNode.GetFloatValue("Jitter", 0);
        }
        else if ((typeNode = nodeNode.SelectSingleNode("LINSlave")) != null)
        {
          linNode = new LinSlaveNode();
          ((LinSlaveNode)linNode).ProtocolVersion = typeNode.GetStringValue("ProtocolVersion", "1.3");
          ((LinSlaveNode)linNode).NAD = typeNode.GetIntValue("NAD", 0);
          ((LinSlaveNode)linNode).P2Min = typeNode.GetFloatValue("P2min", 0);
          ((LinSlaveNode)linNode).STMin = typeNode.GetFloatValue("STmin", 0);
          ((LinSlaveNode)linNode).SupplierId = typeNode.GetIntValue("SupplierID", 0);
          ((LinSlaveNode)linNode).FunctionId = typeNode.GetIntValue("FunctionID", 0);
          ((LinSlaveNode)linNode).Variant = typeNode.GetIntValue("Variant", 0);
        }

        // A LIN node with neither a LINMaster nor a LINSlave child is skipped.
        if (linNode == null)
        {
          continue;
        }
        // Name and Comment come from the LIN element itself, not from its LINMaster or LINSlave
        // child.
        linNode.Name = nodeNode.GetStringValue("Name", "Unnamed Node");
        linNode.Comment = nodeNode.GetStringValue("Comment", "");

        if (typeof(LinSlaveNode).IsInstanceOfType(linNode))
        {
          linNetwork.SlaveNodes.Add(linNode.Name, (LinSlaveNode)linNode);
        }
        else
        {
          // Only one master is kept, so a later master node in the file replaces an earlier one.
          linNetwork.MasterNode = (LinMasterNode)linNode;
        }
      }
    }
    private void LoadNetworkDetails()
    {
      // Only the first LIN network is read; if there is none, the network keeps the values
      // LinNetwork was created with.
      XmlNode networkInfo = linDoc.SelectSingleNode("/System/ne:Networks/Network/LIN", nsMan);
      if (networkInfo != null)
      {
        linNetwork.Name = networkInfo.GetStringValue("Name", "Unnamed Network");
        linNetwork.Comment = networkInfo.GetStringValue("Comment", "");
        linNetwork.LinVersion = networkInfo.GetFloatValue("ProtocolVersion", 2.0f);
        linNetwork.LanguageVersion = networkInfo.GetStringValue("LanguageVersion", "2.0");
        linNetwork.BitRate = networkInfo.GetFloatValue("BitRate", 1.2f);
      }
    }
    public List<string> SupportedExtensions
    {
      get 
      {
        // A new list is built on each call, and the extension is given without a leading dot.
        List<string> supportedExt = new List<string>();
        supportedExt.Add("sdf");
        return supportedExt;
      }
    }

    public string DataFormatName
    {
      get { return "LIN System Definition File"; }
    }

    public string DataFormatDescription
    {
      get { return "LIN SDF System File"; }
    }

    public string CompatibilityId
    {
      get { return "3994A638-3A20-47a9-B339-2089305072A1"; }
    }

    public string FileName
    { get; set; }

    public event StatusUpdateDelegate StatusUpdate;
    public event EventHandler ConversionStarted;
    public event EventHandler ConversionFailed;
    public event EventHandler ConversionComplete;
  }
}
