using System;
using System.IO;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;


namespace CYLEBEX.FileConverters.Core.CanCompatibility
{
    /// <summary>
    /// Typed wrapper that reads a CAN network. The path constructor finds its reader right away and
    /// throws if none matches the extension; the parameterless constructor leaves dataReader null.
    /// </summary>
    public class CanFileReader : FileReader
    {

        /// <summary>
        /// Holds the imported controller area network
        /// </summary>
        CanNetwork importedNetwork;

        /// <summary>
        /// Initialise a new FileReader and prepare it for reading from the specified file
        /// </summary>
        /// <param name="inputFile"></param>
        public CanFileReader(string inputFile)
            : base(inputFile)
        {
            // Must be set before GetDataReader, which uses it as the lookup key.
            compatibilityId = CompatibilityIds.CANid;
            GetDataReader();
        }
        

        /// <summary>
        /// Creates a CAN file reader without an input file
        /// </summary>
        public CanFileReader()
        {
            compatibilityId = CompatibilityIds.CANid;
        }

        /// <summary>
        /// A graph of all network relationships imported in (initially) from a database file
        /// </summary>
        public CanNetwork Network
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
        public CanNetwork ReadNetworkData()
        {

            ObjectItem outputObject = null;

            if (dataReader == null)
            {
                throw new Exception("Data reader not initialised");
            }

            dataReader.ReadData(out outputObject);

            // A direct cast, so a reader returning any other root type throws
            // InvalidCastException.
            this.importedNetwork = (CanNetwork)outputObject;

            return importedNetwork;
        }

        protected override void GetDataReader()
        {
            // Fails when the input path is null, since GetExtension then returns null and ToLower
            // throws before the exception below can report the problem.
            dataReader = InterfaceDiscovery.GetValidDataReader(compatibilityId, inputFile);
            
            if (dataReader != null)
            {
                dataReader.FileName = inputFile;
            }

            if (dataReader == null)
            {
                // Reports only the extension, for example ".xyz", not the compatibility ID.
                throw new Exception("No compatible data reader found for " + Path.GetExtension(inputFile));
            }

        }
    }
}
