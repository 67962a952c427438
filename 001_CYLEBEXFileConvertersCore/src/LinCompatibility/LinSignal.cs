using System;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// A LIN signal whose physical value is the raw value times Multiplier plus Offset; for example
    /// raw 100 with Multiplier 0.5 and Offset -10 gives 40.
    /// </summary>
    public class LinSignal  : LinObject
    {

        /// <summary>
        /// The primary sinal type definitions supported by LIN
        /// </summary>
        public enum SignalTypesEnum
        {
            /// <summary>
            /// Explicit values keep the numbers stable if members are reordered; Scalar, 0, is the
            /// default.
            /// </summary>
            Scalar = 0,
            ByteArray = 1,
        };

        /// <summary>
        /// The datatype contained therein a multi-byte signal definition
        /// </summary>
        public enum DataTypesEnum
        {
            /// <summary>
            /// ASCII is 0, so a new signal reads as ASCII until a reader sets DataType.
            /// </summary>
            ASCII = 0,
            BCD =1,
            INT = 2,
        };

        /// <summary>
        /// A parameter that can be used to convert the transmitted value of the signal to a relevant engineering value
        /// This value should be multiplied by the received binary value to yield the actual signal value
        /// </summary>
        public float Multiplier { get; set; }

        /// <summary>
        /// A value that can be added to the product of the signal multiplier and raw signal value to calculate the true signal value
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// The lowest possible signal value for this channel on the network
        /// </summary>
        public float Min { get; set; }

        /// <summary>
        /// The highest possible signal value for this channel on the network
        /// </summary>
        public float Max { get; set; }

        /// <summary>
        /// Units that the signal is represented in (engineering units)
        /// </summary>
        public String Units { get; set; }

        /// <summary>
        /// A safety rating of this particular signal- the higher the number, the more 
        /// critical this signal is to normal operation of the vehicle from a driver safety perspective
        /// </summary>
        public int SafetyIndex { get; set; }

        /// <summary>
        /// Whether this signal is valid when a network timeout has occurred
        /// </summary>
        public bool ValidTimeout { get; set; }

        /// <summary>
        /// The data type that comprises this signal definition
        /// </summary>
        public DataTypesEnum DataType { get; set; }

        /// <summary>
        /// The type of signal being represented
        /// </summary>
        public SignalTypesEnum LinSignalType { get; set; }

        /// <summary>
        /// The length of the signal
        /// </summary>
        public int SignalLength { get; set; }

        /// <summary>
        /// The value that represents the signal at ignition on
        /// </summary>
        public int InitialValue { get; set; }
    }
}
