using System;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// Typed wrapper that reads a LIN network through an IDataReader. The path constructor finds its
    /// reader right away and throws if none matches the extension; the parameterless constructor
    /// leaves dataReader null.
    /// </summary>
    public class LinFileReader : FileReader
    {

        /// <summary>
        /// Holds the imported locally connected network
        /// </summary>
        private LinNetwork importedNetwork;

        /// <summary>
        /// Initialise a new FileReader and prepare it for reading from the specified file
        /// </summary>
        /// <param name="inputFile"></param>
        public LinFileReader(string inputFile)
           : base(inputFile)
        {
            // Set after the base constructor runs, so the base sees the empty default until this
            // line. Must be set before GetDataReader, which uses it as the lookup key.
            compatibilityId = CompatibilityIds.LINid;
            GetDataReader();
        }


        /// <summary>
        /// Creates a LIN file reader without an input file
        /// </summary>
        public LinFileReader()
        {
            compatibilityId = CompatibilityIds.LINid;
        }

        /// <summary>
        /// A graph of all network relationships imported in (initially) from a database file
        /// </summary>
        public LinNetwork Network
        {
            get
            {
                return importedNetwork;
            }
        }

        /// <summary>
        /// Get a reader object, read the (perhaps) large network definition in from file, and store the data
        /// in memory
        /// </summary>
        /// <returns></returns>
        public LinNetwork ReadNetworkData()
        {

            ObjectItem outputObject = null;

            // Guards the null dataReader left by the parameterless constructor; reading otherwise
            // would fail with a null reference.
            if (dataReader == null)
            {
                throw new Exception("Data reader not initialised");
            }

            dataReader.ReadData(out outputObject);

            // A direct cast, so a reader returning any other ObjectItem type throws
            // InvalidCastException here, and importedNetwork keeps its old value.
            this.importedNetwork = (LinNetwork)outputObject;

            return importedNetwork;
        }
    }
}
