/*
 * Decodes a license from a key and a hex string, checks it, and keeps the outcome in static fields
 * that are read through paired getters and setters. ApplyLicense is the entry point. It stores
 * both inputs, decodes them with DecryptLicenseData into pipe-separated fields, then runs three
 * checks in turn. Each failing check clears the licensed flag, sets a status message and stops.
 * All state is static and shared, so a later ApplyLicense call overwrites every value from an
 * earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

internal static class LicenseState
{
    private static string licenseKey;
    private static string hexKey;
    private static string customer;
    private static string email;
    private static DateTime timestamp;
    private static bool licensed;
    private static string statusMessage;
    private static bool activated;
    public static List<string> Features;
    private static DateTime lastCheck;
    private static bool evaluation;
    private static DateTime maintenanceEnd;
    private static DateTime purchaseDate;

    public static string GetLicenseKey()
    {
        return licenseKey;
    }
    public static void SetLicenseKey(string value)
    {
        licenseKey = value;
    }
    public static string GetHexKey()
    {
        return hexKey;
    }
    public static void SetHexKey(string value)
    {
        hexKey = value;
    }
    public static string GetCustomer()
    {
        return customer;
    }
    public static void SetCustomer(string value)
    {
        customer = value;
    }
    public static string GetEmail()
    {
        return email;
    }
    public static void SetEmail(string value)
    {
        email = value;
    }
    public static DateTime GetTimestamp()
    {
        return timestamp;
    }
    public static void SetTimestamp(DateTime value)
    {
        timestamp = value;
    }
    public static bool GetLicensed()
    {
        return licensed;
    }
    public static void SetLicensed(bool value)
    {
        licensed = value;
    }
    public static string GetStatusMessage()
    {
        return statusMessage;
    }
    public static void SetStatusMessage(string value)
    {
        statusMessage = value;
    }
    public static bool GetActivated()
    {
        return activated;
    }
    public static void SetActivated(bool value)
    {
        activated = value;
    }
    public static DateTime GetLastCheck()
    {
        return lastCheck;
    }
    public static void SetLastCheck(DateTime value)
    {
        lastCheck = value;
    }
    public static bool GetEvaluation()
    {
        return evaluation;
    }
    public static void SetEvaluation(bool value)
    {
        evaluation = value;
    }
    public static DateTime GetMaintenanceEnd()
    {
        return maintenanceEnd;
    }
    public static void SetMaintenanceEnd(DateTime value)
    {
        maintenanceEnd = value;
    }
    public static DateTime GetPurchaseDate()
    {
        return purchaseDate;
    }
    public static void SetPurchaseDate(DateTime value)
    {
        purchaseDate = value;
    }

    public static void ApplyLicense(string key, string hex)
    {
        SetLicenseKey(key);
        SetHexKey(hex);
        // The decoded text must hold at least three '|'-separated fields (time, customer, email).
        // Fewer fields throw IndexOutOfRangeException, and a non-numeric first field makes
        // long.Parse throw.
        string[] parts = DecryptLicenseData(key, hex).Split(new char[] { '|' });
        SetCustomer(parts[1]);
        SetEmail(parts[2]);
        // The first field is in milliseconds: multiplying by 10,000 gives ticks counted from year
        // 1, and adding 1969 years moves that origin to 1 January 1970. For example, 86400000
        // becomes 1970-01-02.
        var issued = new DateTime(long.Parse(parts[0]) * 10000L);
        SetTimestamp(issued.AddYears(1969));
        // Licensed starts true with an empty message, and each failing check below sets it back to
        // false.
        SetLicensed(true);
        SetStatusMessage(string.Empty);
        issued = GetTimestamp();
        // The issue time must fall within one day either side of the local clock, so a decoded key
        // is accepted only in a window of about two days around its time.
        if (issued.CompareTo(DateTime.Now.AddDays(-1)) < 0 || issued.CompareTo(DateTime.Now.AddDays(1)) > 0)
        {
            SetLicensed(false);
            SetStatusMessage(ResourceLoader.GetString(415313538));
            return;
        }
        FileNameInfo document = DocumentFactory.CreateDocument(key, GetEmail());
        Features = document.GetValues();
        // Features and these four values are stored before Matches is checked, so they keep these
        // values even when the license is rejected below.
        SetActivated(document.HasDate());
        SetEvaluation(document.IsExpired());
        SetPurchaseDate(document.GetEndDate());
        SetMaintenanceEnd(document.GetStartDate());
        if (!document.Matches())
        {
            SetStatusMessage(ResourceLoader.GetString(415313505) + document.GetError());
            SetLicensed(false);
            return;
        }
        Features = document.GetValues();
        // The last check needs the decoded customer name to appear verbatim in the feature list,
        // and List.Contains compares case-sensitively.
        if (!Features.Contains(GetCustomer()))
        {
            SetLicensed(false);
            SetStatusMessage(ResourceLoader.GetString(415313472));
            return;
        }
    }
    /// <summary>
    /// Each output character comes from one byte of the hex value, XORed with the low byte of every
    /// key character in turn. This equals XORing with one combined byte: key "AB" gives 0x41^0x42 =
    /// 0x03, so byte 0x4B decodes to 'H'. An empty key leaves the bytes unchanged.
    /// </summary>
    public static string DecryptLicenseData(string key, string hex)
    {
        int index, keyIndex;
        byte[] keyBytes = new byte[key.Length];
        // BigInteger.ToByteArray is little-endian, so reversing restores the order of the hex
        // digits. Leading zero bytes are not kept, and a leading digit of 8 or above makes the
        // parsed value negative.
        byte[] hexBytes = BigInteger.Parse(hex, System.Globalization.NumberStyles.HexNumber).ToByteArray().Reverse().ToArray();
        for (index = 0; index < key.Length; index++)
        {
            keyBytes[index] = (byte)key[index];
        }
        string result = string.Empty;
        foreach (byte value in hexBytes)
        {
            byte current = value;
            for (keyIndex = 0; keyIndex < keyBytes.Length; keyIndex++)
            {
                current = (byte)(current ^ keyBytes[keyIndex]);
            }
            result = result + ((char)current).ToString();
        }
        return result;
    }
}
