// Stand-in for the TWAIN library's global settings.
namespace TwainScanning
{
    public static class GlobalConfig
    {
        public static int MaxBMPResolution = 600;
        public static bool UseMemoryOptimization;
    }
}
