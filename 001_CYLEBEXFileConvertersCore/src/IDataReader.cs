using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core
{
    public interface IDataReader : IDataInterface
    {
        /// <summary>
        /// Accepts a filename, opens and reads the file, then returns the parsed data
        /// from the input file
        /// </summary>
        void ReadData(out ObjectItem rootObject);

    }
}
