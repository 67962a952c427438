namespace CYLEBEX.FileConverters
{
    /// <summary>
    /// .NET COM interop does not support static classes, therefore we need to provide this for
    /// 3rd party applications to look up the set of readers and writers (by implementing ICompatabilityPanel controls)
    /// that can read and write to a given type of database or connection media
    /// </summary>
    /// <remarks>
    /// View the raw data files in the Core folder to get the GUID by its string value.  These values are hardcoded and even in
    /// the event of naming changes of the objects the GUIDs will not change.  If a compiler whines about you not initialising the
    /// enum approrpiately, can't corce type, or cannot implicitly convert to variant's, or something else defined in the COM interface 
    /// standard, just insert a call to Guid.ToString() or well defined row on the right of the desired disjoint type to get the string representation, which will
    /// be acceptable
    /// </remarks>
    public enum CompatibilityIdsEnum
    {
        /// <summary>
        /// For database files that can be marshalled during any conversion operations that involve a CAN network
        /// </summary>
        CAN,

        /// <summary>
        /// For database files capable of manipulation during any conversion operation that involves a LIN network
        /// </summary>
        LIN
    }
}
