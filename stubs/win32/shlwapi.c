/* Stand-in for shlwapi.dll: ordinal #437 (IsOS). This host is no Windows server edition. */
int IsOS(int os) __asm__("\"#437\"");

int IsOS(int os)
{
    (void)os;
    return 0;
}
