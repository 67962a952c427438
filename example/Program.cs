/*
 * A command-line front end: "convert IN OUT" rewrites a CAN database in the format chosen by the
 * output extension, and "compare BASE REVISED" loads both files into the shared DiffEngine,
 * enables every discovered CAN comparator, and prints the message differences (each with its
 * nested signal differences) followed by the node differences. The exit code reports the outcome:
 * the converter's own result, 1 for an unsupported conversion or an unreadable file, 0 after a
 * comparison, and 2 for any other arguments.
 */
using System;
using System.Linq;
using CYLEBEX.FileConverters;
using CYLEBEX.FileConverters.Core;
using Cylebex.Libraries.NetworkComparison;
using Cylebex.Libraries.NetworkComparison.Comparators;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators;
using Cylebex.Libraries.NetworkComparison.Comparisons.CanComparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;

/// <summary>
/// Converts a CAN database, or compares two, through the libraries' public calls.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "convert")
        {
            int result;
            try
            {
                // The FileConverter constructor throws NoConversionExistsException when no reader
                // or writer matches the extensions, so the catch guards construction as well as
                // DoConversion.
                result = new FileConverter(args[1], args[2], CompatibilityIds.CANid).DoConversion();
            }
            catch (FileConverter.NoConversionExistsException e)
            {
                Console.WriteLine("There is no conversion from " + e.SourceExtension + " to " + e.DestinationExtension);
                return 1;
            }
            Console.WriteLine("Conversion of " + args[1] + " to " + args[2] + " returned " + result);
            return result;
        }
        if (args.Length == 3 && args[0] == "compare")
        {
            DiffEngine engine = DiffEngine.Instance;
            engine.Initialise(args[1], args[2], CompatibilityIdsEnum.CAN);
            // A null network means that file could not be read; the base is checked first, so when
            // both fail only the base is named.
            if (engine.BaseNetwork == null || engine.RevisedNetwork == null)
            {
                Console.WriteLine("Could not read " + (engine.BaseNetwork == null ? args[1] : args[2]));
                return 1;
            }
            // Discovery returns the comparator types derived from these four bases, one for each
            // of the node, message, signal and signal attribute levels.
            var comparatorBases = new[] { typeof(CanNodeComparatorBase), typeof(CanMessageComparatorBase), typeof(CanSignalComparatorBase), typeof(CanSignalAttributeComparatorBase) };
            engine.SetEnabledComparators(ComparatorDiscovery.Instance.GetComparatorTypes(comparatorBases).ToList());

            Console.WriteLine("Message differences:");
            // Without arguments the run starts at message level; signal differences are not
            // top-level entries but hang off the CanMessageDifference of their message.
            foreach (var difference in engine.GenerateDifferences())
            {
                Console.WriteLine("  " + difference);
                var messageDifference = difference as CanMessageDifference;
                if (messageDifference != null)
                {
                    foreach (var signalDifference in messageDifference.SignalDifferences)
                    {
                        Console.WriteLine("    " + signalDifference);
                    }
                }
            }
            Console.WriteLine("Node differences:");
            // Node comparators run at level 1, below the default start, so they are started here
            // with the node collections of both networks.
            foreach (var difference in engine.GenerateDifferences(1, engine.BaseNetwork.Nodes.Values, engine.RevisedNetwork.Nodes.Values))
            {
                Console.WriteLine("  " + difference);
            }
            return 0;
        }
        Console.WriteLine("usage: CylebexExample convert IN OUT | compare BASE REVISED");
        return 2;
    }
}
