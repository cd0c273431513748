/*
 * Helpers for Aero detection and for scaling pixels by screen DPI, where 96 DPI is factor 1.
 */
using System;
using System.Drawing;
using BelreTo.Forms;

namespace BelreTo.Utils
{
  public static class TwUtil
  {
    public static bool IsAeroEnabled()
    {
      try
      {
        int enabled = 0;
        // Needs both a zero result and a nonzero flag; if the DWM library or entry point is
        // absent, the call throws and counts as disabled.
        return SizableForm.DwmIsCompositionEnabled(ref enabled) == 0 && enabled != 0;
      }
      catch (DllNotFoundException)
      {
        return false;
      }
      catch (EntryPointNotFoundException)
      {
        return false;
      }
    }

    public static float GetDPIScalingFactor()
    {
      using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
      {
        return g.DpiX / 96f;
      }
    }

    public static int GetDPIScaledValue(int value)
    {
      // Truncates: 10 at 144 DPI gives 15; 7 at 120 DPI gives 8.75, so 8.
      return (int)(value * GetDPIScalingFactor());
    }
  }
}
