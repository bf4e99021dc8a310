/*
 * Declares SqliteCommand builders keyed by an integer id, split into two groups. The first group
 * covers single model values: names, paths and settings are strings, the file version and feature
 * count are ints, size is a long, density is a double and the modified flag is a bool. The view
 * transformation matrix is a nested list of doubles. The second group starts with an int item
 * index and continues with string values for features, cross sections, patterns and simplified
 * representations.
 */
using Microsoft.Data.Sqlite;
using System.Collections.Generic;

namespace ReportUtil.Formats {
    public interface IModelDataReportCommands {
        SqliteCommand ReportModelDataModelNameCommand(int id, string value);
        SqliteCommand ReportModelDataModelNameWithoutGenericCommand(int id, string value);
        SqliteCommand ReportModelDataFileVersionCommand(int id, int value);
        SqliteCommand ReportModelDataCommonNameCommand(int id, string value);
        SqliteCommand ReportModelDataReportedFileNameCommand(int id, string value);
        SqliteCommand ReportModelDataReportedPathCommand(int id, string value);
        /// <summary>
        /// Size is the only long in this set.
        /// </summary>
        SqliteCommand ReportModelDataReportedSizeCommand(int id, long value);
        /// <summary>
        /// The date is passed as a string, so its format is fixed by the caller.
        /// </summary>
        SqliteCommand ReportModelDataDateCommand(int id, string value);
        SqliteCommand ReportModelDataIsModifiedCommand(int id, bool value);
        SqliteCommand ReportModelDataAccuracyCommand(int id, string value);
        SqliteCommand ReportModelDataToleranceCommand(int id, string value);
        SqliteCommand ReportModelDataUnitSystemCommand(int id, string value);
        SqliteCommand ReportModelDataGenericNameCommand(int id, string value);
        /// <summary>
        /// Density is the only double in this set.
        /// </summary>
        SqliteCommand ReportModelDataDensityCommand(int id, double value);
        SqliteCommand ReportModelDataNumberOfFeaturesCommand(int id, int value);
        SqliteCommand ReportModelDataRegenerationStatusCommand(int id, string value);
        /// <summary>
        /// The matrix is a list of lists of doubles. The type does not force every inner list to
        /// have the same length.
        /// </summary>
        SqliteCommand ReportModelDataCurrentViewTransformationMatrixCommand(int id, IList<IList<double>> value);

        /// <summary>
        /// The second group begins here; its only non-string value is this int item index.
        /// </summary>
        SqliteCommand ReportModelDataItemIndexCommand(int id, int value);
        SqliteCommand ReportModelDataFirstNFeatureCommand(int id, string value);
        SqliteCommand ReportModelDataFlexibleFeatureCommand(int id, string value);
        SqliteCommand ReportModelDataCrossSectionCommand(int id, string value);
        SqliteCommand ReportModelDataPatternCommand(int id, string value);
        SqliteCommand ReportModelDataSimplifiedRepresentationCommand(int id, string value);

    }
}
