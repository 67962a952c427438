/*
 * Scans the DLLs next to the executing assembly once, when the singleton is first created, and
 * records each exported ComparatorBase subclass with a ComparatorAttribute whose
 * NetworkCompatibility is CAN, grouped by its direct base type. Callers read these groups by base
 * type, then pass in an enabled subset, which replaces any earlier one. Instances are built by
 * reflection only for enabled types, using the caller's constructor arguments, and can be filtered
 * by base type and ComparatorLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYLEBEX.FileConverters;
using System.Reflection;
using System.Collections;
using System.Xml.Linq;
using System.Windows.Forms;
using Cylebex.Libraries.NetworkComparison.Comparisons;
using System.IO;

namespace Cylebex.Libraries.NetworkComparison.Comparators
{
    /// <summary>
    /// Provides run-time discovery for comparator objects.
    /// </summary>
    public class ComparatorDiscovery
    {

        #region Singleton

        /// <summary>
        /// Created on the first read of Instance, so the directory scan runs once per process.
        /// </summary>
        static ComparatorDiscovery singleton = null;
        
        /// <summary>
        /// Get or create the singleton instance.
        /// </summary>
        public static ComparatorDiscovery Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new ComparatorDiscovery();
                }
                return singleton;
            }
        }

        /// <summary>
        /// List of identified comparator candidates
        /// </summary>
        private Dictionary<Type, List<Type>> detectedComparators;

        /// <summary>
        /// List of enabled comparator types
        /// </summary>
        private Dictionary<Type, XElement> enabledComparators = new Dictionary<Type, XElement>();

        private ComparatorDiscovery()
        {
            // Must exist before DoDiscovery runs, because ProcessComparator adds to it.
            detectedComparators = new Dictionary<Type, List<Type>>();
            DoDiscovery();
        }

        #endregion

        /// <summary>
        /// Find all comparator types in the application directory and provide information about them.
        /// </summary>
        private void DoDiscovery()
        {
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Each file gets its own try, so a DLL that fails in one of the two caught ways is
            // skipped without ending the scan; any other exception leaves the loop and escapes the
            // constructor.
            foreach (var file in Directory.GetFiles(dir, "*.dll", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    var assy = Assembly.LoadFile(file);
                    if (assy != null)
                    {
                        foreach (var type in assy.GetExportedTypes())
                        {
                            // IsSubclassOf excludes ComparatorBase itself but accepts indirect
                            // subclasses; these are keyed by their direct parent, so for C : B :
                            // ComparatorBase, C is listed under B only.
                            if (type.IsSubclassOf(typeof(ComparatorBase)))
                            {
                                var ca = (ComparatorAttribute)Attribute.GetCustomAttribute(type, typeof(ComparatorAttribute));
                                if (ca != null)
                                {
                                    ProcessComparator(type);
                                }
                            }
                        }
                    }
                }
                catch (BadImageFormatException)
                {
                    // a non dotnet assembly.
                }
                catch (ReflectionTypeLoadException)
                {
                    // a library whose dependencies cannot be loaded.
                }
            }
        }

        /// <summary>
        /// Relies on the caller having checked that the attribute is present; ca is dereferenced
        /// without a null test.
        /// </summary>
        private void ProcessComparator(Type t)
        {
            var ca = (ComparatorAttribute)Attribute.GetCustomAttribute(t, typeof(ComparatorAttribute));

            // Only types marked CAN are recorded; others are dropped here.
            if (ca.NetworkCompatibility == CompatibilityIdsEnum.CAN)
            {
                if (!detectedComparators.Keys.Contains(t.BaseType))
                {
                    detectedComparators.Add(t.BaseType, new List<Type>());
                }
            }


            try
            {
                if (ca.NetworkCompatibility == CompatibilityIdsEnum.CAN)
                {
                    // The key exists here because the same CAN condition created it above.
                    detectedComparators[t.BaseType].Add(t);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// return all comparator types that are subtypes of any of the given base types
        /// </summary>
        public IEnumerable<Type> GetComparatorTypes(Type[] baseTypes)
        {
            var types = new List<Type>();
            foreach(var t in baseTypes)
            {
                // Results are concatenated in the order of baseTypes, so a base type given twice
                // yields its comparators twice.
                types.AddRange(GetComparatorTypes(t));
            }
            return types;
        }

        /// <summary>
        /// return all comparator types that are subtypes of the given base type
        /// </summary>
        public IEnumerable<Type> GetComparatorTypes(Type baseType)
        {
            // An unknown base type yields an empty sequence; since this is an iterator, the lookup
            // runs only when the result is enumerated.
            if (detectedComparators.Keys.Contains(baseType))
            {
                foreach (var t in detectedComparators[baseType])
                {
                    var ca = (ComparatorAttribute)Attribute.GetCustomAttribute(t, typeof(ComparatorAttribute));
                    if (ca != null)
                    {
                        yield return t;
                    }
                }
            }
        }

        internal void SetEnabledComparators(IEnumerable<Type> enabledTypes)
        {
            // Each call replaces the whole enabled set rather than adding to it; null leaves it empty.
            enabledComparators.Clear();
            if (enabledTypes == null)
            {
                return;
            }
            foreach (var t in enabledTypes)
            {
                // The set was already cleared, so a type repeated in enabledTypes makes Add throw
                // with only the earlier types enabled.
                enabledComparators.Add(t, null);
            }
        }

        public ComparatorBase GetEnabledComparator(Type t, params object[] constructorArgs)
        {
            if (enabledComparators.Keys.Contains(t))
            {
                // Builds a new instance on every call, choosing the constructor that matches
                // constructorArgs; types not in the enabled set give null.
                return (ComparatorBase)t.Assembly.CreateInstance(
                    t.FullName, false,
                    BindingFlags.Default, null, constructorArgs, null, null);
            }
            return null;
        }

        public IEnumerable<ComparatorBase> GetEnabledComparators(Type baseType, params object[] constructorArgs)
        {
            // Lazy: each enumeration creates fresh instances. Unlike GetComparatorTypes, this
            // matches indirect subclasses too, not only those whose direct parent is baseType.
            return enabledComparators.Keys.Cast<Type>().Where(t => t.IsSubclassOf(baseType)).Select(t => GetEnabledComparator(t, constructorArgs));
        }

        public IEnumerable<BaseType> GetEnabledComparators<BaseType>(params object[] constructorArgs) where BaseType : ComparatorBase
        {
            // Defaults to level 1, so comparators of other levels are left out.
            return GetEnabledComparators<BaseType>(1, constructorArgs);
        }

        public IEnumerable<BaseType> GetEnabledComparators<BaseType>(int pluginLevel, params object[] constructorArgs) where BaseType : ComparatorBase
        {
            // Assumes every enabled type carries ComparatorAttribute; the cast result is used
            // without a null test, and the filter runs only on enumeration.
            return enabledComparators.Keys.Cast<Type>()
                .Where(t => t.IsSubclassOf(typeof(BaseType)) 
                    && ((ComparatorAttribute)Attribute.GetCustomAttribute(t, typeof(ComparatorAttribute))).ComparatorLevel == pluginLevel)
                .Select(t => (BaseType)GetEnabledComparator(t, constructorArgs));
        }

        public ComparatorConfig GetComparatorConfiguration(Type t)
        {
            // Calls a public static, parameterless GetConfigurationControl with no target;
            // FlattenHierarchy lets it be found when it is declared on a base class.
            return (ComparatorConfig)t.InvokeMember("GetConfigurationControl",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy,
                null, null, new object[] { });
        }
    }
}
