/*
 * Fixed palette: white for the fore colour, RGB 0, 120, 215 for highlights.
 */
using System.Drawing;

namespace BelreTo.Styles
{
  public class TwDefaultStyle : ITwStyle
  {
    public Color GetControlForeColor()
    {
      return Color.White;
    }

    public Color GetControlHighlightColor()
    {
      return Color.FromArgb(0, 120, 215);
    }
  }
}
