using System.Windows.Controls;

namespace HCControlLibrary
{
    /// <summary>
    /// The radio button of the control library. It adds nothing to RadioButton and takes RadioButton's style.
    /// </summary>
    public class HCRadioButton : RadioButton
    {
    }
}
