using System;

/// <summary>
/// This class implement functionality to calculate the FNV-1a hash value of a given string
/// </summary>
internal sealed class HashHelper
{
    internal static uint ComputeHash(String str)
    {
        uint hash = 0;
        if (str != null)
        {
            hash = 0x811C9DC5;

            // The multiply is meant to wrap modulo 2^32, so unchecked keeps it from throwing under
            // checked builds.
            unchecked
            {
                for (int i = 0; i < str.Length; i++)
                {
                    hash = ((uint)str[i] ^ hash) * 0x01000193;

                }
            }
        }
        return hash;
    }
}
