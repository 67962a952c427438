namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// A node that is responsible for consuming data transmitted over a LIN bus, and publishing data that
    /// can be consumed by other nodes on the network
    /// </summary>
    public class LinSlaveNode : LinNode
    {

        /// <summary>
        /// The protocol version supported by this slave node
        /// </summary>
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// The node address for diagnostics- used to select this particular ECU for diagnostic purposes
        /// </summary>
        public int NAD { get; set; }

        /// <summary>
        /// This is the amount of time (in seconds) that a master request node will wait for a slave response before requesting that the slavenode repeat the data
        /// </summary>
        public float P2Min { get; set; }

        /// <summary>
        /// The maximum amount of time that can elapse witout communication between slave and master- a diagnostic message from master also resets this timer
        /// </summary>
        public float STMin { get; set; }

        /// <summary>
        /// The unique per-network ID of the supplier of this particular ECU
        /// </summary>
        public int SupplierId { get; set; }

        /// <summary>
        /// The unique per-network ID associated with this particular ECU
        /// </summary>
        public int FunctionId { get; set; }
        
        /// <summary>
        /// A product-line-specific identifier usually used for cases where a 
        /// supplier and function id are not unique enough on their own
        /// </summary>
        public int Variant { get; set; }
    }
}
