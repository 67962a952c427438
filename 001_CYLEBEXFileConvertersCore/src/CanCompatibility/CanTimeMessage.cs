using System;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// Describes a message received from CANoe CPR logging files
    /// </summary>
    public class CanTimeMessage : CanMessageBase
    {
        /// <summary>
        /// Represents the direction that a message was communicated
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// The local channel transmitted this message to the bus
            /// </summary>
            Transmit,

            /// <summary>
            /// The local channel received this message from the bus
            /// </summary>
            Receive
        }
    
        /// <summary>
        /// The physical channel this message was seen on (e.g. 1 for CAN1)
        /// </summary>
        public byte Channel;

        /// <summary>
        /// Number of milliseconds since start of data collection
        /// </summary>
        public UInt64 Timestamp;

        /// <summary>
        /// All attributes that make up the data payload of the CAN message
        /// </summary>
        public byte[] dataBytes;


        /// <summary>
        /// Whether this was a message that we ourselves transmitted, or received
        /// </summary>
        public Direction MessageDirection;


        /// <summary>
        /// A setter that modifies the Dlc value and redefines the size  of the 
        /// dataBytes array- we must redefine the length of this array to be the appropriate length
        /// to make working with CanMessageType subclasses easier
        /// </summary>
        override public UInt16 Dlc
        {
            get
            {
                return this.msgDlc;
            }
            // Setting Dlc always creates a new zeroed array, even for an unchanged value, so
            // payload bytes must be written after Dlc is set. For example, Dlc 8 gives an 8-byte
            // buffer.
            set
            {
                this.msgDlc = value;
                dataBytes = new byte[value];

            }
        }
    }
}
