namespace CYLEBEX.FileConverters.Core
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// A "subject" interface from which both Writers and readers derive- these are common properties, events and methods that all writers/readers must implement
    /// </summary>
    public interface IDataInterface
    {

        /// <summary>
        /// Returns an immutable list of file extensions supported by the implementing instance
        /// </summary>
        /// <returns>A list of three letter acronyms referring to files supported by the reader or writer implementing this interface</returns>
        List<String> SupportedExtensions { get; }

        /// <summary>
        /// Returns the file format supported by this converter
        /// </summary>
        String DataFormatName { get; }

        /// <summary>
        /// Provides the users with a detailed file format
        /// </summary>
        String DataFormatDescription { get; }

        /// <summary>
        /// Returns the compatiibility GUID for this version
        /// </summary>
        String CompatibilityId { get; }

        /// <summary>
        /// Store a VALID fully qualified path or filename so that a reader/writer
        /// can do something useful with the value
        /// </summary>
        String FileName { get; set; }

        /// <summary>
        /// Raised to report progress or problems during a conversion
        /// </summary>
        event StatusUpdateDelegate StatusUpdate;
        
        /// <summary>
        /// Raised when a conversion starts
        /// </summary>
        event EventHandler ConversionStarted;

        /// <summary>
        /// Raised when a conversion fails
        /// </summary>
        event EventHandler ConversionFailed;

        /// <summary>
        /// Raised when a conversion completes
        /// </summary>
        event EventHandler ConversionComplete;
    }
}
