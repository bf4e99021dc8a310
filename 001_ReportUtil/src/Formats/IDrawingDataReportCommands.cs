/*
 * Declares SqliteCommand builders keyed by an integer id, split into two groups. The first group
 * takes a string model and sheet format plus long counts of sheets, dimensions, views and symbols.
 * The second group starts with an int item index and continues with string values for models,
 * views, symbols, notes and dimensions. An implementer must match each value type: counts arrive
 * as long, the item index as int, and everything else as text.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IDrawingDataReportCommands {
        SqliteCommand ReportDrawingDataActualModelCommand(int id, string value);
        /// <summary>
        /// Counts use long here, while the family-table counts use uint and the features count uses
        /// int.
        /// </summary>
        SqliteCommand ReportDrawingDataNumSheetsCommand(int id, long value);
        SqliteCommand ReportDrawingDataSheetFormatCommand(int id, string value);
        SqliteCommand ReportDrawingDataNumDimensionsCommand(int id, long value);
        SqliteCommand ReportDrawingDataNumDimensionsInSolidsCommand(int id, long value);
        SqliteCommand ReportDrawingDataNumViewsCommand(int id, long value);
        SqliteCommand ReportDrawingDataNumSymbolsCommand(int id, long value);

        /// <summary>
        /// The second group begins here; its only non-string value is this int item index.
        /// </summary>
        SqliteCommand ReportDrawingDataItemIndexCommand(int id, int value);
        SqliteCommand ReportDrawingDataAllModelCommand(int id, string value);
        SqliteCommand ReportDrawingDataAllModelNotDisplayedCommand(int id, string value);
        SqliteCommand ReportDrawingDataViewLineDisplayStyleCommand(int id, string value);
        SqliteCommand ReportDrawingDataViewOutsideSheetCommand(int id, string value);
        SqliteCommand ReportDrawingDataUsedSymbolCommand(int id, string value);
        SqliteCommand ReportDrawingDataSymbolPathCommand(int id, string value);
        SqliteCommand ReportDrawingDataDetailNoteCommand(int id, string value);
        SqliteCommand ReportDrawingDataDetailNoteFontCommand(int id, string value);
        SqliteCommand ReportDrawingDataDetailNoteOutsideSheetCommand(int id, string value);
        SqliteCommand ReportDrawingDataDimensionOutsideSheetCommand(int id, string value);

    }
}
