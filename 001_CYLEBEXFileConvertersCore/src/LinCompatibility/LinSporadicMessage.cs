namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    /// <summary>
    /// Defines a message that can be transmitted at any time during a schedule
    /// </summary>
    public class LinSporadicMessage : LinMessage
    {


    }
}
