/* Stand-in for dwmapi.dll: DwmIsCompositionEnabled (no desktop composition here). */
int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 0;
    return 0;
}
