/// <summary>
/// An empty class whose public constructor takes no arguments and does nothing.
/// </summary>
public sealed class ReportModel
{
    public ReportModel()
    {
    }
}
