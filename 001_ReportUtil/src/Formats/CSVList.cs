/*
 * Buffers report entries in memory and writes them as one CSV list whose columns combine those of
 * every partial report. AppendReportEntries stores each entry's action ID in _currentTask before
 * passing the entry to the base AppendReportEntries. Each Append override then calls GetReport,
 * which returns the PartialReport for the entry kind and that action ID, and adds cells or record
 * rows to it. Data rows from an earlier output file can be loaded and are re-emitted ahead of the
 * new data. SaveToFile maps each partial report's column titles onto the shared Columns set and
 * writes the header, the previous rows and the new rows in that order, so only entries appended
 * before it is called appear in its output.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.Globalization;
using System.IO;
using System.Linq;
using nietras.SeparatedValues;
using ReportUtil.Reports;

namespace ReportUtil.Formats
{
    /// <summary>
    /// Works with streams through LoadFromPreviousFile(Stream) and SaveToFile(Stream); the
    /// file-name overloads wrap these with the header load and save.
    /// </summary>
    public sealed class CSVList : AbsCSVReportFormat, IMemoryReportFormat
    {
        /// <summary>
        /// Entries go to the base one at a time so that _currentTask holds the matching action ID
        /// while each one is handled. Passing the whole sequence at once would file every entry
        /// under whatever ID _currentTask held beforehand.
        /// </summary>
        public override void AppendReportEntries(IEnumerable<ReportEntry> entries)
        {
            foreach (var entry in entries)
            {
                _currentTask = entry.ActionID;
                base.AppendReportEntries([entry]);
            }
        }

        /// <summary>
        /// Holds one PartialReport per kind and action ID pair, so the same report kind run by two
        /// actions builds two separate tables. Only GetReport fills it.
        /// </summary>
        private readonly Dictionary<(ReportEntry.Kind Kind, string ActionID), PartialReport>
            _reports = new();

        /// <summary>
        /// Keys in the order GetReport first created them. SaveToFile walks this list rather than
        /// the dictionary, whose enumeration order is not guaranteed, so the output follows arrival
        /// order.
        /// </summary>
        private readonly List<(ReportEntry.Kind Kind, string ActionID)> _reportOrder = new();

        /// <summary>
        /// Holds the action ID of the entry being appended; AppendReportEntries sets it and
        /// GetReport reads it.
        /// </summary>
        private string _currentTask = "";

        /// <summary>
        /// Returns the report for the given kind and the current action, creating it on first use.
        /// The flags and key headers only take effect at creation, so later calls for the same key
        /// cannot change them. When the headers argument is omitted, the report gets an empty
        /// key-header array. Each Append override calls this once, at its start, before adding
        /// anything.
        /// </summary>
        private PartialReport GetReport(
            ReportEntry.Kind kind,
            bool saveModelName,
            bool allowDuplicateRows,
            params string[] headers
        )
        {
            var key = (kind, _currentTask);

            if (!_reports.TryGetValue(key, out var report))
            {
                report = new PartialReport(saveModelName, allowDuplicateRows, headers);
                _reports.Add(key, report);
                _reportOrder.Add(key);
            }

            // Reapplied on every call, not only at creation, so the report picks up NumberCulture
            // as it stands when each entry arrives. BeginEntry then runs once per entry for that
            // report.
            report.NumberFormatProvider = NumberCulture;
            report.BeginEntry();
            return report;
        }

        /// <summary>
        /// Holds the data rows of a previously written file with its header excluded; SaveToFile
        /// writes them before any new rows.
        /// </summary>
        private readonly List<string[]> _previousRows = new();
        /// <summary>
        /// True when the previous file had at least one record. This forces a header row on save
        /// even if there are no data rows.
        /// </summary>
        private bool _hasPreviousHeader;

        public CSVList() { }

        public CSVList(ParseResult context)
            : base(context) { }

        /// <summary>
        /// Registers the line-break, separator, encoding, SeparateModels and ReplaceDot options on
        /// the CSVList subcommand. The ParseResult constructor hands the parsed command to the
        /// base.
        /// </summary>
        public static Command BuildCommand()
        {
            var command = new Command("CSVList", "Generate a CSV List report");
            command.Add(LineBreakOption);
            command.Add(SeparatorOption);
            command.Add(EncodingOption);
            command.Add(SeparateModelsOption);
            command.Add(ReplaceDotOption);
            return command;
        }

        // IMemoryReportFormat

        public void LoadFromPreviousFile(Stream inStream)
        {
            // The first record is taken as the old header and dropped, and the rest are kept as
            // read. For example, a header plus three data rows leaves three rows and
            // _hasPreviousHeader true. An empty file leaves no rows and false.
            var records = ReadPreviousRecords(inStream);
            _hasPreviousHeader = records.Count > 0;
            // Clearing first makes a second load replace the earlier rows instead of adding to
            // them.
            _previousRows.Clear();
            _previousRows.AddRange(records.Skip(1));
        }

        public override void LoadFromPreviousFile(string filename)
        {
            // LoadHeader gets the file name before the file is opened for its rows. FileMode.Open
            // throws if the file does not exist.
            LoadHeader(filename);
            using var reportFileStream = new FileStream(filename, FileMode.Open);
            LoadFromPreviousFile(reportFileStream);
        }

        public override void SaveToFile(string filename)
        {
            // FileMode.Create overwrites an existing file. The stream is disposed, which closes
            // the file, before SaveHeader runs on the same name.
            using (var stream = new FileStream(filename, FileMode.Create))
                SaveToFile(stream);

            SaveHeader(filename);
        }

        public void SaveToFile(Stream outStream)
        {
            // Runs before the mappings are built. When IncludeFileNameInReport is set, each
            // mapping sends local column 0 straight to global column 0 without resolving it.
            Columns.EnsureModelColumn(IncludeFileNameInReport);

            // Each table is fetched once and treated as a header row (index 0) followed by data
            // rows (index 1 on).
            var reports = _reportOrder.Select(key => (Key: key, Table: _reports[key].GetTable()))
                .ToArray();

            var tableMappings = new List<int[]>();
            foreach (var (key, table) in reports)
            {
                // Maps each local column index to its index in the shared Columns set. For
                // example, local titles Model, Name and Value could map to [0, 2, 5] if Name and
                // Value resolve to global columns 2 and 5.
                var perReportMapping = new int[table[0].Count];
                for (var i = 0; i < perReportMapping.Length; i++)
                {
                    // Column 0 holds the model name when IncludeFileNameInReport is set and is
                    // pinned there. Every other title is resolved together with the report's
                    // action ID, so Resolve decides whether equal titles from different actions
                    // share a column.
                    perReportMapping[i] =
                        IncludeFileNameInReport && i == 0
                            ? 0
                            : Columns.Resolve(table[0][i], key.ActionID, table[0][i]);
                }

                tableMappings.Add(perReportMapping);
            }

            // The header is written by hand below, so Sep's automatic header is turned off. Only
            // the first character of Separator is used; the text writer sets encoding and line break.
            using var writer = Sep.Writer(o => o with
            {
                Escape = true,
                WriteHeader = false,
                Sep = Sep.New(Separator[0]),
            }).To(new StreamWriter(outStream, FileEncoding) { NewLine = LineBreak });

            // Read only after every Resolve call. Its count sets the width of every row written
            // below.
            var headers = Columns.Titles;
            Console.WriteLine($"Writing CSV List Report with Headers: {string.Join(", ", headers)}");

            // A header is written only if rows will follow it or the previous file had one. For
            // example, with no previous file and every table holding only its header row (Count
            // 1), the else branch runs. Because _previousRows is empty and no table has data rows,
            // the loops below then write nothing and the output has no rows at all.
            if (_hasPreviousHeader || _previousRows.Count > 0 ||
                reports.Any(r => r.Table.Count > 1))
            {
                using var headerRow = writer.NewRow();
                for (var i = 0; i < headers.Count; i++)
                    headerRow[i].Set(headers[i]);
            }
            else
            {
                Columns.Initialize([], null, false, MetadataWarning);
            }

            foreach (var previousRow in _previousRows)
            {
                using var row = writer.NewRow();
                for (var i = 0; i < headers.Count; i++)
                {
                    // Previous rows are matched to the current headers by position, not by title.
                    // A short row is padded with empty cells, and cells beyond headers.Count are
                    // dropped. For example, with four headers a previous row of three cells is
                    // written with an empty fourth cell.
                    var value = i < previousRow.Length ? previousRow[i] : "";
                    // When the model column is included it is written as read; every other cell
                    // goes through FormatNumericValue, as new data cells do below.
                    row[i].Set(IncludeFileNameInReport && i == 0 ? value : FormatNumericValue(value));
                }
            }

            // Reports are written in _reportOrder order, and each table's data rows in their own
            // stored order.
            for (var reportIdx = 0; reportIdx < reports.Length; reportIdx++)
            {
                var table = reports[reportIdx].Table;
                var mapping = tableMappings[reportIdx];
                for (var r = 1; r < table.Count; r++)
                {
                    using var row = writer.NewRow();

                    // Every column is first set to empty so the row spans the full header width.
                    // Only this report's cells are then overwritten at their mapped positions, and
                    // the other reports' columns stay blank.
                    for (var i = 0; i < headers.Count; i++)
                        row[i].Set("");

                    // For example, a table row of three cells with mapping [0, 2, 5] fills columns
                    // 0, 2 and 5; columns 1, 3 and 4 stay empty.
                    for (var i = 0; i < table[r].Count; i++)
                    {
                        var value = table[r][i];
                        row[mapping[i]].Set(
                            IncludeFileNameInReport && i == 0 ? value : FormatNumericValue(value)
                        );
                    }
                }
            }

            // Flushes before the using declarations dispose the writer at the end of the method.
            writer.Flush();
        }

        /// <summary>
        /// Declares one key header, PARAM_NAME_COLUMN, and every AddCell below passes
        /// ParameterTitle as the matching key value. Duplicate rows are disallowed. Each attribute
        /// is added only when non-null, so a missing one adds no cell.
        /// </summary>
        protected override void AppendParameterReportEntry(ParameterReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false,
                [ParameterReportEntry.PARAM_NAME_COLUMN]
            );

            if (entry.ParameterValue is not null)
                report.AddCell(
                    "Value",
                    entry.ModelFile,
                    entry.ParameterValue,
                    entry.ParameterTitle
                );

            if (entry.ParameterType is not null)
                report.AddCell(
                    "Type",
                    entry.ModelFile,
                    entry.ParameterType,
                    entry.ParameterTitle
                );

            if (entry.ParameterDesignated is not null)
                report.AddCell(
                    "Is designated",
                    entry.ModelFile,
                    entry.ParameterDesignated.Value,
                    entry.ParameterTitle
                );

            if (entry.ParameterDescription is not null)
                report.AddCell(
                    "Description",
                    entry.ModelFile,
                    entry.ParameterDescription,
                    entry.ParameterTitle
                );

            if (entry.ParameterRelated is not null)
                report.AddCell(
                    "Is relation driven",
                    entry.ModelFile,
                    entry.ParameterRelated,
                    entry.ParameterTitle
                );

            if (entry.ParameterRestricted is not null)
                report.AddCell(
                    "Restriction type",
                    entry.ModelFile,
                    entry.ParameterRestricted,
                    entry.ParameterTitle
                );

            if (entry.ParameterUnit is not null)
                report.AddCell(
                    "Unit",
                    entry.ModelFile,
                    entry.ParameterUnit,
                    entry.ParameterTitle
                );
        }

        /// <summary>
        /// Declares one key header, DIMENSION_NAME_COLUMN; each cell passes the dimension label as
        /// its key value, and duplicates are disallowed.
        /// </summary>
        protected override void AppendDimensionsReportEntry(DimensionsReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false,
                [DimensionsReportEntry.DIMENSION_NAME_COLUMN]
            );

            // A null dimension name becomes an empty label, so the key value is never null.
            var dimensionLabel = entry.DimensionName ?? "";

            // The name gets its own column only when ExplicitlyReportName is true, and null counts
            // as false. The label is still the key value in every case.
            if (entry.ExplicitlyReportName ?? false)
                report.AddCell(
                    "Name",
                    entry.ModelFile,
                    dimensionLabel,
                    dimensionLabel
                );

            if (entry.DimensionType is not null)
                report.AddCell(
                    "Type",
                    entry.ModelFile,
                    entry.DimensionType,
                    dimensionLabel
                );

            if (entry.NominalValue is not null)
                report.AddCell(
                    "Nominal Value",
                    entry.ModelFile,
                    entry.NominalValue.Value,
                    dimensionLabel
                );

            if (entry.DisplayedValue is not null)
                report.AddCell(
                    "Displayed Value",
                    entry.ModelFile,
                    entry.DisplayedValue.Value,
                    dimensionLabel
                );

            // Converted with the invariant culture, so the cell is True or False whatever
            // NumberCulture is.
            if (entry.IsBasic is not null)
                report.AddCell(
                    "Is Basic",
                    entry.ModelFile,
                    entry.IsBasic.Value.ToString(CultureInfo.InvariantCulture),
                    dimensionLabel
                );

            if (entry.IsInspection is not null)
                report.AddCell(
                    "Is Inspection",
                    entry.ModelFile,
                    entry.IsInspection.Value.ToString(CultureInfo.InvariantCulture),
                    dimensionLabel
                );

            if (entry.Tolerance is not null)
                report.AddCell(
                    "Tolerance",
                    entry.ModelFile,
                    entry.Tolerance,
                    dimensionLabel
                );
        }

        /// <summary>
        /// Uses AddRecordRow instead of AddCell and declares no key headers, with duplicates
        /// allowed. The annotation ID, as invariant-culture text or null when absent, is passed
        /// both as the second argument and as the Annotation ID column value.
        /// </summary>
        protected override void AppendAnnotationsReportEntry(AnnotationsReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );
            report.AddRecordRow(
                entry.ModelFile,
                entry.AnnotationId?.ToString(CultureInfo.InvariantCulture),
                ("Annotation ID",
                    entry.AnnotationId?.ToString(CultureInfo.InvariantCulture)),
                ("Annotation Name", entry.AnnotationName),
                ("Annotation Value", entry.AnnotationValue),
                ("Annotation Type", entry.AnnotationType)
            );
        }

        /// <summary>
        /// Same shape as the annotation report: the sheet number text is passed both as the second
        /// argument and as the Sheet Number column value.
        /// </summary>
        protected override void AppendDrawingFormatsReportEntry(
            DrawingFormatsReportEntry entry
        )
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );
            report.AddRecordRow(
                entry.ModelFile,
                entry.SheetNumber?.ToString(CultureInfo.InvariantCulture),
                ("Format", entry.Format),
                ("Sheet Number",
                    entry.SheetNumber?.ToString(CultureInfo.InvariantCulture)),
                ("Size", entry.Size)
            );
        }

        /// <summary>
        /// Adds one cell per non-null drawing statistic, with no key headers and duplicates
        /// disallowed.
        /// </summary>
        protected override void AppendDrawingDataReportEntry(DrawingDataReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.ActualModel is not null)
                report.AddCell(
                    "Current Model",
                    entry.ModelFile,
                    entry.ActualModel
                );

            if (entry.AllModels is not null)
                report.AddCell(
                    "Drawing Model",
                    entry.ModelFile,
                    entry.AllModels
                );

            if (entry.AllModelsNotDisplayed is not null)
                report.AddCell(
                    "Undisplayed models",
                    entry.ModelFile,
                    entry.AllModelsNotDisplayed
                );

            // When the sheet format is known, the count goes into a column whose title includes
            // it: format A3 gives Number of sheets in A3, a distinct title per format. Without a
            // format the plain title is used, and nothing is added when NumSheets is null.
            if (entry.NumSheets is not null && entry.SheetFormat is not null)
                report.AddCell(
                    string.Concat("Number of sheets in ", entry.SheetFormat),
                    entry.ModelFile,
                    entry.NumSheets.Value
                );
            else if (entry.NumSheets is not null)
                report.AddCell(
                    "Number of sheets",
                    entry.ModelFile,
                    entry.NumSheets.Value
                );

            if (entry.NumDimensions is not null)
                report.AddCell(
                    "Number of dimensions",
                    entry.ModelFile,
                    entry.NumDimensions.Value
                );

            if (entry.NumDimensionsInSolids is not null)
                report.AddCell(
                    "Number of solid dimensions",
                    entry.ModelFile,
                    entry.NumDimensionsInSolids.Value
                );

            if (entry.NumViews is not null)
                report.AddCell(
                    "Number of views",
                    entry.ModelFile,
                    entry.NumViews.Value
                );

            if (entry.NumSymbols is not null)
                report.AddCell(
                    "Number of symbols",
                    entry.ModelFile,
                    entry.NumSymbols.Value
                );

            if (entry.ViewLineDisplayStyle is not null)
                report.AddCell(
                    "Line Display Style",
                    entry.ModelFile,
                    entry.ViewLineDisplayStyle
                );

            if (entry.ViewsOutsideSheet is not null)
                report.AddCell(
                    "View outside sheets",
                    entry.ModelFile,
                    entry.ViewsOutsideSheet
                );

            if (entry.UsedSymbols is not null)
                report.AddCell(
                    "Symbol",
                    entry.ModelFile,
                    entry.UsedSymbols
                );

            if (entry.SymbolPaths is not null)
                report.AddCell(
                    "Symbol path",
                    entry.ModelFile,
                    entry.SymbolPaths
                );

            if (entry.DetailNotes is not null)
                report.AddCell(
                    "Note",
                    entry.ModelFile,
                    entry.DetailNotes
                );

            if (entry.DetailNotesFonts is not null)
                report.AddCell(
                    "Font",
                    entry.ModelFile,
                    entry.DetailNotesFonts
                );

            if (entry.DetailNotesOutsideSheet is not null)
                report.AddCell(
                    "Note outside sheets",
                    entry.ModelFile,
                    entry.DetailNotesOutsideSheet
                );

            if (entry.DimensionsOutsideSheets is not null)
                report.AddCell(
                    "Dimension outside sheets",
                    entry.ModelFile,
                    entry.DimensionsOutsideSheets
                );
        }

        /// <summary>
        /// Unlike the drawing-data report, this one allows duplicates. Each of the four relation
        /// fields is added only when present.
        /// </summary>
        protected override void AppendRelationsReportEntry(RelationsReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );
            if (entry.ModelRelations is not null)
                report.AddCell(
                    "Relations",
                    entry.ModelFile,
                    entry.ModelRelations
                );

            if (entry.ModelPostRegenRelations is not null)
                report.AddCell(
                    "Post-Regen Relations",
                    entry.ModelFile,
                    entry.ModelPostRegenRelations
                );

            if (entry.ModelRelationFailureState is not null)
                report.AddCell(
                    "Relations Failure State",
                    entry.ModelFile,
                    entry.ModelRelationFailureState
                );

            if (entry.ModelRelationPostRegenFailureState is not null)
                report.AddCell(
                    "Post-Regen Relations Failure State",
                    entry.ModelFile,
                    entry.ModelRelationPostRegenFailureState
                );
        }

        /// <summary>
        /// The column title comes from the entry itself, so titles are not fixed here. Both title
        /// and value must be non-null, or the entry adds nothing beyond the BeginEntry done in
        /// GetReport.
        /// </summary>
        protected override void AppendUniversalReportEntry(UniversalReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );

            if (entry.ColumnTitle is not null && entry.ColumnValue is not null)
                report.AddCell(
                    entry.ColumnTitle,
                    entry.ModelFile,
                    entry.ColumnValue
                );
        }

        /// <summary>
        /// Declares one key header, Column Header, and every cell passes the entry's column header
        /// (empty when null) as its key value.
        /// </summary>
        protected override void AppendDrawingTablesReportEntry(DrawingTablesReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true,
                ["Column Header"]
            );

            string[] headerRow = [entry.ColumnHeader ?? ""];

            // The cell content is always added, as an empty string when null. Position, sheet
            // number and page count are optional.
            report.AddCell(
                "Table Cell Content",
                entry.ModelFile,
                entry.TableCellContent ?? "",
                headerRow
            );

            // Each position component goes through FormatNumber and the results are joined with a
            // comma and space. For example, three components become one cell of the form x, y, z.
            if (entry.TablePosition is not null)
                report.AddCell(
                    "Table Position",
                    entry.ModelFile,
                    string.Join(", ", entry.TablePosition.Select(FormatNumber)),
                    headerRow
                );

            if (entry.SheetNumber is not null)
                report.AddCell(
                    "Sheet Number",
                    entry.ModelFile,
                    entry.SheetNumber.Value,
                    headerRow
                );

            if (entry.TablePageCount is not null)
                report.AddCell(
                    "Table Page Count",
                    entry.ModelFile,
                    entry.TablePageCount.Value,
                    headerRow
                );
        }

        /// <summary>
        /// Adds one cell per non-null model property, with no key headers and duplicates
        /// disallowed.
        /// </summary>
        protected override void AppendModelDataReportEntry(ModelDataReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.ModelName is not null)
                report.AddCell(
                    "Model name",
                    entry.ModelFile,
                    entry.ModelName
                );

            if (entry.ModelNameWithoutGeneric is not null)
                report.AddCell(
                    "Model name without generic",
                    entry.ModelFile,
                    entry.ModelNameWithoutGeneric
                );

            // Cast to long before being added, as NumberOfFeatures is below.
            if (entry.FileVersion is not null)
                report.AddCell(
                    "File Version",
                    entry.ModelFile,
                    (long)entry.FileVersion.Value
                );

            if (entry.CommonName is not null)
                report.AddCell(
                    "Common name",
                    entry.ModelFile,
                    entry.CommonName
                );

            if (entry.ReportedFileName is not null)
                report.AddCell(
                    "File Name",
                    entry.ModelFile,
                    entry.ReportedFileName
                );

            if (entry.ReportedPath is not null)
                report.AddCell(
                    "Path",
                    entry.ModelFile,
                    entry.ReportedPath
                );

            if (entry.ReportedSize is not null)
                report.AddCell(
                    "Size",
                    entry.ModelFile,
                    entry.ReportedSize.Value
                );

            if (entry.Date is not null)
                report.AddCell(
                    "Date",
                    entry.ModelFile,
                    entry.Date
                );

            if (entry.IsModified is not null)
                report.AddCell(
                    "Modified",
                    entry.ModelFile,
                    entry.IsModified.Value
                );

            if (entry.Accuracy is not null)
                report.AddCell(
                    "Accuracy",
                    entry.ModelFile,
                    entry.Accuracy
                );

            if (entry.Tolerance is not null)
                report.AddCell(
                    "Tolerance",
                    entry.ModelFile,
                    entry.Tolerance
                );

            if (entry.UnitSystem is not null)
                report.AddCell(
                    "Unit System",
                    entry.ModelFile,
                    entry.UnitSystem
                );

            if (entry.GenericName is not null)
                report.AddCell(
                    "Generic Name",
                    entry.ModelFile,
                    entry.GenericName
                );

            if (entry.Density is not null)
                report.AddCell(
                    "Density",
                    entry.ModelFile,
                    entry.Density.Value
                );

            if (entry.NumberOfFeatures is not null)
                report.AddCell(
                    "Number of Features",
                    entry.ModelFile,
                    (long)entry.NumberOfFeatures.Value
                );

            if (entry.FirstNFeatures is not null)
                report.AddCell(
                    "Feature",
                    entry.ModelFile,
                    entry.FirstNFeatures
                );

            if (entry.FlexibleFeatures is not null)
                report.AddCell(
                    "Flexible Feature",
                    entry.ModelFile,
                    entry.FlexibleFeatures
                );

            if (entry.CrossSections is not null)
                report.AddCell(
                    "Cross Section",
                    entry.ModelFile,
                    entry.CrossSections
                );

            if (entry.Patterns is not null)
                report.AddCell(
                    "Pattern",
                    entry.ModelFile,
                    entry.Patterns
                );

            if (entry.SimplifiedRepresentations is not null)
                report.AddCell(
                    "Simplified Representation",
                    entry.ModelFile,
                    entry.SimplifiedRepresentations
                );

            if (entry.RegenerationStatus is not null)
                report.AddCell(
                    "Regeneration Status",
                    entry.ModelFile,
                    entry.RegenerationStatus
                );

            // FlattenMatrix turns the view matrix into the single value stored in this cell.
            if (entry.CurrentViewTransformationMatrix is not null)
                report.AddCell(
                    "View Transformation",
                    entry.ModelFile,
                    FlattenMatrix(entry.CurrentViewTransformationMatrix)
                );
        }

        /// <summary>
        /// Allows duplicates and writes one cell holding the mock ID.
        /// </summary>
        protected override void AppendTestReport(ReportEntry.MockReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );
            // The title includes the action ID, so action A1 gives the title Mock Report A1 and
            // mock entries from different actions use different titles.
            report.AddCell("Mock Report " + entry.ActionID, entry.ModelFile, (long)entry.MockId);
        }

        /// <summary>
        /// Allows duplicates and adds the material list and current material when each is present.
        /// </summary>
        protected override void AppendReportMaterialsEntry(MaterialsReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );

            if (entry.AllMaterials is not null)
                report.AddCell(
                    "Material",
                    entry.ModelFile,
                    entry.AllMaterials
                );

            if (entry.CurrentMaterial is not null)
                report.AddCell(
                    "Current Material",
                    entry.ModelFile,
                    entry.CurrentMaterial
                );
        }

        protected override void AppendReportFeaturesEntry(FeaturesReportEntry entry)
        {
            // Declares two key headers, Feature ID and Feature Parameter Name. Every AddCell below
            // supplies exactly two key values to match.
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true,
                ["Feature ID", "Feature Parameter Name"]
            );

            // Whole-feature attributes use two empty key values. This keeps them apart from
            // parameter cells, which carry a real feature ID and parameter name.
            if (entry.FeatureName is not null)
                report.AddCell(
                    "Feature Name",
                    entry.ModelFile,
                    entry.FeatureName,
                    ["", ""]
                );

            if (entry.FeatureIds is not null)
                report.AddCell(
                    "Feature Id",
                    entry.ModelFile,
                    entry.FeatureIds,
                    ["", ""]
                );

            if (entry.FeatureType is not null)
                report.AddCell(
                    "Feature Type",
                    entry.ModelFile,
                    entry.FeatureType,
                    ["", ""]
                );

            if (entry.NumberOfMatchingFeatures is not null)
                report.AddCell(
                    "Number of Features",
                    entry.ModelFile,
                    (long)entry.NumberOfMatchingFeatures.Value,
                    ["", ""]
                );

            // Added only when the parameter name, its feature's name and the feature ID are all
            // present. The feature name is stored under that ID and parameter-name pair.
            if (entry.FeatureParameterName is not null && entry.FeatureParameterNameFeature is not null && entry.FeatureID is not null)
                report.AddCell(
                    "Feature Name",
                    entry.ModelFile,
                    entry.FeatureParameterNameFeature,
                    [entry.FeatureID, entry.FeatureParameterName]
                );

            // A parameter value needs its feature name, the feature ID and the parameter name.
            // Both the feature name and the value are written under the same key pair.
            if (entry.FeatureParameterValue is not null && entry.FeatureParameterValueFeature is not null
                && entry.FeatureID is not null && entry.FeatureParameterValueParamName is not null)
            {
                report.AddCell(
                    "Feature Name",
                    entry.ModelFile,
                    entry.FeatureParameterValueFeature,
                    [entry.FeatureID, entry.FeatureParameterValueParamName]
                );

                report.AddCell(
                    "Feature Parameter Value",
                    entry.ModelFile,
                    entry.FeatureParameterValue,
                    [entry.FeatureID, entry.FeatureParameterValueParamName]
                );
            }
        }

        /// <summary>
        /// Allows duplicates; each dependency list is added only when present.
        /// </summary>
        protected override void AppendReportDependenciesEntry(DependenciesReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );

            if (entry.AllDependencies is not null)
                report.AddCell(
                    "Dependency",
                    entry.ModelFile,
                    entry.AllDependencies
                );

            if (entry.AllWithPath is not null)
                report.AddCell(
                    "Dependency with path",
                    entry.ModelFile,
                    entry.AllWithPath
                );

            if (entry.OnlyPaths is not null)
                report.AddCell(
                    "Dependency path",
                    entry.ModelFile,
                    entry.OnlyPaths
                );

            if (entry.DependentLayouts is not null)
                report.AddCell(
                    "Layout dependency",
                    entry.ModelFile,
                    entry.DependentLayouts
                );

            if (entry.MissingDependencies is not null)
                report.AddCell(
                    "Missing dependency",
                    entry.ModelFile,
                    entry.MissingDependencies
                );
        }

        /// <summary>
        /// Allows duplicates; sheets, indexes, positions and envelopes are each added only when
        /// present.
        /// </summary>
        protected override void AppendBomBalloonsReportEntry(ReportBomBalloonsEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );
            if (entry.Sheets is not null)
                report.AddCell(
                    "BOM Balloon Sheet",
                    entry.ModelFile,
                    entry.Sheets
                );

            if (entry.Indexes is not null)
                report.AddCell(
                    "BOM Balloon Index",
                    entry.ModelFile,
                    entry.Indexes
                );

            if (entry.Positions is not null)
                report.AddCell(
                    "BOM Balloon Position",
                    entry.ModelFile,
                    entry.Positions
                );

            if (entry.Envelopes is not null)
                report.AddCell(
                    "BOM Balloon Envelope",
                    entry.ModelFile,
                    entry.Envelopes
                );
        }

        /// <summary>
        /// Duplicates are disallowed, and each state name or flag is added only when non-null.
        /// </summary>
        protected override void AppendCombinedStatesReportEntry(
            CombinedStatesReportEntry entry
        )
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.CombStateName is not null)
                report.AddCell(
                    "Comb View",
                    entry.ModelFile,
                    entry.CombStateName
                );

            if (entry.OrientationName is not null)
                report.AddCell(
                    "Orientation",
                    entry.ModelFile,
                    entry.OrientationName
                );

            if (entry.SimprepName is not null)
                report.AddCell(
                    "Simp Rep",
                    entry.ModelFile,
                    entry.SimprepName
                );

            if (entry.StyleStateName is not null)
                report.AddCell(
                    "Style State",
                    entry.ModelFile,
                    entry.StyleStateName
                );

            if (entry.XsecName is not null)
                report.AddCell(
                    "Cross-Section",
                    entry.ModelFile,
                    entry.XsecName
                );

            if (entry.ExplodeStateName is not null)
                report.AddCell(
                    "Explode State",
                    entry.ModelFile,
                    entry.ExplodeStateName
                );

            if (entry.LayerStateName is not null)
                report.AddCell(
                    "Layer State",
                    entry.ModelFile,
                    entry.LayerStateName
                );

            if (entry.AnnotationsEnabled is not null)
                report.AddCell(
                    "Annotations",
                    entry.ModelFile,
                    entry.AnnotationsEnabled
                );

            if (entry.SupplementalGeometryEnabled is not null)
                report.AddCell(
                    "Supplemental Geometry",
                    entry.ModelFile,
                    entry.SupplementalGeometryEnabled
                );
        }

        /// <summary>
        /// Duplicates are disallowed, and the layer name, element count and status are each added
        /// only when present.
        /// </summary>
        protected override void AppendLayersReportEntry(LayersReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.LayerName is not null)
                report.AddCell(
                    "Layer",
                    entry.ModelFile,
                    entry.LayerName
                );

            if (entry.LayerNumElems is not null)
                report.AddCell(
                    "Elements",
                    entry.ModelFile,
                    entry.LayerNumElems
                );

            if (entry.LayerStatus is not null)
                report.AddCell(
                    "Status",
                    entry.ModelFile,
                    entry.LayerStatus
                );
        }

        /// <summary>
        /// Duplicates are disallowed, and each geometry property is added only when non-null.
        /// </summary>
        protected override void AppendGeometryPropertiesReportEntry(GeometryPropertiesEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.ReportMass is not null)
                report.AddCell(
                    "Mass",
                    entry.ModelFile,
                    entry.ReportMass
                );

            if (entry.ReportVolume is not null)
                report.AddCell(
                    "Volume",
                    entry.ModelFile,
                    entry.ReportVolume
                );

            if (entry.ReportGravityCenter is not null)
                report.AddCell(
                    "Gravity Center",
                    entry.ModelFile,
                    entry.ReportGravityCenter
                );

            if (entry.ReportBoundaryBox is not null)
                report.AddCell(
                    "Boundary Box",
                    entry.ModelFile,
                    entry.ReportBoundaryBox
                );

            if (entry.ReportSurfaceArea is not null)
                report.AddCell(
                    "Surface Area",
                    entry.ModelFile,
                    entry.ReportSurfaceArea
                );

            if (entry.ReportInertia is not null)
                report.AddCell(
                    "Inertia",
                    entry.ModelFile,
                    entry.ReportInertia
                );
        }

        protected override void AppendFeaturePositionsReportEntry(FeaturePositionsReportEntry entry)
        {
            // Declares three key headers, Component Path, Feature ID and Reference Type. Both
            // cells below use the same three key values.
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true,
                ["Component Path", "Feature ID", "Reference Type"]
            );

            // FeatureID becomes invariant-culture text only when it has a value; otherwise it
            // stays null until the keys are built.
            string? featureID = entry.FeatureID is int id
                ? id.ToString(CultureInfo.InvariantCulture)
                : null;

            // Null key parts are replaced with empty strings when passed. A missing feature name
            // is written as the literal text null rather than left empty. For example, component
            // path P, ID 7 and no reference type give the key values P, 7 and an empty string.
            string?[] featureHeadersString = [entry.ComponentPath, featureID, entry.ReferenceType];

            // Report Feature Name
            report.AddCell(
                "Feature Name",
                entry.ModelFile,
                entry.FeatureName ?? "null",
                [.. featureHeadersString.Select(header => header ?? "")]
            );

            // Report transformation matrix
            report.AddCell(
                "Transformation Matrix",
                entry.ModelFile,
                FlattenMatrix(entry.TransformationMatrix),
                [.. featureHeadersString.Select(header => header ?? "")]
            );
        }

        /// <summary>
        /// The four counts and the recursion flag are checked with HasValue and passed as their
        /// underlying values. The remaining fields are added as they are when non-null. No key
        /// headers are declared, and duplicates are disallowed.
        /// </summary>
        protected override void AppendFamilyTableReportEntry(FamilyTableReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                false
            );

            if (entry.NumFirstLevelInstances.HasValue)
            {
                report.AddCell(
                    "Instances",
                    entry.ModelFile,
                    entry.NumFirstLevelInstances.Value
                );
            }

            if (entry.TotalNumInstances.HasValue)
            {
                report.AddCell(
                    "Recursive Instances",
                    entry.ModelFile,
                    entry.TotalNumInstances.Value
                );
            }

            if (entry.NumLockedInstances.HasValue)
            {
                report.AddCell(
                    "Locked Instances",
                    entry.ModelFile,
                    entry.NumLockedInstances.Value
                );
            }

            if (entry.NumUnregenInstances.HasValue)
            {
                report.AddCell(
                    "Unregenerated Instances",
                    entry.ModelFile,
                    entry.NumUnregenInstances.Value
                );
            }

            if (entry.IsRecursive.HasValue)
            {
                report.AddCell(
                    "Has Recursive Family Table",
                    entry.ModelFile,
                    entry.IsRecursive.Value
                );
            }


            if (entry.InstanceNames is not null)
            {
                report.AddCell(
                    "Instance Name",
                    entry.ModelFile,
                    entry.InstanceNames
                );
            }

            if (entry.FullNames is not null)
            {
                report.AddCell(
                    "Instance Full Name",
                    entry.ModelFile,
                    entry.FullNames
                );
            }

            if (entry.HasSubFamilyTables is not null)
            {
                report.AddCell(
                    "Has Sub-Family Tables",
                    entry.ModelFile,
                    entry.HasSubFamilyTables
                );
            }

            if (entry.NumberOfSubInstances is not null)
            {
                report.AddCell(
                    "Sub-Instances",
                    entry.ModelFile,
                    entry.NumberOfSubInstances
                );
            }

            if (entry.IsUnregenerated is not null)
            {
                report.AddCell(
                    "Is Unregenerated",
                    entry.ModelFile,
                    entry.IsUnregenerated
                );
            }

            if (entry.IsLocked is not null)
            {
                report.AddCell(
                    "Is Locked",
                    entry.ModelFile,
                    entry.IsLocked
                );
            }
        }

        /// <summary>
        /// Allows duplicates, and only the program lines are reported, when present.
        /// </summary>
        protected override void AppendProProgramReportEntry(ProProgramReportEntry entry)
        {
            var report = GetReport(
                entry.ReportKind,
                IncludeFileNameInReport,
                true
            );

            if (entry.ProProgramLines is not null)
                report.AddCell(
                    "Pro/PROGRAM Line",
                    entry.ModelFile,
                    entry.ProProgramLines
                );
        }
    }
}
