using System;

namespace CYLEBEX.FileConverters.Core.CompatibilityObjects
{
    /// <summary>
    /// Represents each item (Attributes, definitions, variables, nodes, messages, signals, etc) that is found in a database.
    /// Each conversion API can potentially support multiple database formats.  For example, the the Vector format DBC supports
    /// CAN, but CANdb++ and Indigo both support LIN.  This means that it is possible for all three databases to define a Network class
    /// that defines their own contents.  
    /// </summary>
    public class ObjectItem
    {
        /// <summary>
        /// A unique identifier assigned to this item when it is created
        /// </summary>
        public Guid UniqueIdentifier { get; set; }

        /// <summary>
        /// Creates a new ObjectItem with a unique identifier
        /// </summary>
        public ObjectItem()
        {
            // Every constructor call draws a fresh GUID, so two items built from the same source
            // data never share an identifier; converters that copy items must assign
            // UniqueIdentifier themselves to keep identity.
            UniqueIdentifier = Guid.NewGuid();
        }

    }
}
