/*
 * Adds nothing to TwPageView; its styling comes entirely from that base.
 */
namespace BelreTo.Controls
{
  public class TwImagePageView : TwPageView
  {
  }
}
