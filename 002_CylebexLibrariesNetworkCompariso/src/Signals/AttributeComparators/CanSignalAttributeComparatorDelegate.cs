/*
 * Defines the signature of a per-pair signal check, which compares a base and a revised signal and
 * returns a difference.
 */
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;

namespace Cylebex.Libraries.NetworkComparison.Comparators.CanComparators.Signals.AttributeComparators
{
    public delegate CanSignalDifference ComparisonDelegate(CanSignal baseSignal, CanSignal revisedSignal);
}
