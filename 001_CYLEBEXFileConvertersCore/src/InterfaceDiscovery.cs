namespace CYLEBEX.FileConverters.Core
{
    #region Using directives
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Reflection;
    using System.IO;
    #endregion
    /// <summary>
    /// A class that allows us to automatically discover which data readers and writers we have at our disposal for any 
    /// given connection media.  A discovery interface such as this generally allows us to leave it to a component library
    /// to add support for a (possibly not-yet-standardised) bus, protocol or diagnostic standard.
    /// </summary>
    /// <remarks>
    /// Each component library added to the converter must implement the IDataReader or IDataWriter interface (defined outside
    /// this class as part of our data conversion API.  Each component class must also have a valid CompatibilityId property.
    /// If the file extensions for all data that the reader or writer component is compatible with are supplied, the conversion API
    /// will do the rest.
    /// </remarks>
    public class InterfaceDiscovery
    {
       
        /// <summary>
        /// We implement into our converter multiple protocols, the dictionary keeps track of all protocols, and keeps track in another dictionary
        /// all the input file's supported by that protocol
        /// </summary>
        private static Dictionary <String, Dictionary<String, IDataReader>> dataReaders;

        /// <summary>
        /// We implement into our converter multiple protocols, the dictionary keeps track of all protocols, and keeps track in another dictionary
        /// all the input file's supported by that protocol
        /// </summary>
        private static Dictionary<String, Dictionary<String, IDataWriter>> dataWriters;

        /// <summary>
        /// A gloable reference that lets us know whether we have already searched for and discovered available conversion components
        /// </summary>
        static bool isInitialised;

        /// <summary>
        /// Static constructor initialises all attributes to default values and immediately searches
        /// for available converters
        /// </summary>
        static InterfaceDiscovery()   
        {
            // Makes the tables ready before any static member is used, so DataReaders and
            // DataWriters are not null once this class has run.
            InitialiseAvailableConverters();
        }

        /// <summary>
        /// A two-dimensional dictionary that, if indexed at the highest level by the interfaces CompatibilityId property, and lower by extension,
        /// can be used to implicitly obtain reader components for specific input formats
        /// </summary>
        public static Dictionary<String, Dictionary<String, IDataReader>> DataReaders 
        { 
            get { return dataReaders; } 
        }

        /// <summary>
        /// A two-dimensional dictionary that, if indexed at the highest level by the interfaces CompatibilityId property, and lower by extension,
        /// can be used to implicitly obtain writer components for specific output formats
        /// </summary>
        public static Dictionary<String, Dictionary<String, IDataWriter>> DataWriters 
        { 
            get { return dataWriters; } 
        }

        /// <summary>
        /// An accessor that can be used to obtain an instance of a reader that knows how to read files of the same type and format as the one at the location
        /// specified
        /// </summary>
        /// <param name="compatibilityId">A string GUID than applies to a specific physical media/layer, (e.g. CAN,LIN,MOST,FlexRay)</param>
        /// <param name="inputFile">A full path to the input file to read</param>
        /// <returns>An IDataReader of the specified type if it is available, else returns null</returns>
        public static IDataReader GetValidDataReader(String compatibilityId, string inputFile)
        {
            // Extensions are lowercased and the leading dot is removed to match how keys are
            // stored; for example "Net.DBC" becomes "dbc". A file with no extension looks up the
            // empty key, and a null path throws on ToLower.
            string ext = Path.GetExtension(inputFile).ToLower();
            if (ext != "")
            {
                ext = ext.Remove(0, 1);
            }
            // Checks both levels so a known ID with an unknown extension returns null rather than
            // throwing KeyNotFoundException.
            if (DataReaders.ContainsKey(compatibilityId) && DataReaders[compatibilityId].ContainsKey(ext))
            {
                // Changes the FileName of the shared instance, so an earlier caller holding the
                // same object sees this new path too.
                DataReaders[compatibilityId][ext].FileName = inputFile;
                return DataReaders[compatibilityId][ext];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// An accessor that can be used to obtain an instance of a writer that knows how to write a file of the specified type
        /// The compatibility and output file types are used as index values to select out a specific IDataWriter value
        /// </summary>
        /// <param name="compatibilityId">A string ID that indicates which type of physical media an IDataWriter should be compatible with</param>
        /// <param name="outputFile">The file to write data to, formatted as a client-meaningful type</param>
        /// <returns>An IDataWriter of the specified type if it is available; else returns null</returns>
        public static IDataWriter GetValidDataWriter(String compatibilityId, string outputFile)
        {

            // Same rules as GetValidDataReader: lowercased, leading dot removed, and a null path
            // throws.
            string ext = Path.GetExtension(outputFile).ToLower();
            if (ext != "")
            {
                ext = ext.Remove(0, 1);
            }
            
            if (DataWriters.ContainsKey(compatibilityId))
            {
                if (DataWriters[compatibilityId].ContainsKey(ext))
                {
                    // Changes the FileName of the shared writer instance in place.
                    DataWriters[compatibilityId][ext].FileName = outputFile;
                    return DataWriters[compatibilityId][ext];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This method populates dictionaries listing all valid combinations of compatibility format and file
        /// extensions for which there are valid format converters.  To do this, we search all *.dll files in the root 
        /// directory of the startup application.  From these libraries, we will then determine which ones are IDataReaders
        /// and/or IDataWriters.  Any one library could be both a reader and a writer, or it could implement only one or neither.
        /// If a library is one of these two types, we create an instance of the class and obtain the array of file types that
        /// the object expresses itself to handle.  All of these file types are added to a global datastore, that is subsequently
        /// used when we need to obtain a reference to a compatible object.
        /// </summary>
        public static void InitialiseAvailableConverters()
        {
            // Only the first call does any work; the flag is not locked, so two threads racing on
            // a first call could each scan.
            if (!isInitialised)
            {
                /* Initial our data stores */
                dataReaders = new Dictionary<String, Dictionary<String, IDataReader>>();
                // The tables are created before the search runs, so a scan that finds nothing
                // still leaves empty, non-null dictionaries.
                dataWriters = new Dictionary<String, Dictionary<String, IDataWriter>>();

                // At some point, we might want to adopt a more flexible check- this only searches for libraries beneath our current executable directory
                // If we allow users to add their own reader/writer libraries, they might not keep these in our directory tree
                LibrarySearch<IDataReader>(ref dataReaders);
                LibrarySearch<IDataWriter>(ref dataWriters);
                // Set only after both searches return; the search swallows its own errors, so this
                // is always reached.
                isInitialised = true;
            }
        }

        /// <summary>
        /// A generic form of library search that can accept any type implementing IDataInterface
        /// </summary>
        /// <typeparam name="TInterfaceType">The type that must be implemented by class libraries.  This should be either IDataReader or IDataWriter</typeparam>
        /// <param name="libStore">The collection that informs panels, controls and the wizard about which input formats can be converted, and resultant output formats that are supported</param>
        private static void LibrarySearch<TInterfaceType>(ref Dictionary<String, Dictionary<String, TInterfaceType>> libStore) where TInterfaceType : IDataInterface
        {
            // Loads every DLL under the calling assembly's directory, including subfolders, and
            // keeps one instance per ID and extension for each type that implements the interface.
            Assembly a;
            

            /* First, let's find all DLLs in the current exectuable's path tree (so, just the current directory it was run from, or all directories recursively to that point on the file system)*/
            String[] filesInDir = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "*.dll", SearchOption.AllDirectories);

            // Work on each library separately (one assembly per library- a given library may conform to multiple interfaces, but will still be one assembly)
            foreach (string file in filesInDir)
            {
                try
                {
                    // Make an instance of the file
                    a = Assembly.LoadFile(file);
                    if (a != null)
                    {
                        // Process all class types contained in the file
                        foreach (Type t in a.GetTypes())
                        {
                            try
                            {
                                // Note if the file implements our format interface
                                Type formatInfaceType = t.GetInterface(typeof(TInterfaceType).Name);
                                if (formatInfaceType != null)
                                {
                                    // Get an instance of the class we are talking about
                                    TInterfaceType currentData = (TInterfaceType)a.CreateInstance(t.FullName);

                                    // If the object was successfully instantiated
                                    if (currentData != null)
                                    {
                                        // Store the library name in a dictionary, and a new dictionary containing all supported
                                        // input file formats as keys, and their IDataInterface instances as values
                                        foreach (String s in currentData.SupportedExtensions)
                                        {
                                            // Keys are lowercased so they agree with the
                                            // lowercased lookups.
                                            String tempString = s.ToLower();

                                            /* If this Id name has not yet been stored
                                             * Add a new entry to the global (i.e., attribute) dictionary and store the instantiated object to that library
                                             * Add a new hash table to that entry as well, to list all extensions we support in that library
                                             */
                                            if (!libStore.ContainsKey(currentData.CompatibilityId))
                                            {
                                                libStore.Add(currentData.CompatibilityId, new Dictionary<String, TInterfaceType>());
                                            }
                                            
                                            // Add the library to our dictionary of compatible libraries
                                            if (!libStore[currentData.CompatibilityId].ContainsKey(tempString))
                                            {
                                                libStore[currentData.CompatibilityId].Add(tempString, currentData);

                                            }


                                        }

                                    }


                                }
                            } 
                            catch
                            {
                                // Types that cannot be inspected or instantiated are skipped
                            }

                        } // End foreach(Type t...)

                    } // End if(a != null)

                }
                catch (BadImageFormatException)
                {
                    // File is not a recognised file (perhaps not a .DLL, some other library), ignore
                    continue;
                }
                catch (Exception)
                {
                
                }

            } 


        }

        /// <summary>
        /// Utility function to produce a concatenated set of Open File Dialog Box filter entries for all supported file extensions-extensions are a null separated list,
        /// preceded by a string-literal descriptor of the formats supported by each extension
        /// </summary>
        /// <returns>A concatenated string of all available importing mechanisms and the file extensions that each is compatible with</returns>
        public static String BuildInputFilterString()
        {
            // Produces file-dialog filter text: pairs of "description|pattern" joined by "|",
            // ending with "All Files (*.*)|*.*".
            StringBuilder strBuilder = new StringBuilder();
            // Foreach supported protocol
            foreach(string s in dataReaders.Keys)
            {
                // Create a filter string for that particular protocol
                strBuilder.Append(BuildInputFilterString(s));
            }
            
            strBuilder.Append("All Files (*.*)|*.*");
            return strBuilder.ToString();
        }

        /// <summary>
        /// For all reader instances associated with a valid compatibility Id, provide
        /// a printable representation of their identifier
        /// </summary>
        /// <param name="compatibilityId">The GUID value that specifies a compatibility set whose readers we should generate a filter for</param>
        /// <returns></returns>
        public static String BuildInputFilterString(string compatibilityId)
        {
            StringBuilder strBuilder = new StringBuilder();
            
            // Each instance of a reader has a major format description and list of extensions it supports
            // Write these both to the output string
            foreach(KeyValuePair<string, IDataReader> kvp in dataReaders[compatibilityId])
            {
                // For example, description "Database" with key "dbc" gives "Database
                // (*.dbc)|*.dbc|". The trailing bar lets the next entry follow directly.
                strBuilder.AppendFormat( "{0} (*.{1})|*.{1}|", kvp.Value.DataFormatDescription, kvp.Key);
            }

            return strBuilder.ToString();
        }
        
        /// <summary>
        /// Obtains a list of unique formats for which writer components have been supplied to this instance
        /// </summary>
        /// <param name="compatibilityId">The media and protocol covered by all writer objects</param>
        /// <returns>A list of all writer objects for the specified compatibility Id</returns>
        public static String BuildOutputFilterString(string compatibilityId)
        {
            StringBuilder strBuilder = new StringBuilder();
            bool isValid = false;
            // An ID with no writers throws rather than returning an empty filter.
            if (dataWriters.ContainsKey(compatibilityId))
            {
                // Each instance of a reader has a major format described and list of extensions it supports
                // Write these both to the output string
                foreach (KeyValuePair<string, IDataWriter> kvp in dataWriters[compatibilityId])
                {
                    strBuilder.AppendFormat("{0} (*.{1})|*.{1}|", kvp.Value.DataFormatDescription, kvp.Key);
                    isValid = true;
                }
            }
            else
            {
                throw new Exception("No writer for compatibility ID " + compatibilityId + " was found");
            }

            // Also throws when the ID exists but has no extensions registered.
            if (!isValid)
            {
                throw new Exception("No valid output formatters found for input type " + compatibilityId);
            }
            else
            {
                strBuilder.Append("All Files (*.*)|*.*");
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// This method is depreciated and has been replaced by BuildOutputFilterString(Compat) which is identical to this
        /// version- Kept for backwards compatibility- this method will be removed at the next version upgrade
        /// </summary>
        /// <param name="compatibilityId"></param>
        /// <param name="inputExtension"></param>
        /// <returns></returns>
        [Obsolete("Second parameter is no longer required, this will be removed in a future library release", true)]
        public static String BuildOutputFilterString(string compatibilityId, string inputExtension)
        {
            return BuildOutputFilterString(compatibilityId);
        }

        /// <summary>
        /// Resets all stored readers and writers to a state where they believe data has not yet been read in from them or written out.
        /// Major serverity- data corruption may occur if this method is not called appropriately
        /// </summary>
        public static void ResetState()
        {
            // Replaces every stored instance with a new one of the same type, clearing FileName,
            // subscribed events and any state left by a read or write.
            String[] keys;
            
            // All protocols (i.e. major dictionaries)
            foreach (String s in dataReaders.Keys)
            {
                // Keys are copied first because assigning to a dictionary while enumerating its
                // Keys throws in .NET Framework.
                keys = new String[dataReaders[s].Keys.Count];
                dataReaders[s].Keys.CopyTo(keys, 0);
                
                // Each type of data that any instance of a reader is supposed to handle
                foreach (String ext in keys)
                {
                    // Uses the parameterless constructor again; if it returns null or throws, the
                    // slot ends up null or the reset stops part way.
                    dataReaders[s][ext] = (IDataReader)Assembly.GetAssembly(dataReaders[s][ext].GetType()).CreateInstance(dataReaders[s][ext].GetType().FullName);
                }
            }

            foreach (String s in dataWriters.Keys)
            {
                keys = new String[dataWriters[s].Keys.Count];
                dataWriters[s].Keys.CopyTo(keys, 0);

                // Each type of data that any instance of a writer is supposed to handle
                foreach (String ext in keys)
                {
                    // Refresh the instance
                    dataWriters[s][ext] = (IDataWriter)Assembly.GetAssembly(dataWriters[s][ext].GetType()).CreateInstance(dataWriters[s][ext].GetType().FullName);
                }
            }
        }
    }
}
