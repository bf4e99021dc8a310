/*
 * Declares ten SqliteCommand builders, each taking an integer id and one value. Only the item
 * index builder takes an int. Every name-valued builder and both enabled flags take strings. An
 * implementer therefore receives the flags as text, not as bools.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface ICombinedStatesReportCommands {
        SqliteCommand ReportCombinedStatesItemIndexCommand(int id, int value);

        SqliteCommand ReportCombinedStatesCombStateNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesOrientationNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesSimprepNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesStyleStateNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesXsecNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesExplodeStateNameCommand(int id, string value);

        SqliteCommand ReportCombinedStatesLayerStateNameCommand(int id, string value);

        /// <summary>
        /// The enabled flags here are strings, unlike the bool flags used by the family-table
        /// builders.
        /// </summary>
        SqliteCommand ReportCombinedStatesAnnotationsEnabledCommand(int id, string value);

        SqliteCommand ReportCombinedStatesSupplementalGeometryEnabledCommand(int id, string value);
    }

}
