/*
 * Names an exporter class and the networks it supports; DiffExporterDiscovery uses it as the key
 * for each exporter type it finds.
 */
using System;

namespace Cylebex.Libraries.NetworkComparison.Exporters
{
    public class DiffExporterAttribute : Attribute
    {

        #region public properties

        public string Name { get; private set; }

        public CYLEBEX.FileConverters.CompatibilityIdsEnum  SupportedNetworks { get; set; }

        #endregion
        
        public DiffExporterAttribute(string name)
        {
            this.Name = name;
        }
    }
}
