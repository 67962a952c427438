using System;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// An exception that can be thrown from any language that can support the dot net framework and interface correctly (since
    /// it derives from exception, and it is containd in a public namespace, it will be available to any .NET Framework-compliant language)
    /// </summary>
    public class ConversionException : Exception
    {
        /// <summary>
        /// The message tok return with the exception
        /// </summary>
        public ConversionException(string message) : base(message) { }

    }

}
