using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// Shared base for all LIN model types, adding a name and comment to the identity from
    /// ObjectItem. Both fields start null here, unlike the CAN base, which starts them empty.
    /// </summary>
    public class LinObject : ObjectItem
    {
        //The name of the item
        protected string objName;

        //A comment that describes the item
        protected string objComment;


        /// <summary>
        /// Get/set the name property for this item
        /// </summary>
        public string Name
        {
            // Returns null until a reader assigns a name, so callers using Name as a dictionary
            // key must check it first.
            get { return objName; }
            set { objName = value; }
        }

        /// <summary>
        /// Get/set the comment for this item
        /// </summary>
        public string Comment
        {
            get { return objComment; }
            set { objComment = value; }
        }
    }
}
