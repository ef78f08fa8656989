using System.Windows.Controls;

namespace HCControlLibrary
{
    /// <summary>
    /// The check box of the control library. It adds nothing to CheckBox and takes CheckBox's style.
    /// </summary>
    public class HCCheckBox : CheckBox
    {
    }
}
