using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CYLEBEX.FileConverters.Core.CanCompatibility;
using Cylebex.Libraries.NetworkComparison.Comparators;
using Cylebex.Libraries.NetworkComparison.Comparators.CanComparators;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace Cylebex.Libraries.NetworkComparison
{
    /// <summary>
    /// The engine that allows for comparison of two networks
    /// </summary>
    public class DiffEngine
    {
        #region declarations

        /// <summary>
        /// Never set to true here, so the converter initialisation runs on every load.
        /// </summary>
        static bool         initialisedConverters = false;  
        static DiffEngine   instance;

        DiffCollection      detectedDifferences;

        CYLEBEX.FileConverters.CompatibilityIdsEnum     
                            networkType;
        bool    hasInitialised;
        XmlNamespaceManager nsMan;

        internal List<ObjectItem> itemsToScan = new List<ObjectItem>();

        #endregion

        #region Constructors

        private DiffEngine()
        {
            InitialiseNameSpaces();
        }
        #endregion

        #region Instance Data (Properties etc)

        /// <summary>
        /// Lazily created singleton; the check and creation are not synchronised.
        /// </summary>
        public static DiffEngine Instance
        {
            get
            {
                if (DiffEngine.instance == null)
                {
                    DiffEngine.instance = new DiffEngine();
                }

                return DiffEngine.instance;
            }
        }
        public CanNetwork BaseNetwork { get; private set; }
        public CanNetwork RevisedNetwork { get; private set; }

        #endregion
        #region Static methods

        /// <summary>
        /// Returns null when no reader accepts the file or the result is not exactly CanNetwork; a
        /// subclass fails the exact type test.
        /// </summary>
        static CanNetwork LoadNetworkDefinition(string dbcFile)
        {
            if (!initialisedConverters)
            {
                CYLEBEX.FileConverters.Core.InterfaceDiscovery.InitialiseAvailableConverters();
            }

            CYLEBEX.FileConverters.Core.IDataReader idb = CYLEBEX.FileConverters.Core.InterfaceDiscovery.GetValidDataReader( CanComparatorBase.CompatibilityId, dbcFile);
            {
                if (idb != null)
                {
                    ObjectItem net = null;
                    // The reader fills net through the out argument; a null result throws at
                    // GetType.
                    idb.ReadData(out net);
                    if (net.GetType() == typeof(CanNetwork))
                    {
                        return (CanNetwork)net;
                    }
                }
                return null;
            }
                
        }

        #endregion

        #region public methods

        /// <summary>
        /// Method is called to initialise the engine ready for a comparison operation
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="revisedPath"></param>
        /// <param name="dbType">the type of network database to be compared</param>
        public void Initialise(string basePath, string revisedPath, CYLEBEX.FileConverters.CompatibilityIdsEnum dbType)
        {
            // Repeated calls are ignored until Reset, so new paths need Reset first.
            if (!this.hasInitialised)
            {
                BaseNetwork = LoadNetworkDefinition(basePath);
                RevisedNetwork = LoadNetworkDefinition(revisedPath);
                this.networkType = dbType;
                this.hasInitialised = true;
            }
        }

        /// <summary>
        /// Method is called to ensure the engine be reinitialised ready for another comparison operation
        /// </summary>
        public void Reset()
        {
            this.hasInitialised = false;
        }

        /// <summary>
        /// Method is called to perform the comparison on the objects supplied
        /// </summary>
        /// <param name="baseObjects"></param>
        /// <param name="revisedObjects"></param>
        /// <returns></returns>
        public DiffCollection GenerateDifferences(int startComparatorLevel, IEnumerable<CanObject> baseObjects, IEnumerable<CanObject> revisedObjects)
        {
            // Returns null, not an empty collection, when either network failed to load or
            // Initialise has not run.
            if ((BaseNetwork != null) && (RevisedNetwork != null) && this.hasInitialised)
            {
                List<Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanDifferenceBase> diffsToRet = new List<Cylebex.Libraries.NetworkComparison.DifferenceObjects.CanDifferences.CanDifferenceBase>();

                var c = ComparatorDiscovery.Instance;
                int lvl = startComparatorLevel;
                // Enabled comparators of the given level are created with the two networks as
                // constructor arguments, in that order.
                var activeComparators = c.GetEnabledComparators<CanComparatorBase>(lvl, new object[] {BaseNetwork, RevisedNetwork} );
                foreach (var comparator in activeComparators)
                {
                        // Results are collected in the order comparators are returned.
                        diffsToRet.AddRange(comparator.DoComparison(baseObjects, revisedObjects));
                }
                return new DiffCollection(diffsToRet.Cast<DifferenceObjects.DbDifference>());

            }
            return null;
        }

        /// <summary>
        /// Method is called to perform the comparison on the messages of both networks
        /// </summary>
        /// <returns></returns>
        public DiffCollection GenerateDifferences()
        {
            // Starts at level 2 and compares all messages; returns null if either network is null.
            if ((BaseNetwork == null) || (RevisedNetwork == null))
            {
                return null;
            }
            return GenerateDifferences(2, BaseNetwork.Messages.Values.Cast<CanObject>(), RevisedNetwork.Messages.Values.Cast<CanObject>());
        }

        /// <summary>
        /// Null clears the list, which then selects every item.
        /// </summary>
        public void SetItemsToScan(IEnumerable<ObjectItem> list)
        {
            this.itemsToScan.Clear();
            if (list != null)
            {
                this.itemsToScan.AddRange(list);
            }
        }
        #endregion
        #region locals

        private void InitialiseNameSpaces()
        {
            this.nsMan = new XmlNamespaceManager(new NameTable());
            this.nsMan.AddNamespace("pg", "urn:documentation");
            this.nsMan.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            this.nsMan.AddNamespace("su", "urn:subsystem");
            this.nsMan.AddNamespace("no", "urn:node");
            this.nsMan.AddNamespace("ga", "urn:gateway");
            this.nsMan.AddNamespace("ne", "urn:network");
            this.nsMan.AddNamespace("sc", "urn:schedule");
            this.nsMan.AddNamespace("me", "urn:message");
            this.nsMan.AddNamespace("si", "urn:signal");
            this.nsMan.AddNamespace("dt", "urn:datatransform");
            this.nsMan.AddNamespace("er", "urn:errata");

        }

        #endregion locals

        #region Comparators Methods

        /// <summary>
        /// Method lets the comparison system know which types of comparators to use when generating the results
        /// </summary>
        /// <param name="list">The list of types is optional, a value of null will turn off all comparators</param>
        public void SetEnabledComparators(List<Type> list)
        {
            // Per the summary, null turns all comparators off.
            ComparatorDiscovery.Instance.SetEnabledComparators(list);
        }

 
        #endregion
    }
}
