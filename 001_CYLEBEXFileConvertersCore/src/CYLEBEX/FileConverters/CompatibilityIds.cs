namespace CYLEBEX.FileConverters
{
    /// <summary>
    /// String constants rather than Guid values, so they can be compared directly with
    /// IDataInterface.CompatibilityId, which is a string. Readers and writers are paired only when
    /// these strings match exactly, so casing counts.
    /// </summary>
    public sealed class CompatibilityIds
    {

        /// <summary>
        /// Controller Area Network compatibility ID.  This is to be supplied as the CompatibilityId property for
        /// any IDataReader or IDataWriter that operates on and with CAN networks.  The GUID below has been hard
        /// coded to the value listed below, so it will be immutable for every consumer.
        /// </summary>
        public const string CANid = "755BC705-AE99-4f50-A3EF-DC75A3F99C54";

        /// <summary>
        /// A reader that can understand the CAPL code format
        /// </summary>
        public const string CAPLCode = "99120501-2588-4499-9009-ECB47BCB8FB3";

        /// <summary>
        /// A reader/writer that can understand a CAPL Report
        /// </summary>
        public const string CPRconv = "5168D8B9-815C-47de-B5C1-EACBE1F904C0";

        /// <summary>
        /// Local Interconnect Network compatibility ID.  This is to be supplied as the CompatibilityId property for
        /// any IDataReader or IDataWriter that operates on and with LIN networks.  The GUID below has been hard
        /// coded to the value listed below, so it will be immutable for every consumer.
        /// </summary>
        public const string LINid = "3994A638-3A20-47a9-B339-2089305072A1";

        /// <summary>
        /// Diagnostic Trouble Code compatibility ID.  This is to be supplied as the CompatibilityId property for
        /// any IDataReader or IDataWriter that operates on and with CAN diagnostics networks.  The GUID below has been hard
        /// coded to the value listed below, so it will be immutable for every consumer.
        /// </summary>
        public const string DTC = "45A8B2FC-2E34-129A-490F-23FB39D586C8";

    }
}
