// Stand-in for the Infragistics controls on the WinForms ListView/Label: Infragistics.Win.Misc.UltraLabel.
// The views only set members that System.Windows.Forms.Label already has (ImeMode, Location, Name,
// Size, TabIndex, Text, and whatever HWTestView.resx applies), so nothing is added.
namespace Infragistics.Win.Misc
{
    public class UltraLabel : System.Windows.Forms.Label
    {
    }
}
