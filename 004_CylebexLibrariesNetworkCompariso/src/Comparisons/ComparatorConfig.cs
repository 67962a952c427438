/*
 * Windows Forms control for editing comparator settings; subclasses persist edits in SaveData.
 */
using System.Windows.Forms;

namespace Cylebex.Libraries.NetworkComparison.Comparisons
{
    public abstract class ComparatorConfig : Control
    {
        public abstract void SaveData();
    }
}
