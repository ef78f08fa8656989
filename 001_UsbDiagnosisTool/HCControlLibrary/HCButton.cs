using System.Windows.Controls;

namespace HCControlLibrary
{
    /// <summary>
    /// The button of the control library. It adds nothing to Button and takes Button's style.
    /// </summary>
    public class HCButton : Button
    {
    }
}
