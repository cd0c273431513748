/*
 * Panel that, given a style, uses its fore colour as background (white under TwDefaultStyle).
 */
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
  public class TwPageView : Panel
  {
    private ITwStyle style;

    public void SetTwStyle(ITwStyle twStyle)
    {
      style = twStyle;
      BackColor = twStyle.GetControlForeColor();
    }
  }
}
