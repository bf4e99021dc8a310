/*
 * Declares four SqliteCommand builders keyed by an integer id: an int item index and string values
 * for layer name, element count and status.
 */
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface ILayersReportCommands {
        SqliteCommand ReportLayersItemIndexCommand(int id, int value);
        SqliteCommand ReportLayersLayerNameCommand(int id, string value);
        /// <summary>
        /// The element count is a string here, not a number.
        /// </summary>
        SqliteCommand ReportLayersLayerNumElemsCommand(int id, string value);
        SqliteCommand ReportLayersLayerStatusCommand(int id, string value);
    }
}
