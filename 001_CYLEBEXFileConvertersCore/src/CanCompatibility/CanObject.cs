using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// Shared base for all CAN model types. Unlike LinObject, name and comment start as empty
    /// strings, so writers can concatenate them without a null check.
    /// </summary>
    public class CanObject : ObjectItem
    {
        /// <summary>
        /// Get/set the name property for this item
        /// </summary>
        public string Name
        {
            get { return objName; }
            set { objName = value; }
        }

        /// <summary>
        /// Get/set the comment property for this item
        /// </summary>
        public string Comment
        {
            get { return objComment; }
            set { objComment = value; }
        }

        /// <summary>
        /// Initialised to empty so a CAN item without a name still reads back as a non-null string.
        /// </summary>
        protected string objName = "";

        protected string objComment = "";

    }
}
