namespace CYLEBEX.FileConverters.Core
{
    #region Using directives
    using System;
    using System.IO;
    #endregion

    /// <summary>
    /// Base for typed readers that hold the input path and the IDataReader found for it.
    /// compatibilityId starts empty and is set by subclasses after this constructor runs.
    /// </summary>
    public class FileReader
    {
        /// <summary>
        /// The path and filename of the file from which to import data
        /// </summary>
        protected string inputFile;

        /// <summary>
        /// The logic required to extract data from a formatted file
        /// </summary>
        protected IDataReader dataReader;

        /// <summary>
        /// The ID that can be used to determine if this device has the capability to convert data for a specific physical media
        /// </summary>
        protected string compatibilityId = "";
        
        /// <summary>
        /// Initialise a new FileReader and prepare it for reading from the specified file
        /// </summary>
        /// <param name="filename"></param>
        public FileReader(string filename)
            : this()
        {
            // Chains to the parameterless constructor first, so dataReader is null before the path
            // is stored.
            inputFile = filename;
        }

        /// <summary>
        /// Creates an implicit FileReader (one without a valid input file at construction time)
        /// </summary>
        public FileReader()
        {
            dataReader = null;
        }

        /// <summary>
        /// The input file path
        /// </summary>
        public string InputFilePath
        {
            get { return inputFile; }
            set { inputFile = value; }
        }

        /// <summary>
        /// From the file extension, obtains an IDataReader that can read in data formatted as the file
        /// indicates it is
        /// </summary>
        protected virtual void GetDataReader()
        {
            dataReader = InterfaceDiscovery.GetValidDataReader(compatibilityId, inputFile);
            if (dataReader == null)
            {
                throw new Exception("No compatible data reader found for " + Path.GetExtension(inputFile));
            }
            dataReader.FileName = inputFile;
        }
    }
}
