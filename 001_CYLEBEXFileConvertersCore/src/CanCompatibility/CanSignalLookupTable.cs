namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// A shared lookup table referenced from CanNetwork.LookupTables. Every field is a plain store
    /// with no check, so the interpolation order and extrapolation flag are only recorded here,
    /// never applied.
    /// </summary>
    public class CanSignalLookupTable : CanObject
    {

        /// <summary>
        /// The LUT's X Axis represent a set of data points of a LUT
        /// </summary>
        /// <remarks>
        /// Corresponds to the inputs (x values) of the look-up table- The memory associated with each data point corresponds to the input value of the data point.    For a 2-Axis LUT, each
        /// data point must retain a specified X-axis value in order to perform
        /// interpolation or extrapolation. 
        /// </remarks>
        private string inputAxisLabel;

        /// <summary>
        /// The LUT's Y Axis represent a set of data points of a LUT
        /// </summary>
        /// <remarks>
        /// Corresponds to the outputs (y values) of the look-up table.  The memory associated with each data point corresponds to the output value of the data point.
        /// </remarks>
        private string outputAxisLabel;

        /// <summary>
        /// The LUT's input Axis measuring units
        /// </summary>
        private string inputAxisUnits;

        /// <summary>
        /// The LUT's output Axis measuring units
        /// </summary>
        private string outputAxisUnits;

        /// <summary>
        /// A defined name for the look up table
        /// </summary>
        private string tableTitle;

        /// <summary>
        /// Determines the calculation the MCD will use if the number of input values passed is greater than the number of data-points supplied for that LUT in the database
        /// </summary>
        /// <remarks> 
        /// This can be set to 0 for zero order interpolation, 1 for first order,
        /// 2 for second order, and so-on.  Zero order interpolation-will yield the next
        /// lowest data point's output value.
        /// </remarks>
        private uint interpolationOrder;

        /// <summary>
        /// Determines whether the MCD will calculate values outside of the rectangle defined by a LUTs presented data-values (true), or clip its output (false, limit to the bounds of
        /// the rectangle).
        /// </summary>
        private bool extrapolation;

        /// <summary>
        ///-allow for user definition- start and end values are important, but so is
        ///the difference from one value to another- e.g. a 3d correction map may
        ///have values that are not linear such that the amount of change between vals
        ///is not key, rather the future state of the system....e.g. an oil corrector
        /// </summary>
        public string InputAxisLabel 
        {
            get { return inputAxisLabel; }
            set { inputAxisLabel = value; }
        }

        /// <summary>
        /// Label and unit strings default to null, unlike Name and Comment, which start empty.
        /// </summary>
        public string OutputAxisLabel 
        {
            get { return outputAxisLabel; }
            set { outputAxisLabel = value; }
        }

        public string InputAxisUnits 
        {
            get { return inputAxisUnits; }
            set { inputAxisUnits = value; }
        }

        public string OutputAxisUnits 
        {
            get { return outputAxisUnits; }
            set { outputAxisUnits = value; }
        }

        public string TableTitle 
        {
            get { return tableTitle; }
            set { tableTitle = value; }
        }

        public uint InterpolationOrder 
        {
            get { return interpolationOrder; }
            set { interpolationOrder = value; }
        }


        public bool Extrapolation 
        { 
            get { return extrapolation; } 
            set { extrapolation = value; }
        }

    }
}
