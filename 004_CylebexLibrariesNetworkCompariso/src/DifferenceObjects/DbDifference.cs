/*
 * Common base for every difference, giving each one a fresh Guid, the comparator that produced it,
 * whether something was added, removed or modified, and a description that only this assembly can
 * set.
 */
using System;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators;

namespace Cylebex.Libraries.NetworkComparison.DifferenceObjects
{
    public class DbDifference
    {

        #region declarations

        private Guid      uid;

        #endregion

        public enum DifferenceTypeEnum
        {
            Added,
            Removed, 
            Modified
        }
        #region Constructors

        public DbDifference( ComparatorBase generatingComparator)
        {
            // A new Guid per instance, so two differences describing the same change still have
            // distinct Uid values.
            this.uid = Guid.NewGuid();
            this.GeneratingComparator = generatingComparator;
        }

        #endregion

        #region Instance Data (Properties etc)

        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        public string Description { get; internal set; }

        public Guid Uid
        {
            get
            {
                return this.uid;
            }
            private set
            {
                this.uid = value;
            }
        }

        /// <summary>
        /// Defaults to Added, the first member, when never set.
        /// </summary>
        public DifferenceTypeEnum DifferenceType { get; set; }
        internal string BaseSdfFile { get; set; }
        public ComparatorBase GeneratingComparator { get; set; }

        #endregion
    }
}
