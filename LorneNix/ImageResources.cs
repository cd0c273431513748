using System.Drawing;
using System.Resources;

/// <summary>
/// The program's images, from ImageResources.resx (blank placeholder art).
/// </summary>
internal static class ImageResources
{
    private static readonly ResourceManager resourceManager = new ResourceManager("ImageResources", typeof(ImageResources).Assembly);

    internal static Bitmap AppSplashScreen
    {
        get { return (Bitmap)resourceManager.GetObject("AppSplashScreen"); }
    }
}
