using System;
using System.Linq;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace Cylebex.Libraries.NetworkComparison
{
    /// <summary>
    /// Helpers tied to the DiffEngine singleton.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Extension method to determine if an object has been selected for scanning
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool IsSelectedObject(this ObjectItem item)
        {
            bool retVal = false;
            // An empty scan list means every item counts as selected; otherwise only listed items,
            // compared by Contains.
            if (DiffEngine.Instance.itemsToScan.Count > 0)
            {
                retVal = DiffEngine.Instance.itemsToScan.Contains(item);
            }
            else
            {
                retVal = true;
            }
            return retVal;
        }
    }
}
