using System.Drawing;
using System.Windows.Forms;

namespace BelreTo.Forms
{
  /// <summary>
  /// Borderless window behind a SizableForm under Aero; it frames the child as its shadow.
  /// </summary>
  public class TwSizableAeroForm : Form
  {
    public Form ChildForm { get; set; }
    public bool FixedSizeMode { get; set; }

    public TwSizableAeroForm()
    {
      FormBorderStyle = FormBorderStyle.None;
    }

    public void UpdateSizeLoc()
    {
      if (ChildForm == null)
        return;
      // 8 px wider on each side, 1 px above and 8 px below the child, as SizableForm.ShowAero places it.
      Size = new Size(ChildForm.Width + 16, ChildForm.Height + 9);
      Location = new Point(ChildForm.Left - 8, ChildForm.Top - 1);
    }
  }
}
