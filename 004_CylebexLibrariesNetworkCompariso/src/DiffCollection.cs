/*
 * Holds the differences from a comparison in a list that is copied from the input sequence at
 * construction, then offers indexing, a count, enumeration and a text dump; only code in this
 * assembly can build one or append to it.
 */
using System.Collections.Generic;
using System.Text;
using Cylebex.Libraries.NetworkComparison.DifferenceObjects;

namespace Cylebex.Libraries.NetworkComparison
{
    public class DiffCollection : IEnumerable<DbDifference>
    {
        List<DbDifference> diffList;

        internal DiffCollection(IEnumerable<DbDifference> differences)
        {
            // Copying enumerates the source once, so a lazy sequence of comparator results runs
            // here and not again on each later enumeration.
            this.diffList = new List<DbDifference>(differences);
        }

        internal void AddNewDifference(DbDifference diff)
        {
            this.diffList.Add(diff);
        }

        public DbDifference this[int i]
        {
            get
            {
                // An index outside 0 to Count - 1 throws from the list.
                return this.diffList[i];
            }
        }

        public int Count
        {
            get
            {
                return this.diffList.Count;
            }
        }

        /// <summary>
        /// One line per difference, with that difference's own text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            foreach (var item in this.diffList)
            {
                s.AppendLine(item.ToString());
            }
            return s.ToString();
        }
   

        #region IEnumerable<DbDifference> Members

        public IEnumerator<DbDifference> GetEnumerator()
        {
            // The enumerator comes straight from the list, so calling AddNewDifference while
            // enumerating makes the next MoveNext throw.
            return this.diffList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.diffList.GetEnumerator();
        }

        #endregion
    }
}
