/*
 * Colour source that TwButton and TwPageView read when SetTwStyle is called.
 */
using System.Drawing;

namespace BelreTo.Styles
{
  public interface ITwStyle
  {
    Color GetControlForeColor();
    Color GetControlHighlightColor();
  }
}
