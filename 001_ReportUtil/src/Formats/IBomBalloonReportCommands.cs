/*
 * Declares five SqliteCommand builders keyed by an integer id: the item index takes an int value,
 * while the sheet, index, position and envelope builders take strings.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IBomBalloonReportCommands {
        SqliteCommand ReportBomBalloonItemIndexCommand(int id, int value);
        SqliteCommand ReportBomBalloonSheetCommand(int id, string value);
        SqliteCommand ReportBomBalloonIndexCommand(int id, string value);
        SqliteCommand ReportBomBalloonPositionCommand(int id, string value);
        SqliteCommand ReportBomBalloonEnvelopeCommand(int id, string value);
    }

}
