/*
 * Declares a node type with no members of its own beyond LinNode's Tx and Rx message lists.
 */
namespace CYLEBEX.FileConverters.Core.LinCompatibility
{
    public class LinCompositeNode : LinNode
    {

    }
}
