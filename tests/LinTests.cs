/*
 * Reads a LIN network from SDF text through LinFileReader under a comma-decimal culture and checks
 * the network, master and slave nodes, messages, signals and comments, then checks that a .dbc
 * path is refused. Messages refer to their signals through idref values, and the assertions expect
 * the resulting dictionaries to keep file order.
 */
using System;
using System.Linq;
using CYLEBEX.FileConverters.Core.LinCompatibility;
using Xunit;

public class LinTests
{
    [Fact]
    public void LinSdfIsReadThroughLinFileReader()
    {
        LinNetwork net = null;
        // In de-DE the point is a group separator, so a culture-based parse of "2.1" and "19.2"
        // would not give 2.1 and 19.2; the expected floats show a fixed point separator is used.
        ConversionTests.WithDecimalComma(() => net = new LinFileReader(TestFiles.Write("body.sdf", @"<System xmlns:ne=""urn:network"" xmlns:no=""urn:node"" xmlns:me=""urn:message"" xmlns:si=""urn:signal"">
  <ne:Networks><Network id=""0""><LIN><Name>BodyLin</Name><ProtocolVersion>2.1</ProtocolVersion><BitRate>19.2</BitRate></LIN></Network></ne:Networks>
  <no:Nodes>
    <Node id=""1""><LIN><Name>Master</Name><LINMaster><TimeBase>5</TimeBase></LINMaster></LIN></Node>
    <Node id=""2""><LIN><Name>Door</Name><LINSlave><NAD>3</NAD></LINSlave></LIN></Node>
    <Node id=""3""><LIN><Name>Seat</Name><LINSlave><NAD>4</NAD></LINSlave></LIN></Node>
    <Node id=""4""><LIN><Name>Gateway</Name></LIN></Node>
  </no:Nodes>
  <me:Messages>
    <Message id=""10""><LIN><Name>DoorStatus</Name><Comment>Door state</Comment><Signals><Signal idref=""20"" /><Signal idref=""21"" /></Signals></LIN></Message>
    <Message id=""11""><LIN><Name>SeatStatus</Name><Signals><Signal idref=""22"" /><Signal idref=""23"" /></Signals></LIN></Message>
  </me:Messages>
  <si:Signals>
    <Signal id=""20""><LIN><Name>Open</Name><Comment>Latch open</Comment></LIN></Signal>
    <Signal id=""21""><LIN><Name>Locked</Name></LIN></Signal>
    <Signal id=""22""><LIN><Name>Position</Name></LIN></Signal>
    <Signal id=""23""><LIN><Name>Heating</Name></LIN></Signal>
  </si:Signals>
</System>")).ReadNetworkData());

        Assert.Equal("BodyLin", net.Name);
        Assert.Equal(2.1f, net.LinVersion);
        Assert.Equal(19.2f, net.BitRate);
        Assert.Equal(5f, net.MasterNode.TimeBase);
        Assert.Equal(4, net.SlaveNodes["Seat"].NAD);
        // Only nodes with a LINSlave element become slaves, in file order; Gateway has neither
        // master nor slave data and is expected to be absent.
        Assert.Equal(new[] { "Door", "Seat" }, net.SlaveNodes.Keys.ToArray());
        Assert.Equal("Door state", net.Messages["DoorStatus"].Comment);
        Assert.Equal("Latch open", net.Messages["DoorStatus"].Signals["Open"].Comment);
        Assert.Equal(new[] { "Open", "Locked" }, net.Messages["DoorStatus"].Signals.Keys.ToArray());
        Assert.Equal(new[] { "Position", "Heating" }, net.Messages["SeatStatus"].Signals.Keys.ToArray());

        // The reader is chosen by file extension in the constructor, so a .dbc path fails there,
        // with a message naming the extension.
        var error = Assert.Throws<Exception>(() => new LinFileReader("net.dbc"));
        Assert.Equal("No compatible data reader found for .dbc", error.Message);
    }
}
