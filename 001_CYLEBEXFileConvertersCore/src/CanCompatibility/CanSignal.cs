using System;

namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// A CAN signal. Physical value is raw times Multiplier plus Offset; for example raw 200 with
    /// 0.1 and -40 gives -20. All numeric fields start at 0, so a signal without a multiplier from
    /// its reader converts every raw value to Offset.
    /// </summary>
    public class CanSignal : CanObject
    {
        /// <summary>
        /// Specifies the manner in which a signal is interpreted
        /// </summary>
        public enum BitFormat
        {
            /// <summary>
            /// Intel, or little endian- lowest values stored in the most significant register: usually a PC-only native format
            /// </summary>
            Intel,

            /// <summary>
            /// The default Freescale ordering
            /// </summary>
            MotorolaFw,

            /// <summary>
            /// The reverse of the default Freescale ordering
            /// </summary>
            MotorolaBw
        }


        /// <summary>
        /// Identifies the different datatype representations supported by CAN signal specification
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// Unsigned integer discrete datatype
            /// </summary>
            @uint,

            /// <summary>
            /// Signed integer datatype
            /// </summary>
            @int,

            /// <summary>
            /// A floating point datatype (not available if bit length is less than 32)
            /// </summary>
            @float,

            /// <summary>
            /// A double precision floating point datatype (not available if bit length is less than 64)
            /// </summary>
            @double
        }

        /// <summary>
        /// Determines whether this signal's value is determined by the current value of the message type, or the multiplexer signal (if present)
        /// </summary>
        /// <remarks>
        /// Used in conjunction with a multiplexer definition, we can support up to 511 different signals that are "contained" with a single message.
        /// The value of 512 defines a message as being a multiplexer itself
        /// </remarks>
        public enum SignalType
        {
            /// <summary>
            /// Not a mode-dependant signal
            /// </summary>
            Standard,

            /// <summary>
            /// This is a multiplexer itself, not a member signal
            /// </summary>
            Mode,

            /// <summary>
            /// A signal whose value is determined by the state of the Multiplexer, not the other way around
            /// </summary>
            ModeDependant
        }

        double sigMultiplier;
        double sigOffset;
        double sigMin;
        /// <summary>
        /// Stored as unsigned 16 bits, so the index ranges from 0 to 65535.
        /// </summary>
        UInt16 safetyIndex;
        double sigMax;

        /// <summary>
        /// Intel is the first enum member, so an unset signal reads as Intel byte order with uint
        /// data.
        /// </summary>
        private BitFormat sigBitFormat;
        private DataType sigDataType;

        UInt16 sigBitLength;
        UInt16 sigStartBit;

        /// <summary>
        /// Only meaningful when ModeType is ModeDependant; for other types it keeps whatever value
        /// was last set.
        /// </summary>
        Int32 signalMode;
        SignalType modeType;
        /// <summary>
        /// Starts empty; other strings on the class stay null until set.
        /// </summary>
        string sigUnits = "";

    
        /// <summary>
        /// Defines a multiplier value that is used to convert the bit value of a channel to it's real number equivalent
        /// </summary>
        public double Multiplier
        {
            get { return sigMultiplier; }
            set { sigMultiplier = value; }
        }
       
        /// <summary>
        /// Defines an offset value that is added to the product of the raw value and the multiplier to get the physical value
        /// (e.g. when the binary value of the signal is negative, but the signal as a whole is expressed in unsigned terms,
        /// or the offset can be used to shift a signs actual value if not listed in the Min value.
        /// </summary>
        public double Offset 
        { 
            get { return sigOffset; }
            set{ sigOffset = value; }
        }

        /// <summary>
        /// The minimum value this specific signal can be represented as
        /// </summary>
        public double Min
        { 
            get{ return sigMin; }
            set{ sigMin = value;}
        }

        /// <summary>
        /// Relative priority of signal (in a safety sense).  Used when multiple signals are defined in a single CAN message.
        /// A higher value for this indicates that in the case of a request causing overflow (e.g. too much data being output
        /// over the sum of all signals), the signal with a higher value printed should be preferentially transmitted.
        /// </summary>
        public UInt16 SafetyIndex
        {
             get { return safetyIndex; }
             set { safetyIndex = value; }
        }

        /// <summary>
        /// The maximum value this specific signal can be represented as
        /// </summary>
        public double Max
        { 
            get { return sigMax; }
            set { sigMax = value; }
        }
        
        /// <summary>
        /// The units that make sense for this specific signal
        /// </summary>
        public string Units
        {
            get { return sigUnits; }
            set { sigUnits = value; }
        }

        /// <summary>
        /// Determines whether this signal is transmitted in Intel or Motorola byte and bit ordering
        /// </summary>
        public BitFormat BitFormatting 
        { 
            get { return sigBitFormat; } 
            set { sigBitFormat = value; } 
        }

        /// <summary>
        /// The multi or single bit length, unsigned or signed representation of this signal
        /// </summary>
        public DataType ValueType
        { 
            get { return sigDataType; } 
            set { sigDataType = value; } 
        }

        /// <summary>
        /// The size of the signal in bits
        /// </summary>
        public UInt16 BitLength
        { 
            get { return sigBitLength; } 
            set { sigBitLength = value; } 
        }

        /// <summary>
        /// The starting bit of this signal as ordered (per Intel/Motorola ordering)
        /// </summary>
        public UInt16 StartBit
        { 
            get { return sigStartBit; } 
            set { sigStartBit = value; } 
        }

        /// <summary>
        /// If this signal is dependant on the multiplexer being in a certain state, this is the mode value that must be present for this signal to apply to message
        /// </summary>
        public Int32 SignalMode 
        { 
            get { return signalMode; } 
            set { signalMode = value; } 
        }

        /// <summary>
        /// The kind of signal associated with this signal (used in tandem with SignalMode to determine which signal is "live" on a message
        /// at any given time
        /// </summary>
        public SignalType ModeType
        { 
            get { return modeType; } 
            set { modeType = value; }
        }

        /// <summary>
        /// Reference to the value table associated with this signal
        /// </summary>
        public CanSignalValueTable ValueTable { get; set; }

        /// <summary>
        /// Converts an IntelFw signals start bit to the appropriate check value
        /// </summary>
        /// <remarks>
        /// Descriptions of bit starts are handled on a per-byte basis, so a signal in the top-left most corner will have a start bit of 0,
        /// however, because individual bit description's are done on a per-byte basis, along bits will start at 7, not 0.  Therefore we
        /// convert the signal start position as part of the message validation routine to move the 0 value to the top left corner of a byte.
        /// </remarks>
        /// <param name="startBit">The un-adjusted start bit of the signal (as defined in the database)</param>
        /// <returns>The new starting bit of the signal</returns>
        public static UInt16 ConvertSignalIntelMotFw(UInt16 startBit)
        {
           
            UInt16 newBit;
            int rem;
            int rem2;
   
            // DivRem returns the byte index and puts the bit within the byte in rem2; the bit
            // index is then mirrored inside the same byte. For example, start bit 10 gives byte 1
            // and bit 2, so 8 + (7 - 2) = 13.
            rem = Math.DivRem(startBit, 8, out rem2);
            // Values always stay within the same byte and the mapping is its own inverse; for
            // example 13 maps back to 10.
            newBit = (UInt16)((rem * 8) + (7 - rem2));
           
            return newBit;
        }
       
        /// <summary>
        /// Recalculates the LSB bit order- it is difference of total bits in the messages Dlc
        /// and the current signal's order in the current message
        /// </summary>
        public static UInt16 ConvertSignalMotBw(UInt16 DLC, UInt16 startBit)
        {
             // Mirrors the bit position across the whole frame. For example, DLC 8 and start bit 0
             // give 63. A start bit at or beyond DLC * 8 gives a negative result, which wraps when
             // cast to UInt16, and DLC 0 with bit 0 gives 65535.
             return (UInt16)((DLC * 8) - startBit -1);
        }
    }
}
