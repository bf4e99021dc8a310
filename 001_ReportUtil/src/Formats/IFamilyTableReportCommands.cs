/*
 * Declares twelve SqliteCommand builders keyed by an integer id. Instance counts are passed as
 * uint, so they cannot be negative. Recursion, sub-table, unregenerated and locked states are
 * bools, and names are strings. The item index is the only int value.
 */
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IFamilyTableReportCommands {
        /// <summary>
        /// Every count in this set is uint, so a caller holding a signed count must convert it
        /// before calling.
        /// </summary>
        SqliteCommand ReportFamilyTableNumFirstLevelInstancesCommand(int id, uint value);
        SqliteCommand ReportFamilyTableTotalNumInstancesCommand(int id, uint value);
        SqliteCommand ReportFamilyTableNumLockedInstancesCommand(int id, uint value);
        SqliteCommand ReportFamilyTableNumUnregenInstancesCommand(int id, uint value);
        SqliteCommand ReportFamilyTableIsRecursiveCommand(int id, bool value);
        /// <summary>
        /// The item index stays int even though the counts around it are uint.
        /// </summary>
        SqliteCommand ReportFamilyTableItemIndexCommand(int id, int value);
        SqliteCommand ReportFamilyTableInstanceNameCommand(int id, string value);
        SqliteCommand ReportFamilyTableFullNameCommand(int id, string value);
        SqliteCommand ReportFamilyTableHasSubFamilyTableCommand(int id, bool value);
        /// <summary>
        /// The sub-instance count is uint, like the table-level counts.
        /// </summary>
        SqliteCommand ReportFamilyTableNumberOfSubInstancesCommand(int id, uint value);
        SqliteCommand ReportFamilyTableIsUnregeneratedCommand(int id, bool value);
        SqliteCommand ReportFamilyTableIsLockedCommand(int id, bool value);
    }
}
