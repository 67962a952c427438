using System;
using System.IO;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// Contains logic required to convert arbitrary data between formats.  The only requirements are that there are suitable
    /// readers and writers for both source and destination formats available (see documentation on the InterfaceDiscovery class for how
    /// to write a new reader or writer)
    /// </summary>
    public class FileConverter
    {
        /// <summary>
        /// The discovered reader that parses the data format supplied by the input file
        /// </summary>
        private IDataReader selectedDataReader;

        /// <summary>
        /// The discovered writer that writes data back out to file in the format specified in the output file
        /// </summary>
        private IDataWriter selectedDataWriter;

        /// <summary>
        /// Holds the value for the input file specified at construction time (if any)
        /// </summary>
        private string inputFile;

        /// <summary>
        /// Holds the value for the output file specified at construction time (if any)
        /// </summary>
        private string outputFile;

        /// <summary>
        /// When providing an explicit input and output path (not using the wizard), this is the full path to the input data file
        /// that should be used for data conversion
        /// </summary>
        public string InputFilePath { get { return inputFile; } set { inputFile = value; } }

        /// <summary>
        /// When providing an explicit input and output path (not using the wizard), this is the full path to the file that
        /// the output data of a conversion should be stored to
        /// </summary>
        public string OutputFilePath { get { return outputFile; } set { outputFile = value; } }
        

        /// <summary>
        /// Creates a CompatibilityConverter with an explicit Reader and Writer type
        /// </summary>
        /// <param name="inputReader"></param>
        /// <param name="outputWriter"></param>
        public FileConverter(IDataReader inputReader, IDataWriter outputWriter)
            : this()
        {
            // The reader and writer passed in are used as they are, with no FileName set;
            // DoConversion later sets the names from inputFile and outputFile, which this
            // constructor leaves null.
            selectedDataReader = inputReader;
            selectedDataWriter = outputWriter;
            // Throws NoConversionExistsException from the constructor if either one is null or
            // their IDs differ, so no instance exists for a bad pair.
            VerifyDataConversion();
        }

        /// <summary>
        /// Create a CompatibilityConverter with an explicit input and output file, and specify the compatibility type
        /// so that a reader and writer capable of converting the specified compatibility type can be located automatically
        /// </summary>
        /// <param name="inputFile">A full path to the input data</param>
        /// <param name="outputFile">A full path for the destination file</param>
        /// <param name="compatibilityId">The compatibility ID of the hardware or media</param>
        public FileConverter(string inputFile, string outputFile, string compatibilityId)
            : this()
        {
            this.inputFile = inputFile;
            this.outputFile = outputFile;
            // Looked up by extension in the shared tables, so the instances returned are shared
            // with every other caller until ResetState replaces them.
            IDataReader proposedReader = InterfaceDiscovery.GetValidDataReader(compatibilityId, inputFile);
            IDataWriter proposedWriter = InterfaceDiscovery.GetValidDataWriter(compatibilityId, outputFile);

            selectedDataReader = proposedReader;
            selectedDataWriter = proposedWriter;

            // Either value may be null here; VerifyDataConversion below turns a null into
            // NoConversionExistsException.
            if (selectedDataReader != null )
            {
            selectedDataReader.FileName = inputFile;
            }
            if(selectedDataWriter !=null )
            {
            selectedDataWriter.FileName = outputFile;
            }

            VerifyDataConversion();
        }
        /// <summary>
        /// Static constructor ensures that the conversion API discovers available data readers the first
        /// time this class is referenced
        /// </summary>
        static FileConverter()
        {
            // Runs once per process before the first use of this class; the isInitialised flag
            // makes this and the instance call below no-ops after the first scan.
            InterfaceDiscovery.InitialiseAvailableConverters();
        }
        /// <summary>
        /// Initialises attributes that are of continued used during an instances lifetime
        /// </summary>
        private FileConverter()
        {
            // Cheap after the first call, because the scan is skipped once isInitialised is set.
            InterfaceDiscovery.InitialiseAvailableConverters();
        }

        /// <summary>
        /// Determines whether a conversion of data can be successfully read from one format, and successfully written to another format
        /// </summary>
        private void VerifyDataConversion()
        {
            
            /* Verify we have a suitable reader */
            if (selectedDataReader == null)
            {
                // With inputFile null, as after the reader/writer constructor, GetExtension
                // returns null, so the exception carries null extensions.
                throw new NoConversionExistsException(Path.GetExtension(inputFile), Path.GetExtension(outputFile));
            }
            
            /* Verify there is a suitable output format writer */
            if (selectedDataWriter == null)
            {
                throw new NoConversionExistsException(Path.GetExtension(inputFile), Path.GetExtension(outputFile));
            }

            /* Verify that the two instances are really dealing with the same compatibility ID (protocol-wise) */
            if (selectedDataWriter.CompatibilityId != selectedDataReader.CompatibilityId)
            {
                throw new NoConversionExistsException(Path.GetExtension(inputFile),Path.GetExtension(outputFile), "Data readers were found but they had different CompatibilityIds");
            }
        }

        /// <summary>
        /// Verifies that the reader and writer instance provided can successfully convert data from one format to another (with no loss of data)
        /// </summary>
        /// <param name="proposedReader">The data reader to use</param>
        /// <param name="proposedWriter">The data writer to use</param>
        private void VerifyDataConversion(IDataReader proposedReader, IDataWriter proposedWriter)
        {
            selectedDataReader = proposedReader;
            selectedDataWriter = proposedWriter;
            
            VerifyDataConversion();
        }

        /// <summary>
        /// Takes the data in an input stream (originating from a Reader objet), and pipes it to the 
        /// output stream that is the responsibility of the selected Writer object
        /// </summary>
        /// <returns>An integer indicating the result of the operation (0 = success, -1 = failure)</returns>
        public int DoConversion()
        {
            int returnCode = 0;
            try
            {
                // Repeated here because the fields may have been changed through
                // VerifyDataConversion(reader, writer) since construction.
                VerifyDataConversion();
                
                ObjectItem rootObject = null;

                selectedDataReader.FileName = inputFile;
                // The reader decides what rootObject becomes; it is passed to the writer without
                // any check, so a null root reaches WriteData unchanged.
                selectedDataReader.ReadData(out rootObject);

                selectedDataWriter.FileName = outputFile;
                selectedDataWriter.WriteData(rootObject);

            }
            catch (NoConversionExistsException)
            {
                // Only the no-conversion case maps to -1; any other exception from reading or
                // writing escapes to the caller after the finally block runs.
                return -1;
            }
            finally
            {
                // Runs on success and failure alike, replacing every shared reader and writer with
                // a new instance, so state left by this conversion cannot reach the next one. The
                // instances held by this converter are not part of the tables afterwards.
                InterfaceDiscovery.ResetState();
            }
            return returnCode;

        }

        /// <summary>
        /// Wraps data conversion errors encountered by DoConversion- if it throws this, there are no readers or
        /// writers either installed, or able to be installed given current source and data formats
        /// </summary>
        public class NoConversionExistsException : Exception
        {
            string sourceType;
            string destinationType;

            /// <summary>
            /// Null unless the three-argument constructor was used.
            /// </summary>
            public string AdditionalInformation
            {
                get { return additionalError; }
            }

            public string SourceExtension
            {
                get { return sourceType; }
            }

            public string DestinationExtension
            {
                get { return destinationType; }
            }

            string additionalError;

            /// <summary>
            /// Exception encountered when we try to convert data from one type of file to another
            /// </summary>
            /// <param name="sourceExt">The file extension that was read</param>
            /// <param name="destinationExt">The desired file extension to output as</param>
            public NoConversionExistsException(string sourceExt, string destinationExt)
                : base()
            {
                sourceType = sourceExt;
                destinationType = destinationExt;
            }

            /// <summary>
            /// Exception encountered when we cannot convert between official (database) formats- this could be because of version issues, or a lack of compatibility in general
            /// </summary>
            /// <param name="sourceExt">The file extension that was read</param>
            /// <param name="destinationExt">The desired file extension to output as</param>
            /// <param name="additionalInfo">A more detailed explanation of why the NoConversion exception was raised </param>
            public NoConversionExistsException(string sourceExt, string destinationExt, string additionalInfo)
                : this(sourceExt, destinationExt)
            {
                additionalError = additionalInfo;
            }
        }
    }
}
