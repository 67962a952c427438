using System;

namespace Cylebex.Libraries.NetworkComparison.Comparators
{
    /// <summary>
    /// Only one attribute per class, and it is not inherited, so each derived comparator must
    /// declare its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
    public class ComparatorAttribute : Attribute
    {
        #region public properties

        public string Name { get; private set; }

        public string Description { get; set; }

        public CYLEBEX.FileConverters.CompatibilityIdsEnum NetworkCompatibility { get; private set; }

        public string Category { get; set; }
        
        public int ComparatorLevel { get; set; }

        /// <summary>
        /// When initialising the Comparator it is sometimes necessary to provide constructor parameters to it.
        /// When the attribute is created provide a collection of types that may be passed into the constructor signature
        /// </summary>
        /// <remarks>
        /// Only use standard primitive types, basically if you could use them in a constructor that is all that is needed
        /// </remarks>
        public  Type[] ConcernedTypes { get; set; }
        
        
        #endregion

        #region constructors

        /// <summary>
        /// Defaults: level 1 and no concerned types, so ConcernedTypes is never null unless set
        /// later.
        /// </summary>
        public ComparatorAttribute(string comparatorName, CYLEBEX.FileConverters.CompatibilityIdsEnum networkCompatibility)
        {
            this.ComparatorLevel = 1;
            this.Name = comparatorName;
            this.NetworkCompatibility = networkCompatibility;
            this.ConcernedTypes = Type.EmptyTypes;
        }
        #endregion
    }
}
