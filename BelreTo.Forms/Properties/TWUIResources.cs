/*
 * Each property does a fresh lookup in one shared ResourceManager over this assembly's embedded
 * resources, giving a normal and a mouse-over image for each caption button.
 */
using System.Drawing;
using System.Resources;

namespace BelreTo.Properties
{
  /// <summary>
  /// TwForm's caption-button images from TWUIResources.resx; the art is a blank placeholder.
  /// </summary>
  public static class TWUIResources
  {
    /// <summary>
    /// The base name must match the embedded resource's qualified name, or every getter throws
    /// MissingManifestResourceException on first use.
    /// </summary>
    private static readonly ResourceManager resourceManager = new ResourceManager("BelreTo.Properties.TWUIResources", typeof(TWUIResources).Assembly);

    /// <summary>
    /// GetObject gives null for an absent key, and casting that null yields null rather than
    /// throwing.
    /// </summary>
    public static Bitmap FormButtonCloseMouseOver => (Bitmap)resourceManager.GetObject("FormButtonCloseMouseOver");
    public static Bitmap FromButtonClose => (Bitmap)resourceManager.GetObject("FromButtonClose");
    public static Bitmap FromButtonMinimizeMaximizeMouseOver => (Bitmap)resourceManager.GetObject("FromButtonMinimizeMaximizeMouseOver");
    public static Bitmap FormButtonMinimizeMaximize => (Bitmap)resourceManager.GetObject("FormButtonMinimizeMaximize");
    public static Bitmap FromButtonMinimizeToTaskbarMouseOver => (Bitmap)resourceManager.GetObject("FromButtonMinimizeToTaskbarMouseOver");
    public static Bitmap FormButtonMinimizeToTaskbar => (Bitmap)resourceManager.GetObject("FormButtonMinimizeToTaskbar");
  }
}
