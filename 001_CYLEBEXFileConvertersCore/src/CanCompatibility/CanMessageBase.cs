using System;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// The common identification settings shared by every kind of CAN message
    /// </summary>
    public class CanMessageBase : CanObject
    {
        /// <summary>
        /// The kind of frame a message is sent as
        /// </summary>
        public enum FrameType
        {
            /// <summary>
            /// Standard is the default for both enums, so a new message reads as an 11 bit data
            /// frame.
            /// </summary>
            Standard,
            Remote
        }

        /// <summary>
        /// Whether a message uses an 11 bit (standard) or 29 bit (extended) identifier
        /// </summary>
        public enum IdFormat
        {
            Standard,
            Extended
        }

        private IdFormat msgIdFormat;
        private FrameType msgFrameType;
        /// <summary>
        /// Held as 32 bits either way; nothing here checks that the value fits the 11 or 29 bits
        /// IdType implies.
        /// </summary>
        private UInt32 msgId;

        /// <summary>
        /// The number of data bytes in the message
        /// </summary>
        protected internal UInt16 msgDlc;

        /// <summary>
        /// The identifier format of this message
        /// </summary>
        public IdFormat IdType
        {
            get { return msgIdFormat; }
            set { msgIdFormat = value; }
        }

        /// <summary>
        /// The frame type of this message
        /// </summary>
        public FrameType MessageFrameType
        {
            get { return msgFrameType; }
            set { msgFrameType = value; }
        }

        /// <summary>
        /// The identifier of this message on the bus
        /// </summary>
        public UInt32 Id
        {
            get { return msgId; }
            set { msgId = value; }
        }

        /// <summary>
        /// The data length code of this message
        /// </summary>
        public virtual UInt16 Dlc
        {
            get { return msgDlc; }
            set { msgDlc = value; }
        }
    }
}
