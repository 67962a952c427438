namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// The single master node; TimeBase and NodeJitter are plain floats with no range check.
    /// </summary>
    public class LinMasterNode : LinNode
    {
        /// <summary>
        /// Represents the smallest possible increment that the master node can use to measure time on a LIN network
        /// </summary>
        public float TimeBase { get; set; }

        /// <summary>
        /// Defines the difference between the longest time a node will take to transmit, minus the shortest time it will take (in seconds)
        /// </summary>
        public float NodeJitter { get; set; }


    }
}
