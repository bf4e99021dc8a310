/*
 * Declares six SqliteCommand builders that each take a dimension id and a dimension name plus one
 * typed value. Type and tolerance are strings, nominal and displayed values are doubles, and the
 * basic and inspection flags are bools.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IDimensionReportCommands {
        SqliteCommand ReportDimensionTypeCommand(int dimId, string dimName, string dimType);
        SqliteCommand ReportDimensionNominalValueCommand(int dimId, string dimName, double dimValue);
        SqliteCommand ReportDimensionDisplayedValueCommand(int dimId, string dimName, double dimValue);
        SqliteCommand ReportDimensionIsBasicCommand(int dimId, string dimName, bool isBasic);
        SqliteCommand ReportDimensionIsInspectionCommand(int dimId, string dimName, bool isInspection);
        SqliteCommand ReportDimensionToleranceCommand(int dimId, string dimName, string dimTol);
    }
}
