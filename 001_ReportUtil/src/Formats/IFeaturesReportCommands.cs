/*
 * Declares seven SqliteCommand builders keyed by an integer id. The item index and the number of
 * matching features take ints. Feature name, id, type and parameter name and value take strings.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats
{
    public interface IFeaturesReportCommands
    {
        SqliteCommand ReportFeaturesItemIndexCommand(int id, int value);

        SqliteCommand ReportFeaturesFeatureNameCommand(int id, string value);

        /// <summary>
        /// The feature id is passed as a string, not as a number.
        /// </summary>
        SqliteCommand ReportFeaturesFeatureIdCommand(int id, string value);

        SqliteCommand ReportFeaturesFeatureTypeCommand(int id, string value);

        /// <summary>
        /// This count is int, unlike the long and uint counts in the other sets.
        /// </summary>
        SqliteCommand ReportFeaturesNumberOfMatchingFeaturesCommand(int id, int value);

        SqliteCommand ReportFeaturesFeatureParameterNameCommand(int id, string value);

        SqliteCommand ReportFeaturesFeatureParameterValueCommand(int id, string value);
    }
}
