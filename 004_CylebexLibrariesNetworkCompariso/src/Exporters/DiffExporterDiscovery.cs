/*
 * Finds exporters by loading every DLL in the folder of this assembly and keeping each type that
 * implements IDiffExporterBase and carries a DiffExporterAttribute, keyed by that attribute. The
 * scan runs once, when Instance is first read, and is not repeated afterwards. InitialiseExporter
 * then builds an exporter from one of those types through its parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Cylebex.Libraries.NetworkComparison.Exporters
{
    /// <summary>
    /// Class provides the auto-discovery possibilities for the differences exporters
    /// </summary>
    public class DiffExporterDiscovery
    {
        Dictionary<DiffExporterAttribute, Type> discoveredExporters;
        static DiffExporterDiscovery instance;
        private DiffExporterDiscovery()
        {
            DoDiscovery();
        }

        private void DoDiscovery()
        {
            //scan for all the dlls in the folder of this assembly
            string startDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            this.discoveredExporters = new Dictionary<DiffExporterAttribute, Type>();

            foreach (var f in Directory.GetFiles(startDirectory, "*.dll", SearchOption.TopDirectoryOnly))
            {
                // Files that are not .NET assemblies throw BadImageFormatException, and assemblies
                // whose types cannot all load throw ReflectionTypeLoadException; both skip that
                // file and the scan continues.
                try
                {
                    Assembly ass = Assembly.LoadFile(f);
                    if (ass != null)
                    {   //loop throug all the types in the assembly
                        foreach (Type t in ass.GetTypes())
                        {
                            // Types that implement the interface, including through a base class,
                            // qualify; a qualifying type without the attribute is skipped.
                            if (t.GetInterfaces().Contains(typeof(IDiffExporterBase)))
                            {
                                DiffExporterAttribute att = null;

                                att = (DiffExporterAttribute)Attribute.GetCustomAttribute(t, typeof(DiffExporterAttribute));

                                if (att != null)
                                {
                                    this.discoveredExporters.Add(att, t);
                                }
                            }
                        }
                    }
                }
                catch (BadImageFormatException)
                { }
                catch (ReflectionTypeLoadException)
                {
                    // a library whose dependencies cannot be loaded.
                }
            }
        }

        public IDiffExporterBase InitialiseExporter(Type t)
        {
            // CreateInstance needs a public parameterless constructor and returns null if the
            // assembly has no type of that name.
            return (IDiffExporterBase)t.Assembly.CreateInstance(t.FullName);
        }

        public static DiffExporterDiscovery Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DiffExporterDiscovery();
                }
                return instance;
            }
        }
    }
}
