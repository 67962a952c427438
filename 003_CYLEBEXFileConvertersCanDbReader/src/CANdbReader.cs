/*
 * Reads a CANdb (.dbc) text file into a CanNetwork object tree using regular expressions. ReadData
 * loads the whole file into cdbDocument, and DoNetworkRead then runs a fixed sequence of passes
 * over it: node list, messages with their signals, comments, cycle-time attributes and value
 * tables. Each pass writes into the shared newNetwork, and the later passes find messages built
 * earlier by their numeric ID. ProcessMessages and ProcessComments remove the text they matched
 * from cdbDocument, so every later pass searches only what remains. Extended IDs carry the top bit
 * (0x80000000) in the file; it is cleared when messages are built and set again when per-message
 * patterns are built.
 */
using System;
using System.Collections.Generic;
using CYLEBEX.FileConverters.Core;
using System.Text.RegularExpressions;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using System.IO;
using System.Globalization;
using System.Threading;

namespace CYLEBEX.FileConverters.CanDbReader
{
    /// <summary>
    /// File format reader for a CANdb database
    /// </summary>
    public class CanDbReader : IDataReader
    {
        public event StatusUpdateDelegate StatusUpdate;
        public event EventHandler ConversionStarted;
        public event EventHandler ConversionFailed;
        public event EventHandler ConversionComplete;

        /// <summary>
        /// ExplicitCapture keeps only named groups. IgnorePatternWhitespace makes literal spaces in
        /// the patterns insignificant, so whitespace has to be matched with \s. Singleline lets '.'
        /// cross line breaks, Multiline lets '$' match at each line end, and IgnoreCase lets
        /// classes such as [a-z] also match upper-case names.
        /// </summary>
        private static RegexOptions opts = RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline | RegexOptions.Singleline;

        private List<string> supportedExtensions;

        private string dataFile = "";
        /// <summary>
        /// Holds the whole file text. It shrinks as ProcessMessages and ProcessComments strip out
        /// the sections they have matched.
        /// </summary>
        private string cdbDocument = "";
        /// <summary>
        /// Recreated on every ReadData call. All the Process methods populate it.
        /// </summary>
        private CanNetwork newNetwork;
        private Thread workerThread;
        private bool isWorking;

        /// <summary>
        /// Numbers are parsed with a fixed culture so that '.' is always the decimal separator,
        /// whatever the machine's locale is.
        /// </summary>
        private CultureInfo britishCulture;

        public CanDbReader()
        {
            britishCulture = CultureInfo.GetCultureInfo("en-GB");
        }

        #region IData Members

        /// <summary>
        /// Built lazily on first access. Extensions are listed without a leading dot.
        /// </summary>
        public List<string> SupportedExtensions
        {
            get
            {
                if (supportedExtensions == null)
                {
                    supportedExtensions = new List<string>();
                    supportedExtensions.Add("dbc");
                }
                return supportedExtensions;
            }
        }

        public string DataFormatName
        {
            get { return "CANdb"; }
        }

        public string DataFormatDescription
        {
            get { return "CANdb Database"; }
        }

        public string CompatibilityId
        {
            get { return "755BC705-AE99-4f50-A3EF-DC75A3F99C54"; }
        }

        public string FileName
        {
            get
            {
                return dataFile;
            }
            set
            {
                dataFile = value;
            }
        }

        /// <summary>
        /// If the file does not exist, an empty network is returned rather than an error. Parse
        /// failures and duplicate message names surface as exceptions.
        /// </summary>
        public void ReadData(out ObjectItem rootObject)
        {
            if (isWorking)
            {
                throw new Exception("Already busy!");
            }

            newNetwork = new CanNetwork();

            if (File.Exists(FileName))
            {
                LoadDataFile();
                DoNetworkRead();
            }
            rootObject = newNetwork;
        }

        private void LoadDataFile()
        {
            cdbDocument = File.ReadAllText(FileName);
        }

        #endregion

        /// <summary>
        /// Do the parsing work for the CANdb database
        /// </summary>
        private void DoNetworkRead()
        {
            // The spaces are replaced across the whole path before the file name is taken. For
            // example, "C:\my dir\a b.dbc" becomes "a_b.dbc".
            newNetwork.Name = Path.GetFileName(FileName.Replace(' ', '_'));
            newNetwork.Comment = "Converted by CANdbReader (Copyright Garsadex Control) " + DateTime.Now.ToString("G") + " from " + Path.GetFileName(FileName);
            // The order matters. Nodes must exist before ProcessMessages can link transmitters and
            // receivers. Messages must exist before the comment, attribute and value-table passes
            // can look them up by ID.
            ProcessNodeLists();
            ProcessMessages();
            ProcessComments();
            ProcessAttributes();
            ProcessValueTables();
        }

