/*
 * Defines request kinds with explicit integer values and the constant report name and file name.
 */
namespace ReportUtil.Requests;

public enum RequestKind
{
    AllParameters = 0,
    AllMaterialParameters = 1,
    AllLayers = 2,
    AllCombinedViews = 3     
}

public static class Requests
{
    public const string REPORT_NAME = "internalMPNGReport";
    /// <summary>
    /// Compile-time interpolation gives internalMPNGReport.csv.
    /// </summary>
    public const string REPORT_FILE_NAME = $"{REPORT_NAME}.csv";
}
