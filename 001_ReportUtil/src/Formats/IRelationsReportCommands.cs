/*
 * Declares five SqliteCommand builders keyed by an integer id. The first takes an int item index,
 * and the other four take strings for relations, post-regeneration relations and their failure
 * states.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IRelationsReportCommands {
        SqliteCommand ReportRelationsItemIndexCommand(int id, int value);
        SqliteCommand ReportRelationsModelRelationCommand(int id, string value);
        SqliteCommand ReportRelationsModelPostRegenRelationCommand(int id, string value);
        SqliteCommand ReportRelationsModelRelationFailureStateCommand(int id, string value);
        SqliteCommand ReportRelationsModelRelationPostRegenFailureStateCommand(int id, string value);

    }
}
