/*
 * TabControl subclass that adds no members or behaviour of its own.
 */
using System.Windows.Forms;

namespace BelreTo.Controls
{
  public class TwFlatTabControl : TabControl
  {
  }
}
