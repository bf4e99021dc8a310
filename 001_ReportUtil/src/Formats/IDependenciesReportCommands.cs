/*
 * Declares six SqliteCommand builders keyed by an integer id. The first takes an int item index.
 * The other five take one string value each, covering dependency listings, paths, layouts and
 * missing dependencies.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IDependenciesReportCommands {
        /// <summary>
        /// This is the only builder in the set with an int value; the rest take strings.
        /// </summary>
        SqliteCommand ReportDependenciesItemIndexCommand(int id, int value);
        SqliteCommand ReportDependenciesAllDependencyCommand(int id, string value);
        SqliteCommand ReportDependenciesAllWithPathCommand(int id, string value);
        SqliteCommand ReportDependenciesOnlyPathCommand(int id, string value);
        SqliteCommand ReportDependenciesDependentLayoutCommand(int id, string value);
        SqliteCommand ReportDependenciesMissingDependencyCommand(int id, string value);
    }
}
