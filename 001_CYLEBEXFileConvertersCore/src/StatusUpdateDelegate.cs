namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// A callback that can be used to report on events that occured during a format conversion
    /// Recipient controlled when they receive these events
    /// No events may be sent unless someone has first told a converter object that we have this capability (assure that logs wanted first)
    /// </summary>
    /// <param name="sender">The object that sent this event</param>
    /// <param name="message">A human readable message</param>
    /// <param name="statusCode">The numeric code that relates to the physical conversion (signalLength constraint i.e.)</param>
    public delegate void StatusUpdateDelegate(IDataInterface sender, string message, int statusCode);
}
