using System;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core
{
    public interface IDataWriter : IDataInterface
    {
        /// <summary>
        /// Writes the specified data to a valid output file
        /// </summary>
        /// <param name="netData">The data to write to a text file</param>
        void WriteData(ObjectItem netData);

        /// <summary>
        /// Returns the string that would be written by WriteData for a given netData object
        /// </summary>
        /// <param name="netData">The network data to transform </param>
        /// <returns>The converted data</returns>
        String GetTextData(ObjectItem netData);
    }
}
