/*
 * Roots every comparator with a parameterless constructor and a few hooks: reading the class's
 * ComparatorAttribute, an optional configuration control and a configuration loader, all of which
 * do nothing by default.
 */
using System;
using Cylebex.Libraries.NetworkComparison.Comparisons;
using System.Xml.Linq;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace Cylebex.Libraries.NetworkComparison.Comparators
{
    public abstract class ComparatorBase
    {
        #region Constructors

        protected ComparatorBase()
        {
        }

        #endregion

        #region locals

        protected ComparatorAttribute ReadAttributeValues(Type t)
        {
            // Returns null when type t has no ComparatorAttribute; the attribute is not inherited,
            // so each subclass must declare its own.
            var att = (ComparatorAttribute)Attribute.GetCustomAttribute(t, typeof(ComparatorAttribute));
            return att;
        }

        public static ComparatorConfig GetConfigurationControl()
        {
            // Returning null means no configuration control is offered.
            return null;
        }

        public virtual bool LoadConfiguration(XElement data)
        {
           // The default accepts any data, null included, and reports success.
           return true;
        }
        #endregion
    }
}
