using System.Xml.Linq;

namespace Cylebex.Libraries.NetworkComparison.Exporters
{
    /// <summary>
    /// Defines the basic contract that all diff exporters must follow.
    /// </summary>
    public interface IDiffExporterBase
    {

        /// <summary>
        /// Provide control or dialog to user to configure exporter
        /// </summary>
        void LaunchConfigScreen();

        /// <summary>
        /// Return configuration parameters as XML
        /// </summary>
        XElement GetConfiguration();

        /// <summary>
        /// Load configuration to run exporter in batch mode
        /// </summary>
        bool LoadConfiguration();

        /// <summary>
        /// Run the export for the supplied differences
        /// </summary>
        /// <param name="differences">Differences to be exported</param>
        void DoExport(DiffCollection differences);

    }

}
