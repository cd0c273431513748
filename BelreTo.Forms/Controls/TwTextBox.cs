/*
 * TextBox carrying a settable style that none of its own code applies.
 */
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
  public class TwTextBox : TextBox
  {
    public ITwStyle Style { get; set; }
  }
}
