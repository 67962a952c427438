/*
 * Checks DiffEngine comparisons of two small DBC networks: the message, signal and node
 * differences and their wording, the null result for an unreadable base file, switching every
 * comparator off, rename detection for nodes and multiplexed signals, and exporter creation
 * through DiffExporterDiscovery. DiffEngine.Instance is one object shared by all tests, so each
 * test goes through Compare, which resets it before loading new files. Difference texts are sorted
 * ordinally before comparison, so no test depends on the order in which differences are produced.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CYLEBEX.FileConverters;
using Cylebex.Libraries.NetworkComparison;
using Cylebex.Libraries.NetworkComparison.Comparators;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators;
using Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using Cylebex.Libraries.NetworkComparison.Exporters;
using Xunit;

public class ComparisonTests
{
    /// <summary>
    /// Against RevisedDbc, Engine loses Gone and Rpm's maximum rises from 8000 to 9000, Brake's DLC
    /// goes from 2 to 4, Old (768) disappears and New (1024) appears, while the node names stay the
    /// same.
    /// </summary>
    const string BaseDbc = @"BU_: ECU_A ECU_B

BO_ 256 Engine: 8 ECU_A
 SG_ Rpm : 0|16@1+ (1,0) [0|8000] ""rpm"" ECU_B
 SG_ Gone : 16|8@1+ (1,0) [0|255] """" ECU_B

BO_ 512 Brake: 2 ECU_A
 SG_ Pressure : 0|8@1+ (1,0) [0|100] ""bar"" ECU_B

BO_ 768 Old: 1 ECU_B
 SG_ Flag : 0|1@1+ (1,0) [0|1] """" ECU_A
";

    const string RevisedDbc = @"BU_: ECU_A ECU_B

BO_ 256 Engine: 8 ECU_A
 SG_ Rpm : 0|16@1+ (1,0) [0|9000] ""rpm"" ECU_B

BO_ 512 Brake: 4 ECU_A
 SG_ Pressure : 0|8@1+ (1,0) [0|100] ""bar"" ECU_B

BO_ 1024 New: 1 ECU_B
 SG_ Other : 0|2@1+ (1,0) [0|3] """" ECU_A
";

    /// <summary>
    /// Loads the two files into the engine with every comparator that discovery finds enabled.
    /// </summary>
    static DiffEngine Compare(string baseText, string revisedText)
    {
        DiffEngine engine = DiffEngine.Instance;
        // Reset clears whatever a previous test left in the singleton before Initialise loads the
        // new pair.
        engine.Reset();
        engine.Initialise(TestFiles.Write("base.dbc", baseText), TestFiles.Write("revised.dbc", revisedText), CompatibilityIdsEnum.CAN);
        engine.SetEnabledComparators(ComparatorDiscovery.Instance.GetComparatorTypes(new[] {
            typeof(CanNodeComparatorBase), typeof(CanMessageComparatorBase), typeof(CanSignalComparatorBase), typeof(CanSignalAttributeComparatorBase) }).ToList());
        return engine;
    }

    [Fact]
    public void DiffEngineReportsMessageAndNodeDifferences()
    {
        DiffEngine engine = Compare(BaseDbc, RevisedDbc);

        DiffCollection messages = engine.GenerateDifferences();
        // Engine appears only as a single "signals were modified" entry; the individual signal
        // differences are not in this list.
        Assert.Equal(new[] {
            "Message \"Brake\" had its DLC changed from 2 to 4",
            "The message \"New\" was added to the revised network",
            "The message \"Old\" was deleted in the revised network",
            "The signals in \"Engine\" were modified" }, messages.Select(d => d.ToString()).OrderBy(s => s, StringComparer.Ordinal));
        // The collection's ToString is expected to put each difference's text on its own line, in
        // enumeration order.
        Assert.Equal(messages.Select(d => d.ToString()), messages.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        var signals = messages.OfType<CanMessageDifference>().Single(d => d.MessageDifferenceType == CanMessageDifference.MessageModifiedTypeEnum.SignalsChanged).SignalDifferences;
        Assert.Equal(new[] {
            "The maxiumum value of signal \"Rpm\" in message \"Engine\" was changed from 8000 to 9000",
            "The signal \"Gone\" in message \"Engine\" was deleted" }, signals.Select(d => d.ToString()).OrderBy(s => s, StringComparer.Ordinal));

        // All four transmit and receive entries are expected, even though both nodes keep their
        // names.
        DiffCollection nodes = engine.GenerateDifferences(1, engine.BaseNetwork.Nodes.Values, engine.RevisedNetwork.Nodes.Values);
        Assert.Equal(new[] {
            "The received messages from node \"ECU_A\" were modified",
            "The received messages from node \"ECU_B\" were modified",
            "The transmitted messages from node \"ECU_A\" were modified",
            "The transmitted messages from node \"ECU_B\" were modified" }, nodes.Select(d => d.ToString()).OrderBy(s => s, StringComparer.Ordinal));

        engine.Reset();
        // A base file with a .txt extension is expected to make GenerateDifferences return null
        // rather than an empty collection.
        engine.Initialise(TestFiles.Write("notes.txt", BaseDbc), TestFiles.Write("revised.dbc", RevisedDbc), CompatibilityIdsEnum.CAN);
        Assert.Null(engine.GenerateDifferences());
    }

    [Fact]
    public void NullTurnsEveryComparatorOff()
    {
        DiffEngine engine = Compare(BaseDbc, RevisedDbc);
        // Passing null turns every comparator off; the result is still an empty collection, not
        // null, so reading Count is valid.
        engine.SetEnabledComparators(null);

        Assert.Equal(0, engine.GenerateDifferences().Count);
    }

    [Fact]
    public void NodeWithTheSameTransmittedMessagesIsReportedAsRenamed()
    {
        // Both nodes are renamed. ECU_A transmits Engine and Brake in both files and is reported
        // as renamed to ECU_C; ECU_B's transmitted message differs (Old against New), and the test
        // expects no entry at all for it.
        DiffEngine engine = Compare(BaseDbc, RevisedDbc.Replace("ECU_A", "ECU_C").Replace("ECU_B", "ECU_D"));

        DiffCollection nodes = engine.GenerateDifferences(1, engine.BaseNetwork.Nodes.Values, engine.RevisedNetwork.Nodes.Values);
        Assert.Equal(new[] { "Node \"ECU_A\" was renamed to \"ECU_C\"" }, nodes.Select(d => d.ToString()));
    }

    [Fact]
    public void SignalsThatAreStillThereAreNotReportedAsRenamed()
    {
        // ActualGear and TargetGear occupy the same bits 8..11 and differ only in their
        // multiplexor values, m0 and m1.
        const string Multiplexed = @"BU_: TCM ECM

BO_ 1092 GearInfo: 4 TCM
 SG_ GearMux M : 0|2@1+ (1,0) [0|3] """" ECM
 SG_ ActualGear m0 : 8|4@1+ (1,0) [0|8] """" ECM
 SG_ TargetGear m1 : 8|4@1+ (1,0) [0|8] """" ECM
";
        DiffEngine engine = Compare(Multiplexed, Multiplexed);
        // Identical files must give no differences at message or node level, so neither
        // multiplexed signal may be taken for a rename of the other.
        Assert.Empty(engine.GenerateDifferences());
        Assert.Empty(engine.GenerateDifferences(1, engine.BaseNetwork.Nodes.Values, engine.RevisedNetwork.Nodes.Values));

        engine = Compare(Multiplexed, Multiplexed.Replace("TargetGear", "SelectedGear"));
        // Renaming only TargetGear is expected to give exactly one rename entry, not a deletion
        // plus an addition.
        var signals = engine.GenerateDifferences().OfType<CanMessageDifference>().Single().SignalDifferences;
        Assert.Equal(new[] { "The signal \"TargetGear\" in message \"GearInfo\" was renamed to \"SelectedGear\"" }, signals.Select(d => d.ToString()));
    }

    [Fact]
    public void InitialiseExporterCreatesTheExporterType()
    {
        Assert.IsType<TextExporter>(DiffExporterDiscovery.Instance.InitialiseExporter(typeof(TextExporter)));
    }

    /// <summary>
    /// A caller's exporter plug-in.
    /// </summary>
    [DiffExporter("Text")]
    public class TextExporter : IDiffExporterBase
    {
        /// <summary>
        /// These members do nothing; the test checks only that InitialiseExporter returns an
        /// instance of this type.
        /// </summary>
        public void LaunchConfigScreen() { }
        public XElement GetConfiguration() { return new XElement("Text"); }
        public bool LoadConfiguration() { return true; }
        public void DoExport(DiffCollection differences) { }
    }
}
