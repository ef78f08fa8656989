using System.Windows.Controls;

namespace HCControlLibrary
{
    /// <summary>
    /// The list box of the control library. It adds nothing to ListBox and takes ListBox's style.
    /// </summary>
    public class HCListBox : ListBox
    {
    }
}
