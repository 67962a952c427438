using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// Maps raw unsigned signal values to labels; a negative raw value cannot be a key.
    /// </summary>
    public class CanSignalValueTable : CanObject
    {

        /// <summary>
        /// Constructor that initializes the value map
        /// </summary>
        public CanSignalValueTable()
        {
            // A key added twice throws, so each raw value can carry only one label.
            ValueMap = new Dictionary<uint, string>();
        }

        public Dictionary<uint, string> ValueMap { get; private set; }
    }
}
