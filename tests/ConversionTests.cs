/*
 * Exercises the CAN file converters end to end: CanFileReader on DBC and SDF text, FileConverter
 * from DBC to SDF and to DBC, CanSdfWriter and CANdbWriter output, and InterfaceDiscovery's
 * file-dialog filter strings. Most tests write text to a fresh temporary file, read or convert it,
 * and compare the fields read back. WithDecimalComma runs work under a comma-decimal culture, so
 * point-separated expectations show that numbers are not formatted or parsed with the thread
 * culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.CanDbReader;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.SdfReader;
using Xunit;

public class ConversionTests
{
    const string Dbc = @"VERSION """"

BU_: ECU_A ECU_B

BO_ 256 Standard: 8 ECU_A
 SG_ Temp : 0|8@1- (0.5,-40) [-40|87.5] ""degC"" ECU_B
 SG_ Speed : 8|16@0+ (1,0) [0|65535] ""km/h"" ECU_B

BO_ 2147484160 Extended: 4 ECU_B
 SG_ Mode M : 0|4@1+ (1,0) [0|15] """" ECU_A
 SG_ Level m2 : 8|8@1+ (1,0) [0|255] """" ECU_A

CM_ BU_ ECU_A ""Engine unit"";
CM_ BO_ 256 ""Standard frame"";
CM_ SG_ 256 Temp ""Coolant"";
BA_DEF_DEF_ ""GenMsgCycleTime"" 100;
BA_ ""GenMsgCycleTime"" BO_ 256 20;
VAL_ 2147484160 Mode 0 ""Off"" 1 ""On"" ;
";

    [Fact]
    public void DbcFileIsReadThroughCanFileReader()
    {
        CanNetwork net = new CanFileReader(TestFiles.Write("net.dbc", Dbc)).ReadNetworkData();

        Assert.Equal(new[] { "ECU_A", "ECU_B" }, net.Nodes.Keys.ToArray());
        Assert.Equal("Engine unit", net.Nodes["ECU_A"].Comment);
        // Nodes hold the very message objects of the network, not copies: ECU_A transmits
        // Standard, and ECU_B, the receiver of its signals, receives it.
        Assert.Same(net.Messages["Standard"], net.Nodes["ECU_A"].TxMessages["Standard"]);
        Assert.Same(net.Messages["Standard"], net.Nodes["ECU_B"].RxMessages["Standard"]);

        CanMessage standard = net.Messages["Standard"];
        Assert.Equal(256u, standard.Id);
        Assert.Equal(CanMessageBase.IdFormat.Standard, standard.IdType);
        Assert.Equal(8, standard.Dlc);
        // 20 comes from the BA_ override for ID 256; Extended has no override and takes the
        // BA_DEF_DEF_ default of 100.
        Assert.Equal(20u, standard.CycleTime);
        Assert.Equal("Standard frame", standard.Comment);
        CanSignal temp = standard.Signals["Temp"];
        // "@1-" yields Intel bit order and a signed int type.
        Assert.Equal(new object[] { 0.5, -40.0, -40.0, 87.5, "degC", "Coolant", CanSignal.DataType.@int, CanSignal.BitFormat.Intel },
            new object[] { temp.Multiplier, temp.Offset, temp.Min, temp.Max, temp.Units, temp.Comment, temp.ValueType, temp.BitFormatting });
        Assert.Equal(CanSignal.BitFormat.MotorolaBw, standard.Signals["Speed"].BitFormatting);
        // The DBC text gives Speed start bit 8 with "@0", but the reader stores MotorolaBw with
        // start bit 33.
        Assert.Equal(33, standard.Signals["Speed"].StartBit);

        CanMessage extended = net.Messages["Extended"];
        Assert.Equal(512u, extended.Id);
        Assert.Equal(CanMessageBase.IdFormat.Extended, extended.IdType);
        Assert.Equal(100u, extended.CycleTime);
        Assert.Equal(CanSignal.SignalType.Mode, extended.Signals["Mode"].ModeType);
        Assert.Equal("On", extended.Signals["Mode"].ValueTable.ValueMap[1]);
        // "M" makes Mode the multiplexor; "m2" makes Level mode-dependent with SignalMode 2.
        Assert.Equal(CanSignal.SignalType.ModeDependant, extended.Signals["Level"].ModeType);
        Assert.Equal(2, extended.Signals["Level"].SignalMode);
    }

    [Fact]
    public void FileConverterTurnsDbcIntoSdf()
    {
        // The DBC file is written first, and the output .sdf is named next to it; changing the
        // extension back to .dbc recovers the input path.
        string sdf = Path.ChangeExtension(TestFiles.Write("net.dbc", Dbc), "sdf");
        WithDecimalComma(() => Assert.Equal(0, new FileConverter(Path.ChangeExtension(sdf, "dbc"), sdf, CompatibilityIds.CANid).DoConversion()));

        CanNetwork net = new CanFileReader(sdf).ReadNetworkData();
        Assert.Equal(new[] { "Standard", "Extended" }, net.Messages.Keys.ToArray());
        Assert.Equal(512u, net.Messages["Extended"].Id);
        Assert.Equal(CanMessageBase.IdFormat.Extended, net.Messages["Extended"].IdType);
        Assert.Equal(-40.0, net.Messages["Standard"].Signals["Temp"].Offset);
        Assert.Equal(0.5, net.Messages["Standard"].Signals["Temp"].Multiplier);
        Assert.Equal(CanSignal.BitFormat.MotorolaBw, net.Messages["Standard"].Signals["Speed"].BitFormatting);
        Assert.Equal(33, net.Messages["Standard"].Signals["Speed"].StartBit);
        Assert.Same(net.Messages["Standard"], net.Nodes["ECU_B"].RxMessages["Standard"]);

        // An unknown output extension fails in the constructor, before any conversion runs.
        Assert.Throws<FileConverter.NoConversionExistsException>(() => new FileConverter(Path.ChangeExtension(sdf, "dbc"), "out.xyz", CompatibilityIds.CANid));
        // The output path places a file beneath the .sdf file as though it were a folder, so
        // writing fails with DirectoryNotFoundException.
        Assert.Throws<DirectoryNotFoundException>(() => new FileConverter(Path.ChangeExtension(sdf, "dbc"), Path.Combine(sdf, "net.sdf"), CompatibilityIds.CANid).DoConversion());
    }

    [Fact]
    public void DbcToDbcConversionKeepsMotorolaStartBitsAndComments()
    {
        // 2147483904 (0x80000100) is extended ID 256 carrying one Motorola signal ("@0"), with
        // comments on the node, the message and the signal.
        string input = TestFiles.Write("in.dbc", "BU_: ECU\n\nBO_ 2147483904 Status: 4 ECU\n SG_ Value : 8|8@0+ (1,0) [0|255] \"\" ECU\n\n" +
            "CM_ BU_ ECU \"Body unit\";\nCM_ BO_ 2147483904 \"Sent every 10 ms\";\nCM_ SG_ 2147483904 Value \"Sump temperature\";\n");
        // ChangeExtension turns in.dbc into in.out.dbc, whose extension is still .dbc, so DBC is
        // written.
        string output = Path.ChangeExtension(input, "out.dbc");
        Assert.Equal(0, new FileConverter(input, output, CompatibilityIds.CANid).DoConversion());

        // The written text must show the original start bit 8 again, not the value the reader
        // stores.
        Assert.Contains("SG_ Value : 8|8@0+ ", File.ReadAllText(output));
        CanNetwork net = new CanFileReader(output).ReadNetworkData();
        Assert.Equal("Body unit", net.Nodes["ECU"].Comment);
        Assert.Equal("Sent every 10 ms", net.Messages["Status"].Comment);
        Assert.Equal("Sump temperature", net.Messages["Status"].Signals["Value"].Comment);
    }

    [Fact]
    public void SdfCanIdWithHexPrefixIsHexadecimal()
    {
        CanNetwork net = new CanFileReader(TestFiles.Write("hex.sdf", @"<System xmlns:me=""urn:message"">
  <me:Messages><Message id=""1""><CAN><Name>Door</Name><CanID>0x1A0</CanID></CAN></Message></me:Messages>
</System>")).ReadNetworkData();

        // 0x1A0 read as hexadecimal is 416.
        Assert.Equal(416u, net.Messages["Door"].Id);
    }

    [Fact]
    public void CanAndJ1939SdfFilesAreReadThroughCanFileReader()
    {
        // The network is built in memory, written with CanSdfWriter and read back, so each field
        // set here is a round-trip check.
        var net = new CanNetwork { Name = "Body", BitRate = 500000 };
        var door = new CanMessage { Name = "Door", Id = 416, Dlc = 2, IdType = CanMessageBase.IdFormat.Standard, MessageFrameType = CanMessageBase.FrameType.Remote, CycleTime = 50 };
        door.Signals.Add("Open", new CanSignal { Name = "Open", StartBit = 3, BitLength = 1, Multiplier = 1, ValueType = CanSignal.DataType.@float, ValueTable = new CanSignalValueTable() });
        net.Messages.Add(door.Name, door);
        var boot = new CanMessage { Name = "Boot", Id = 417, Dlc = 1 };
        // Boot holds the same CanSignal object as Door, so one signal with a value table is
        // reachable from two messages.
        boot.Signals.Add("Open", door.Signals["Open"]);
        net.Messages.Add(boot.Name, boot);
        var bcm = new CanNode { Name = "BCM", State = CanNode.CanNodeState.Passive, Specification = "2.0A" };
        bcm.TxMessages.Add(door.Name, door);
        net.Nodes.Add(bcm.Name, bcm);
        string path = TestFiles.Write("body.sdf", "");
        new CanSdfWriter { FileName = path }.WriteData(net);
        // Exactly one value-table reference is expected in the file, even though two messages
        // carry the signal.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(path), "<ValueTable idref="));

        CanNetwork read = new CanFileReader(path).ReadNetworkData();
        Assert.Equal("Body", read.Name);
        Assert.Equal(500000, read.BitRate);
        CanMessage readDoor = read.Messages["Door"];
        // Dlc is a ushort, so (ushort)2 is needed for the boxed values to compare equal.
        Assert.Equal(new object[] { 416u, (ushort)2, 50u, CanMessageBase.IdFormat.Standard, CanMessageBase.FrameType.Remote },
            new object[] { readDoor.Id, readDoor.Dlc, readDoor.CycleTime, readDoor.IdType, readDoor.MessageFrameType });
        Assert.Equal(3, readDoor.Signals["Open"].StartBit);
        Assert.Equal(CanSignal.DataType.@float, readDoor.Signals["Open"].ValueType);
        Assert.Equal(CanNode.CanNodeState.Passive, read.Nodes["BCM"].State);
        Assert.Equal("2.0A", read.Nodes["BCM"].Specification);
        Assert.Same(readDoor, read.Nodes["BCM"].TxMessages["Door"]);

        // A hand-written J1939 message: PDUFormat, PDUSpecific and Priority take the place of a
        // CAN ID, and the start bit sits on the message's Signal reference.
        CanNetwork truck = new CanFileReader(TestFiles.Write("truck.sdf", @"<System xmlns:me=""urn:message"" xmlns:si=""urn:signal"" xmlns:ne=""urn:network"" xmlns:no=""urn:node"">
  <ne:Networks><Network id=""0""><CAN><Name>Truck</Name><BitRate>250000</BitRate><NetworkNodes><Node idref=""5"" /></NetworkNodes></CAN></Network></ne:Networks>
  <no:Nodes><Node id=""5""><CAN><Name>ECM</Name><PublishMessages><Message idref=""1"" /></PublishMessages></CAN></Node></no:Nodes>
  <me:Messages>
    <Message id=""1""><J1939><Name>EEC1</Name><PDUFormat>240</PDUFormat><PDUSpecific>4</PDUSpecific><Priority>3</Priority><MessageSize>8</MessageSize>
      <Signals><Signal idref=""2"" StartBit=""24"" /></Signals></J1939></Message>
  </me:Messages>
  <si:Signals><Signal id=""2""><J1939><Name>EngineSpeed</Name><Multiplier>0.125</Multiplier><Units>rpm</Units><Length>16</Length><DataType>uint</DataType></J1939></Signal></si:Signals>
</System>")).ReadNetworkData();
        Assert.Equal("Truck", truck.Name);
        CanMessage eec1 = truck.Messages["EEC1"];
        // 0x0C00F004 is priority 3 shifted left 26 bits (0x0C000000), plus PDUFormat 240 (0xF0) in
        // bits 8..15 and PDUSpecific 4 in the low byte, in extended format.
        Assert.Equal(0x0C00F004u, eec1.Id);
        Assert.Equal(CanMessageBase.IdFormat.Extended, eec1.IdType);
        Assert.Same(eec1, truck.Nodes["ECM"].TxMessages["EEC1"]);
        CanSignal engineSpeed = eec1.Signals["EngineSpeed"];
        // StartBit and BitLength are ushort, hence the casts; the 24 comes from the attribute on
        // the message's Signal reference.
        Assert.Equal(new object[] { (ushort)24, (ushort)16, 0.125, "rpm", CanSignal.DataType.@uint },
            new object[] { engineSpeed.StartBit, engineSpeed.BitLength, engineSpeed.Multiplier, engineSpeed.Units, engineSpeed.ValueType });
    }

    [Fact]
    public void CanDbWriterWritesTheNetworkAsDbcText()
    {
        var net = new CanNetwork();
        var engine = new CanMessage { Name = "Engine", Id = 256, Dlc = 8 };
        engine.Signals.Add("Rpm", new CanSignal { Name = "Rpm", StartBit = 0, BitLength = 16, Multiplier = 0.5, Offset = -40, Min = -40, Max = 1000, Units = "rpm", ValueType = CanSignal.DataType.@uint });
        var diag = new CanMessage { Name = "Diag", Id = 512, Dlc = 1, IdType = CanMessageBase.IdFormat.Extended };
        diag.Signals.Add("Code", new CanSignal { Name = "Code", BitLength = 0, Multiplier = 1, Max = 1, ValueType = CanSignal.DataType.@int });
        net.Messages.Add(engine.Name, engine);
        net.Messages.Add(diag.Name, diag);
        var ecuA = new CanNode { Name = "ECU_A" };
        ecuA.TxMessages.Add(engine.Name, engine);
        var ecuB = new CanNode { Name = "ECU_B" };
        ecuB.RxMessages.Add(engine.Name, engine);
        net.Nodes.Add(ecuA.Name, ecuA);
        net.Nodes.Add(ecuB.Name, ecuB);

        string text = null;
        // Under the comma-decimal culture, the expected "(0.5,-40)" shows numbers are still
        // written with a point.
        WithDecimalComma(() => text = new CANdbWriter().GetTextData(net));

        // Vector__XXX leads the BU_ list and is written where Diag has no transmitter and Code has
        // no receiver; Diag's extended 512 appears as 2147484160; uint gives "+" and int gives
        // "-". Line endings are normalised to \n first.
        Assert.Equal("VERSION \"\"\nBS_:\nBU_: Vector__XXX ECU_A ECU_B \n\n" +
            "\nBO_ 256 Engine: 8 ECU_A\nSG_ Rpm : 0|16@1+ (0.5,-40) [-40|1000] \"rpm\" ECU_B\n" +
            "\nBO_ 2147484160 Diag: 1 Vector__XXX\nSG_ Code : 0|1@1- (1,0) [0|1] \"\" Vector__XXX\n", text.Replace("\r\n", "\n"));
    }

    /// <summary>
    /// Runs the action on a thread culture whose decimal separator is a comma.
    /// </summary>
    internal static void WithDecimalComma(Action action)
    {
        // The current culture is saved and restored in finally, so a failing assertion inside the
        // action does not leave later tests running under de-DE.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try { action(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void InterfaceDiscoveryBuildsFilterStringsForTheCanId()
    {
        // Each entry has the form "Description (*.ext)|*.ext|"; the SDF reader supplies entries
        // for both .sdf and .xml.
        string input = InterfaceDiscovery.BuildInputFilterString(CompatibilityIds.CANid);
        Assert.Contains("CANdb Database (*.dbc)|*.dbc|", input);
        Assert.Contains("CAN SDF System File (*.sdf)|*.sdf|", input);
        Assert.Contains("CAN SDF System File (*.xml)|*.xml|", input);
        // The output filter is the input filter for the same ID with "All Files (*.*)|*.*"
        // appended; with no ID the input filter also ends that way.
        Assert.Equal(input + "All Files (*.*)|*.*", InterfaceDiscovery.BuildOutputFilterString(CompatibilityIds.CANid));
        Assert.EndsWith("All Files (*.*)|*.*", InterfaceDiscovery.BuildInputFilterString());
        // For the DTC ID, building the output filter is expected to throw System.Exception.
        Assert.Throws<System.Exception>(() => InterfaceDiscovery.BuildOutputFilterString(CompatibilityIds.DTC));
    }
}
