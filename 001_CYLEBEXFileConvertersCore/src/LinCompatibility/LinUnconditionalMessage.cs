/*
 * Declares a LinMessage subtype with no extra members, so it holds only the inherited signals.
 */
namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    public class LinUnconditionalMessage : LinMessage
    {


    }
}