        private void ProcessValueTables()
        {
            // Matches VAL_ <id> <signal> followed by one or more <number> "<text>" pairs and a
            // ';'. The text before the ';' must include whitespace. For example, VAL_ 100 Gear 0
            // "Park" 1 "Drive" ; yields the value captures 0 and 1 with the names Park and Drive.
            string pattern = @"(VAL_\s+(?<msgId>[0-9]+)\s+(?<tableName>[a-zA-Z0-9_]+)\s+(\s*(?<value>[0-9]+)\s+""(?<valueName>.+?)""\s*)+ \s+;)";
            Regex rx = new Regex(pattern, opts);
            MatchCollection matches = rx.Matches(cdbDocument);
            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    // Clears the extended flag so the ID matches the stored message Id. For
                    // example, 2147483748 (0x80000064) becomes 100.
                    uint id = uint.Parse(match.Groups["msgId"].Value) & 0x7fffffff; ;
                    CanMessage msg = FindMessageById(id);
                    if (msg != null)
                    {
                        // The tableName group holds a signal name. Only a signal already present
                        // on the message gets a table, and any table it already had is replaced.
                        if (msg.Signals.ContainsKey(match.Groups["tableName"].Value.Trim()))
                        {
                            msg.Signals[match.Groups["tableName"].Value.Trim()].ValueTable = new CanSignalValueTable();
                            msg.Signals[match.Groups["tableName"].Value.Trim()].ValueTable.Name = match.Groups["tableName"].Value.Trim();
                            for (int i = 0; i < match.Groups["valueName"].Captures.Count; i++)
                            {
                                // When a value repeats, the first text given for it is kept.
                                if (!msg.Signals[match.Groups["tableName"].Value.Trim()].ValueTable.ValueMap.ContainsKey(uint.Parse(match.Groups["value"].Captures[i].Value)))
                                {
                                    msg.Signals[match.Groups["tableName"].Value.Trim()].ValueTable.ValueMap.Add(uint.Parse(match.Groups["value"].Captures[i].Value), match.Groups["valueName"].Captures[i].Value.Trim());
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ProcessAttributes()
        {
            ProcessMessageCycleTimes();
        }

        private void ProcessMessageCycleTimes()
        {
            // Cycle times are assigned only when a default GenMsgCycleTime is defined. Without
            // one, this pass changes no message.
            string pattern = @"BA_DEF_DEF_\s+""GenMsgCycleTime""\s+(?<defCycleTime>[0-9]+)\s*;";
            Regex regex = new Regex(pattern, opts);
            Match match = regex.Match(cdbDocument);
            if (match.Success)
            {
                uint defaultCycleTime = uint.Parse(match.Groups["defCycleTime"].Value);

                foreach (CanMessage message in newNetwork.Messages.Values)
                {
                    // Rebuilds the ID as it is written in the file, so an extended message with Id
                    // 100 is searched for as 2147483748. The \s+ after the ID stops an ID of 10
                    // from matching an entry for 100.
                    string msgPattern = @"BA_\s+""GenMsgCycleTime""\s+BO_\s+" + (message.IdType == CanMessage.IdFormat.Standard ? message.Id : (message.Id | 0x80000000)).ToString() + @"\s+(?<cycleValue>[0-9]+)\s*;";
                    Regex msgRegex = new Regex(msgPattern, opts);
                    Match msgMatch = msgRegex.Match(cdbDocument);
                    if (msgMatch.Success)
                    {
                        message.CycleTime = uint.Parse(msgMatch.Groups["cycleValue"].Value);
                    }
                    else
                    {
                        message.CycleTime = defaultCycleTime;
                    }
                }
            }
        }

        private void ProcessComments()
        {
            // Matches CM_, then a three-character object type, an owner (a message ID or a node
            // name), an optional sub-owner (a signal name) and a quoted comment that may span
            // several lines.
            string pattern = @"((CM_\s+(?<commentType>[a-zA-Z0-9_]{3})\s+(?<owner>[a-zA-Z0-9_]+?)\s+(?<subOwner>[a-zA-Z0-9_]+)?\s*""(?<comment>.*?)""\s*;)*)";
            Regex rx = new Regex(pattern, RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            MatchCollection matches = rx.Matches(cdbDocument);
            // Later passes search the document with these comment statements removed.
            cdbDocument = rx.Replace(cdbDocument, "");

            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    // Types other than BO_, SG_ and BU_ are ignored.
                    switch (match.Groups["commentType"].Value.Trim().ToUpper())
                    {
                        case "BO_":
                            {
                                //Comment on message
                                AddCommentToMessage(match);
                                break;
                            }
                        case "SG_":
                            {
                                //Comment on signal
                                AddCommentToSignal(match);
                                break;
                            }
                        case "BU_":
                            {
                                //Comment on node
                                AddCommentToNode(match);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }
        }

        private void AddCommentToNode(Match commentMatch)
        {
            // The owner is the node name. Comments on nodes that are absent from the BU_ list are
            // dropped.
            if (newNetwork.Nodes.ContainsKey(commentMatch.Groups["owner"].Value.Trim()))
            {
                newNetwork.Nodes[commentMatch.Groups["owner"].Value.Trim()].Comment = commentMatch.Groups["comment"].Value;
            }
        }

        private void AddCommentToSignal(Match commentMatch)
        {
            uint messageId = 0;
            // The owner must be a numeric message ID and the sub-owner is the signal name.
            // Non-numeric owners, unknown messages and unknown signals are silently skipped.
            if (uint.TryParse(commentMatch.Groups["owner"].Value, out messageId))
            {
                CanMessage message = FindMessageById(messageId & 0x7fffffff);
                if (message != null)
                {
                    if (message.Signals.ContainsKey(commentMatch.Groups["subOwner"].Value.Trim()))
                    {
                        message.Signals[commentMatch.Groups["subOwner"].Value.Trim()].Comment = commentMatch.Groups["comment"].Value;
                    }
                }
            }
        }

        private void AddCommentToMessage(Match commentMatch)
        {
            uint messageId = 0;
            if (uint.TryParse(commentMatch.Groups["owner"].Value, out messageId))
            {
                // Clears the extended flag so that the lookup matches the stored Id.
                CanMessage message = FindMessageById(messageId & 0x7fffffff);
                if (message != null)
                {
                    message.Comment = commentMatch.Groups["comment"].Value;
                }
            }
        }

        /// <summary>
        /// Linear scan over every message, returning the first whose Id equals p, or null. Callers
        /// must pass the ID with the extended flag already cleared.
        /// </summary>
        private CanMessage FindMessageById(uint p)
        {
            foreach (CanMessage message in newNetwork.Messages.Values)
            {
                if (message.Id == p)
                {
                    return message;
                }
            }
            return null;
        }

        /// <summary>
        /// Process the CAN messages
        /// </summary>
        private void ProcessMessages()
        {
            // Matches BO_ <id> <name> : <dlc> <transmitter>, followed by any number of SG_ lines,
            // each starting on a new line. An example signal line is SG_ Speed : 0|16@1+ (0.1,0)
            // [0|6553.5] "km/h" ABS,ECU. Numbers may be negative or decimal and may have an
            // exponent. The DLC is limited to a single digit from 0 to 8.
            string pattern = @"(BO_\s+(?<msgid>[0-9]{1,10})\s+(?<msgname>[a-zA-Z][a-zA-Z0-9_]*?)\s*:\s*(?<dlc>[0-8])\s+(?<nodeowner>[a-zA-Z][a-zA-Z0-9_]*)\s*?
(\s*?(\r\n|\n)\s*?SG_ \s*
(?<signals>(?<SignalName>[a-z][0-9a-z_\s]*)
\s*:\s*
(?<StartBit>[0-9]+)
\s*\|\s*
(?<Length>[0-9]+)
\s*@\s*
(?<BitFormat>[01])
\s*(?<Signed>[-+])\s*
\(
\s*(?<Factor>(?:\-)?[0-9]+(?:\.[0-9]+)?(?:E[+-][0-9]+)?)
\s*,\s*
(?<Offset>(?:\-)?[0-9]+(?:\.[0-9]+)?(?:E[+-][0-9]+)?)
\s*\)\s*
\[\s*
(?<MinValue>(?:\-)?[0-9]+(?:\.[0-9]+)?(?:E[+-][0-9]+)?)
\s*\|\s*
(?<MaxValue>(?:\-)?[0-9]+(?:\.[0-9]+)?(?:E[+-][0-9]+)?)
\s*\]\s*
\""(?<Units>.*?)\""\s*
(((?<NodeName>[a-z][0-9a-z_ ]*),?)+)
)
)*)+";
            Regex rx = new Regex(pattern, opts);
            MatchCollection matches = rx.Matches(cdbDocument);
            // Removing the message blocks here means the SIG_VALTYPE_ lookups in ProcessSignals
            // and all later passes run on the remaining text.
            cdbDocument = rx.Replace(cdbDocument, "");
            if (matches.Count == 0)
            {
                return;
            }

            for (int i = 0; i < matches.Count; i++)
            {
                // A message with this name is skipped entirely, together with its signals.
                if (matches[i].Groups["msgname"].Value.Trim() != "VECTOR__INDEPENDENT_SIG_MSG")
                {
                    CanMessage newMessage = new CanMessage();
                    newMessage.MessageFrameType = CanMessageBase.FrameType.Standard;
                    newMessage.Name = matches[i].Groups["msgname"].Value.Trim();
                    // A set top bit marks an extended ID. For example, 2147483748 becomes Id 100
                    // with IdType Extended.
                    uint id = uint.Parse(matches[i].Groups["msgid"].Value, britishCulture);
                    if ((id & 0x80000000) == 0x80000000)
                    {
                        id -= 0x80000000;
                        newMessage.IdType = CanMessage.IdFormat.Extended;
                    }
                    else
                    {
                        newMessage.IdType = CanMessage.IdFormat.Standard;
                    }
                    newMessage.Id = id;
                    newMessage.Dlc = ushort.Parse(matches[i].Groups["dlc"].Value, britishCulture);
                    // The transmitter is linked only if its name appeared in the BU_ list.
                    if (newNetwork.Nodes.ContainsKey(matches[i].Groups["nodeowner"].Value))
                    {
                        if (!newNetwork.Nodes[matches[i].Groups["nodeowner"].Value].TxMessages.ContainsKey(newMessage.Name))
                        {
                            newNetwork.Nodes[matches[i].Groups["nodeowner"].Value].TxMessages.Add(newMessage.Name, newMessage);
                        }
                    }
                    // NodeName collects receivers from every signal of the message. A node that
                    // receives any one signal therefore gets the whole message in its RxMessages.
                    foreach (Capture nodeName in matches[i].Groups["NodeName"].Captures)
                    {
                        if (newNetwork.Nodes.ContainsKey(nodeName.Value))
                        {
                            if (!newNetwork.Nodes[nodeName.Value].RxMessages.ContainsKey(newMessage.Name))
                            {
                                newNetwork.Nodes[nodeName.Value].RxMessages.Add(newMessage.Name, newMessage);
                            }
                        }
                    }
                    if (matches[i].Groups["signals"].Success)
                    {
                        ProcessSignals(newMessage, matches[i]);
                    }
                    // The check runs after the signals are parsed and aborts the entire read.
                    if (newNetwork.Messages.ContainsKey(newMessage.Name))
                    {
                        throw new Exception("Duplicate message name detected: " + newMessage.Name);
                    }
                    newNetwork.Messages.Add(newMessage.Name, newMessage);
                }
            }
        }

        /// <summary>
        /// Drops every Unicode symbol character. For example, "°C" becomes "C".
        /// </summary>
        private static string StripInvalidUnitChars(string p)
        {
            string newString = "";
            foreach (char c in p.ToCharArray())
            {
                bool add = true;
                if (Char.IsSymbol(c))
                {
                    add = false;
                }

                if (add)
                {
                    newString += c;
                }
            }
            return newString;
        }

        private void ProcessSignals(CanMessage newMessage, Match match)
        {
            // Each signal line contributes exactly one capture to SignalName, Factor, Offset and
            // the other single-valued groups. Index i therefore refers to the same signal in every
            // one of those groups.
            for (int i = 0; i < match.Groups["signals"].Captures.Count; i++)
            {
                CanSignal newSignal = new CanSignal();
                string signalName = match.Groups["SignalName"].Captures[i].Value;

                // The captured name can include a multiplexer indicator after a space. "Gear M" is
                // marked as the Mode signal, and "Speed m3" becomes ModeDependant with SignalMode
                // 3.
                if (signalName.Trim().Contains(" "))
                {
                    string specifier = signalName.Substring(signalName.IndexOf(" ")).Trim();
                    if (specifier.ToLower() == "m")
                    {
                        newSignal.ModeType = CanSignal.SignalType.Mode;
                    }
                    else if (specifier.StartsWith("m"))
                    {
                        newSignal.ModeType = CanSignal.SignalType.ModeDependant;
                        newSignal.SignalMode = int.Parse(specifier.Substring(1));
                    }
                    signalName = signalName.Substring(0, signalName.IndexOf(" "));
                }
                newSignal.Name = signalName.Trim();
                // Parsing with en-GB means "0.1" and "1E-05" are read the same way on any machine.
                newSignal.Multiplier = double.Parse(match.Groups["Factor"].Captures[i].Value, britishCulture);
                newSignal.Offset = double.Parse(match.Groups["Offset"].Captures[i].Value, britishCulture);
                newSignal.Min = double.Parse(match.Groups["MinValue"].Captures[i].Value, britishCulture);
                newSignal.Max = double.Parse(match.Groups["MaxValue"].Captures[i].Value, britishCulture);
                newSignal.Units = match.Groups["Units"].Captures[i].Value;

                newSignal.StartBit = ushort.Parse(match.Groups["StartBit"].Captures[i].Value, britishCulture);
                newSignal.BitLength = ushort.Parse(match.Groups["Length"].Captures[i].Value, britishCulture);

                // The pattern admits only 1 (Intel) or 0 (Motorola), so the default branch keeps
                // Intel as a fallback.
                switch (match.Groups["BitFormat"].Captures[i].Value)
                {
                    case "1":
                        {
                            newSignal.BitFormatting = CanSignal.BitFormat.Intel;
                            break;
                        }
                    case "0":
                        {
                            newSignal.BitFormatting = CanSignal.BitFormat.MotorolaBw;
                            // convert Intel start bit pos to Motorola start bit pos.
                            // (Formats to bit order on CAN under the respective formats)
                            // ie: [12]   [15]   [14] [13] [12]  [11] [10] [9]  [8]
                            // ie:                    [12]            [15] [14] [13] [12] [11] [10] [9] [8]
                            newSignal.StartBit = (ushort) (CanSignal.ConvertSignalIntelMotFw(newSignal.StartBit) + newSignal.BitLength - 1);
                            // ie:                    [0]             [3]  [2]  [1]  [0]  [11] [10] [9] [8]
                            newSignal.StartBit = CanSignal.ConvertSignalMotBw(newMessage.Dlc, newSignal.StartBit);
                            // ie:                    [8]             [11] [10] [9]  [8]  [3]  [2]  [1] [0]
                            break;
                        }
                    default:
                        {
                            newSignal.BitFormatting = CanSignal.BitFormat.Intel;
                            break;
                        }
                }

                // A '-' marks a signed signal and '+' an unsigned one. Only signed signals are
                // checked for a SIG_VALTYPE_ entry, where 1 means float and 2 means double. The
                // type is changed only when exactly one entry matches, and the lookup uses the ID
                // as written in the file.
                switch (match.Groups["Signed"].Captures[i].Value)
                {
                    case "-":
                        {
                            newSignal.ValueType = CanSignal.DataType.@int;
                            Regex rx = new Regex(@"SIG_VALTYPE_ \s+" + (newMessage.IdType == CanMessage.IdFormat.Standard ? newMessage.Id : (newMessage.Id | 0x80000000)).ToString() + @"\s+" + newSignal.Name + @"\s*:\s*(?<dataType>[12])\s*;", opts);
                            MatchCollection matches = rx.Matches(cdbDocument);
                            if (matches.Count == 1)
                            {
                                switch (matches[0].Groups["dataType"].Value)
                                {
                                    case "1":
                                        {
                                            newSignal.ValueType = CanSignal.DataType.@float;
                                            break;
                                        }
                                    case "2":
                                        {
                                            newSignal.ValueType = CanSignal.DataType.@double;
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                    default:
                        {
                            newSignal.ValueType = CanSignal.DataType.@uint;
                            break;
                        }
                }

                newMessage.Signals.Add(newSignal.Name, newSignal);
            }
        }

        private void ProcessNodeLists()
        {
            // Matches the BU_: line and captures each node name that is followed by whitespace, up
            // to the end of the line. If there is no such line, no nodes are created.
            string pattern = @"BU_\s*:\s*((?<NodeName>[a-z0-9_]+)\s+)*$";
            Regex regex = new Regex(pattern, opts);
            Match match = regex.Match(cdbDocument);
            for (int i = 0; i < match.Groups["NodeName"].Captures.Count; i++)
            {
                CanNode newNode = new CanNode();
                newNode.Name = match.Groups["NodeName"].Captures[i].Value.Trim();
                newNetwork.Nodes.Add(newNode.Name, newNode);
            }
        }
    }
}
