/*
 * Button that keeps a style; its background takes the highlight colour only if ConfirmButtonStyle
 * is already true when SetTwStyle runs.
 */
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
  public class TwButton : Button
  {
    private ITwStyle style;
    public bool ConfirmButtonStyle { get; set; }

    public void SetTwStyle(ITwStyle twStyle)
    {
      style = twStyle;
      if (ConfirmButtonStyle)
        BackColor = twStyle.GetControlHighlightColor();
    }
  }
}
