/*
 * Encodes a name, a list of module values and optional dates into one encrypted string, and
 * decodes such a string back into the fields of an instance. BuildName builds the plain text from
 * the inside out. It starts with the name, adds an expiration layer and then a start/end date
 * layer, appends the comma-joined values between their tags, and wraps everything in two copies of
 * the marker before Crypto.Encrypt runs. Parse decrypts the folder field, peels those layers off
 * in reverse order while filling values, dates and flags, and finally compares what is left with
 * the name field. Parse reports every failure through the error text instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Win32;

internal sealed class FileNameInfo
{
    private const String NameMarker = "[[FILENAME-MARKER]]";
    private const String ValuesStart = "<modules-start>";
    private const String ValuesEnd = "<modules-end>";
    private const String DatePrefix = "DATE:";
    private const String ExpirationPrefix = "EXPR:";
    private const String DateFormat = "{0:yyyyMMdd}";
    private const String InvalidFormatError = "Invalid name format";
    private const String MissingValuesError = "Missing module list";
    private const String InvalidStartDateError = "Invalid start date";
    private const String InvalidDateError = "Invalid expiration date";

    private String name;
    /// <summary>
    /// Holds the encrypted text that Parse decodes; the name field holds the plain name the decoded
    /// remainder is compared with.
    /// </summary>
    private String folder;
    private Boolean hasDate;
    private System.DateTime date;
    private Boolean expired;
    private System.DateTime startDate;
    private System.DateTime endDate;
    private Boolean matches;
    private List<String> values = new List<String>();
    /// <summary>
    /// Stays empty while Parse succeeds; an early return sets it and leaves every field not yet
    /// reached at its default, such as matches being false.
    /// </summary>
    private String error = String.Empty;


    public FileNameInfo(String name, String folder)
    {
        setName(name);
        setFolder(folder);                        
    }

    public String GetName()
    {
        return name;
    }

    private void setName(String name)
    {
        this.name = name;
    }

    public String GetFolder()
    {
        return folder;
    }

    private void setFolder(String folder)
    {
        this.folder = folder;
    }

    public Boolean HasDate()
    {
        return hasDate;
    }

    public void SetHasDate(Boolean hasDate)
    {
        this.hasDate = hasDate;
    }

    public System.DateTime GetDate()
    {
        return date;
    }

    public void SetDate(System.DateTime date)
    {
        this.date = date;
    }

    public Boolean IsExpired()
    {
        return expired;
    }

    public void SetExpired(Boolean expired)
    {
        this.expired = expired;
    }

    public List<String> GetValues()
    {
        return values;
    }

    public void SetValues(List<String> values)
    {
        this.values = values;
    }

    public String GetError()
    {
        return error;
    }

    public void SetError(String error)
    {
        this.error = error;
    }

    public System.DateTime GetStartDate()
    {
        return startDate;
    }

    public void SetStartDate(System.DateTime startDate)
    {
        this.startDate = startDate;
    }

    public System.DateTime GetEndDate()
    {
        return endDate;
    }

    public void SetEndDate(System.DateTime endDate)
    {
        this.endDate = endDate;
    }

    public Boolean Matches()
    {
        return matches;
    }

    public void SetMatches(Boolean matches)
    {
        this.matches = matches;
    }

    /// <summary>
    /// The dates text is two yyyyMMdd stamps back to back, 16 characters, with the start date first
    /// and the end date second.
    /// </summary>
    private static System.DateTime ParseStartDate(String dates)
    {
        return ParseDate(dates.Substring(0, 8));
    }

    private static System.DateTime ParseEndDate(String dates)
    {
        return ParseDate(dates.Substring(8, 8));
    }

    /// <summary>
    /// Reads digits at fixed offsets, yyyy then MM then dd, and returns MinValue when a part is not
    /// a number; an out-of-range month or day makes the DateTime constructor throw instead, and
    /// Parse's catch reports that.
    /// </summary>
    private static System.DateTime ParseDate(String text)
    {
        int year;
        if (!int.TryParse(text.Substring(0, 4), out year))
            return System.DateTime.MinValue;

        int month;
        if (!int.TryParse(text.Substring(4, 2), out month))
            return System.DateTime.MinValue;

        int day;
        if (!int.TryParse(text.Substring(6, 2), out day))
            return System.DateTime.MinValue;

        // Setting 23:59:59 makes a date count as lasting through the whole of that day when it is
        // compared with the current time.
        return new System.DateTime(year, month, day, 23, 59, 59);
    }

    /// <summary>
    /// Ignores the time of day; Parse uses it against MinValue to detect a date that ParseDate
    /// could not read.
    /// </summary>
    internal static Boolean SameDay(System.DateTime first, System.DateTime second)
    {
        return first.Year == second.Year && first.Month == second.Month && first.Day == second.Day;
    }

    internal static void Parse(FileNameInfo info)
    {
        try
        {
            String text = Crypto.Decrypt(info.GetFolder());
            if (!text.StartsWith(NameMarker) || !text.EndsWith(NameMarker))
            {
                info.SetError(InvalidFormatError);
                return;
            }

            // Removes both markers, so marker+X+marker leaves X; a text shorter than two markers
            // that still starts and ends with one makes Substring throw, which the catch below
            // reports.
            text = text.Substring(NameMarker.Length, text.Length - 2 * NameMarker.Length);

            int valuesStart = text.IndexOf(ValuesStart);
            int valuesEnd = text.IndexOf(ValuesEnd);
            if (valuesStart == -1 || valuesEnd == -1)
            {
                info.SetError(MissingValuesError);
                return;
            }

            String valuesText = text.Substring(valuesStart + ValuesStart.Length, valuesEnd - valuesStart - ValuesStart.Length);
            // Empty entries are dropped, so A,,B gives two values and an empty block gives an
            // empty list.
            info.SetValues(valuesText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());

            // Cuts the values block out and joins the text on either side, leaving only the
            // prefixes, the name and the date digits.
            if (valuesStart > 0)
                text = text.Substring(0, valuesStart) + text.Substring(valuesEnd + ValuesEnd.Length);

            // DATE is the outermost layer BuildName adds, so it is peeled before EXPR; its two
            // dates are the last 16 characters.
            if (text.StartsWith(DatePrefix))
            {
                String dates = text.Substring(text.Length - 16);
                info.SetStartDate(ParseStartDate(dates));
                info.SetEndDate(ParseEndDate(dates));
                if (SameDay(info.GetStartDate(), System.DateTime.MinValue))
                {
                    info.SetError(InvalidStartDateError);
                    return;
                }
                // Example: DATE:EXPR:abc followed by 24 digits (37 characters) becomes
                // Substring(5, 16), which is EXPR:abc plus the 8 expiration digits.
                text = text.Substring(DatePrefix.Length, text.Length - DatePrefix.Length - 16);
            }

            if (text.StartsWith(ExpirationPrefix))
            {
                String expiration = text.Substring(text.Length - 8);
                info.SetDate(ParseDate(expiration));
                if (SameDay(info.GetDate(), System.DateTime.MinValue))
                {
                    info.SetError(InvalidDateError);
                    return;
                }
                info.SetHasDate(true);
                // Becomes expired only once the current time passes the end of the expiration day.
                info.SetExpired(info.GetDate().CompareTo(System.DateTime.Now) < 0);
                text = text.Substring(ExpirationPrefix.Length);
                text = text.Substring(0, text.Length - 8);
            }

            // String.Equals is ordinal and case-sensitive, so matches is set only by an exact
            // match with the name field.
            info.SetMatches(text.Equals(info.GetName()));
        }
        catch (Exception excep)
        {
            info.SetError(excep.Message);
        }
    }

    internal static String BuildName(String name, List<String> values, Boolean hasDate, System.DateTime date, int years, Boolean expires, int days)
    {
        String valuesText = ValuesStart + String.Join(",", values) + ValuesEnd;

        String result = name ?? String.Empty;

        if (expires)
        {
            // The expiration is counted from the current time plus days, not from the date
            // argument; the end date below is date plus years.
            String expiration = String.Format(DateFormat, System.DateTime.Now.AddDays(days));
            result = ExpirationPrefix + result + expiration;
        }

        if (hasDate)
        {
            String start = String.Format(DateFormat, date);
            String end = String.Format(DateFormat, date.AddYears(years));
            result = DatePrefix + result + start + end;
        }

        result += valuesText;
        result = NameMarker + result + NameMarker;

        return Crypto.Encrypt(result);
    }
}
