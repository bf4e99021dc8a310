using System;
using System.Collections.Generic;
using System.CommandLine;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using ReportUtil.Reports;
using static ReportUtil.Reports.ReportEntry;

namespace ReportUtil.Formats;

/// <summary>
/// Represents a CSV report format for generating delimited text reports.
/// Handles conversion of report entries to properly formatted CSV records.
/// </summary>
public sealed class CSV : AbsCSVReportFormat, IMemoryReportFormat {
	/// <summary>
	/// Backing store for the report schema - column headers in their column order.
	/// </summary>
	private readonly List<Header> _headers = [];

	/// <summary>
	/// Backing store for data rows in the current report.
	/// Maintains an ordered collection of source file entries, each containing their specific header-value mappings.
	/// </summary>
	private readonly List<KeyValuePair<string, Dictionary<Header, string>>> _values = [];

	/// <summary>
	/// Backing store for data rows from previous report(s).
	/// </summary>
	private readonly List<List<KeyValuePair<string, Dictionary<Header, string>>>> _previousValues = [];

	/// <summary>
	/// Index of &lt;(ReportKind, ActionID, SourceFile, identity), row&gt; entries identifying the CSV row an entry
	/// with that identity was written to.
	/// </summary>
	private readonly Dictionary<(Kind reportKind, string? actionID, string? modelFile, string identity), Dictionary<Header, string>> _recordRows = [];

	/// <summary>
	/// Index of &lt;(ReportKind, ActionID, SourceFile), records&gt; split into separate records via an entry's Identity.
	/// </summary>
	private readonly Dictionary<(Kind reportKind, string? actionID, string? sourceFile), List<KeyValuePair<string, Dictionary<Header, string>>>> _listRecords = [];

	/// <summary>
	/// Default constructor for CSV report generation.
	/// </summary>
	public CSV() : base() { }

	/// <summary>
	/// Constructor for CSV report generation with parse results.
	/// </summary>
	/// <param name="context">The parsed command-line arguments.</param>
	public CSV(ParseResult context) : base(context) { }

	/// <summary>
	/// Builds the CSV command for the command-line interface.
	/// </summary>
	/// <returns>A Command instance configured for CSV report generation.</returns>
	public static Command BuildCommand() {
		Command csv = new(name: "CSV", description: "Generate a CSV report");
		csv.Add(AbsCSVReportFormat.LineBreakOption);
		csv.Add(AbsCSVReportFormat.SeparatorOption);
		csv.Add(AbsCSVReportFormat.EncodingOption);
		csv.Add(AbsCSVReportFormat.SeparateModelsOption);
		csv.Add(AbsCSVReportFormat.ReplaceDotOption);
		return csv;
	}

	//
	// IMemoryReportFormat implementation
	// 
	// The following methods enable efficient memory-based report combining and incremental updates.
	// They avoid the need to parse CSV strings, working directly with in-memory data structures.
	//
	// Related methods:
	// - LoadFromPreviousFile(Stream) - Loads data from a stream into memory structures
	// - SaveToFile(Stream) - Writes in-memory data to a stream (already exists, works for memory too)
	//

	public void LoadFromPreviousFileHeaders(Stream inStream) {
		PreviousHeader = CsvHeaderFile.Read(inStream, "CSV", MetadataWarning);
	}

	/// <summary>
	/// Loads data from CSV file into memory data structures.
	/// </summary>
	/// <param name="inStream">The stream to read CSV data from (e.g., a memory stream from previous run).</param>
	public void LoadFromPreviousFile(Stream inStream) {
		// Read whole records so that multi-line quoted strings are handled correctly

		List<string[]> rows = ReadPreviousRecords(inStream);

		// When the report includes file names, column 0 of every row is the file name and not a
		// header, so header IDs and row cells are shifted by one.
		int offset = IncludeFileNameInReport ? 1 : 0;

		// Load headers into _headers
		_headers.Clear();
		_previousValues.Clear();

		// Create the headers from the known column titles - their IDs are the column indexes
		for (int i = offset; i < Columns.Titles.Count; i++) {
			string header = Columns.Titles[i];
			_headers.Add(new Header { Title = header, ID = i.ToString(CultureInfo.InvariantCulture) });
		}

		// Load rows into _previousValues
		foreach (string[] row in rows.Skip(1)) {
			// Each previous row goes into its own group, so rows with the same file name stay
			// separate instead of being merged by GetRowEntry.
			_previousValues.Add([]);
			// The file name column, if present, is the row's key.
			string key = offset == 1 ? row[0] : "";
			Dictionary<Header, string> value = GetRowEntry(key, _previousValues[^1]);
			for (int i = 0; i < _headers.Count; i++)
				value[_headers[i]] = row[i + offset];
		}
	}

	/// <summary>
	/// Loads the header metadata and the data of a previous report file.
	/// </summary>
	/// <param name="filename">The filename of the previous report.</param>
	public override void LoadFromPreviousFile(string filename) {
		// Header metadata is read before the data because the column titles and record gaps it
		// provides are used while loading and saving rows.
		LoadHeader(filename);
		using FileStream inStream = new(filename, FileMode.Open);
		LoadFromPreviousFile(inStream);
	}

	/// <summary>
	/// Saves report data to an actual file.
	/// </summary>
	/// <param name="filename">The filename to write the report to.</param>
	public override void SaveToFile(string filename) {
		using (FileStream outStream = new(filename, FileMode.Create)) {
			SaveToFile(outStream);
		}
		// The header metadata is written only after the data stream is closed and flushed.
		SaveHeader(filename);
	}

	/// <summary>
	/// Saves the report to the given stream.
	/// </summary>
	/// <param name="outStream">A stream to write to.</param>
	public void SaveToFile(Stream outStream) {
		// Makes sure the model column is registered before writing, so the column numbering agrees
		// with the offset used by GetHeader.
		Columns.EnsureModelColumn(IncludeFileNameInReport);

		// The file-name key of the first row, from the earliest previous group or else the new
		// rows, so the first new model after loaded rows starts no extra empty line when it
		// continues the same file.
		string? prevSourceFile = _previousValues.Concat([_values]).Select(v => v.Select(x => x.Key).FirstOrDefault()).FirstOrDefault();

		using StreamWriter writer = new StreamWriter(outStream, FileEncoding);

		// File headers
		if (IncludeFileNameInReport) {
			// The file name column is written even when there are no other headers; the separator
			// follows only if more columns exist, so no trailing separator is written.
			writer.Write("\"" + SanitizeCsvValue("File name") + "\""); // File name as the 1st column
			if (_headers.Count > 0)
				writer.Write(Separator);
		}
		writer.Write(string.Join(Separator, _headers.Select(h => "\"" + SanitizeCsvValue(h.Title) + "\"")));

		int iPreviousGroup = 0;
		// Merge the two lists for saving all rows together.
		foreach (List<KeyValuePair<string, Dictionary<Header, string>>> resultGroup in _previousValues.Concat([_values])) {
			foreach (KeyValuePair<string, Dictionary<Header, string>> pair in resultGroup) {
				writer.Write(LineBreak);

				// Rows from a previous report keep the empty-line gaps recorded when that report
				// was loaded; PreviousRecordGaps is indexed one past the group, so group 0 reads
				// entry 1. Only rows of the new results get a gap computed here, one empty line
				// whenever the file name changes.
				if (iPreviousGroup < _previousValues.Count) {
					if (SeparateModelsByEmptyLine)
						for (int i = 0; i < PreviousRecordGaps[iPreviousGroup + 1]; i++)
							writer.Write(LineBreak);
					// Tracks the last previous row's file so the first new row only gets a gap if
					// it belongs to a different model.
					prevSourceFile = pair.Key;
				} else if (SeparateModelsByEmptyLine && prevSourceFile != pair.Key) {
					writer.Write(LineBreak);
					prevSourceFile = pair.Key;
				}

				if (IncludeFileNameInReport) {
					writer.Write("\"" + SanitizeCsvValue(pair.Key) + "\"");
					if (_headers.Count > 0)
						writer.Write(Separator);
				}
				// Every row writes one cell per header in schema order; a header the row never set
				// becomes an empty quoted cell, so all rows have the same column count even when
				// later entries added columns.
				writer.Write(string.Join(Separator, _headers.Select(header => pair.Value.GetValueOrDefault(header, "")).Select(s => "\"" + SanitizeCsvValue(FormatNumericValue(s)) + "\"")));
			}
			iPreviousGroup++;
		}
		writer.Flush();
	}

	/// <summary>
	/// Gets an existing row entry for the given file name, or creates a new one if it doesn't exist.
	/// Each row entry is a dictionary mapping Header objects to their string values for a specific file.
	/// </summary>
	/// <param name="fileName">The unique filename identifier for the row.</param>
	/// <param name="list">Optional list to search in; defaults to _values.</param>
	/// <returns>The header-value dictionary for the specified file.</returns>
	private Dictionary<Header, string> GetRowEntry(string fileName, List<KeyValuePair<string, Dictionary<Header, string>>>? list = null) {
		// Searches from the end, so when several rows share a file name the latest one receives
		// new values.
		int fileEntry = (list ?? _values).FindLastIndex(e => e.Key.Equals(fileName, StringComparison.Ordinal));
		if (fileEntry == -1) {
			(list ?? _values).Add(new KeyValuePair<string, Dictionary<Header, string>>(fileName, []));
			fileEntry = (list ?? _values).Count - 1;
		}
		return (list ?? _values)[fileEntry].Value;
	}

	/// <summary>
	/// Creates a new row entry for the given file name. Where GetRowEntry returns an existing row, if it exists, this always creates a new row.
	/// </summary>
	/// <param name="fileName">The unique filename identifier for the row.</param>
	/// <param name="list">Optional list to add to; defaults to _values.</param>
	/// <returns>The header-value dictionary for the specified file.</returns>
	private Dictionary<Header, string> CreateRowEntry(string fileName, List<KeyValuePair<string, Dictionary<Header, string>>>? list = null) {
		Dictionary<Header, string> row = [];
		(list ?? _values).Add(new KeyValuePair<string, Dictionary<Header, string>>(fileName, row));
		return row;
	}

	/// <summary>
	/// Gets an existing header with the given title, or creates (and updates Columns schema) if it doesn't exist.
	/// Headers maintain the order in which they're encountered across all processed files.
	/// </summary>
	/// <param name="title">The header title/name to search for.</param>
	/// <param name="id">The action ID the column belongs to.</param>
	/// <returns>The Header object with the specified title.</returns>
	private Header GetHeader(string title, string? id) {
		// Must run before Resolve so that column numbers already count the model column when it is
		// included.
		Columns.EnsureModelColumn(IncludeFileNameInReport);

		// Ensure the header exists - the header column drives the CSV schema
		int column = Columns.Resolve(title, id, title);
		int offset = IncludeFileNameInReport ? 1 : 0;
		// Fills any gap up to the resolved column with the titles already in the schema, so
		// _headers always mirrors Columns.Titles from the offset on and indexes stay aligned.
		while (_headers.Count <= column - offset) {
			int i = _headers.Count + offset;
			_headers.Add(new Header { Title = Columns.Titles[i], ID = i.ToString(CultureInfo.InvariantCulture) });
		}
		return _headers[column - offset];
	}

	/// <summary>
	/// Rows are keyed by (Kind, ActionID, SourceFile, identity). An entry without identity always gets a new row. An entry whose
	/// identity is already known adds its cells to that row, unless it repeats exactly the row's values; then it starts a new row.
	/// </summary>
	private Dictionary<Header, string> GetRecordRow(ReportEntry entry, string? identity, (string title, string? value)[] cells, List<KeyValuePair<string, Dictionary<Header, string>>>? list = null) {
		// Without an identity there is nothing to match against, so every such entry gets its own
		// row.
		if (identity is null)
			return CreateRowEntry(entry.ModelFile, list);

		var key = (entry.ReportKind, entry.ActionID, entry.ModelFile, identity);
		if (_recordRows.TryGetValue(key, out Dictionary<Header, string>? row)) {
			// An entry that differs from what's already in this row completes that row; an identical one is a repeated record.
			var payloadCells = cells.Where(c => c.value is not null).ToArray();
			// The existing row is reused when the new entry adds or changes anything; only an
			// entry whose values all equal the row's current values is taken as a repeat and
			// starts a new row. Example: a row holding Format and Size, followed by an entry with
			// only Sheet Number, merges into it.
			if (payloadCells.Length != row.Count || !payloadCells.All(c => row.TryGetValue(GetHeader(c.title, entry.ActionID), out string? v) && v == c.value))
				return row;
		}
		row = CreateRowEntry(entry.ModelFile, list);
		// The identity now points at the newest row, so later parts of the same record complete
		// this row instead of the older one.
		_recordRows[key] = row;
		return row;
	}

	/// <summary>
	/// Adds a record to _listRecords, splitting records into separate rows by their identity, and merges
	/// the records' values into the file's row.
	/// </summary>
	private void AppendListRecord(ReportEntry entry, string? identity, (string title, string? value)[] cells) {
		// Records are grouped per report kind, action and model file.
		var recordKey = (entry.ReportKind, entry.ActionID, entry.ModelFile);
		// One record list per (kind, action, model file), so records of different actions or
		// models are never joined into the same cell.
		if (!_listRecords.TryGetValue(recordKey, out List<KeyValuePair<string, Dictionary<Header, string>>>? list)) {
			list = [];
			_listRecords.Add(recordKey, list);
		}

		Dictionary<Header, string> newRow = GetRecordRow(entry, identity, cells, list);
		// Add the cells with values
		foreach ((string title, string? value) in cells) {
			if (value is not null)
				newRow[GetHeader(title, entry.ActionID)] = value;
		}

		Dictionary<Header, string> fileEntryRow = GetRowEntry(entry.ModelFile);
		// For any columns the records contain - join the records' values into a single cell of the file's row,
		// one line per record.
		foreach (Header header in list.SelectMany(row => row.Value.Keys).Distinct()) {
			// Records lacking a column contribute an empty line, keeping line n of every joined
			// cell for the same record n. Example: records {A, B} and {C} in two columns give "A"
			// + line break + "C" and "B" + line break + "".
			fileEntryRow[header] = string.Join(LineBreak, list.Select(row => row.Value.GetValueOrDefault(header, "")));
		}
	}

	/// <summary>
	/// Appends a parameter report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The ParameterReportEntry to append.</param>
	protected override void AppendParameterReportEntry(ParameterReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ParameterValue is not null) {
			// Column titles are prefixed with the parameter title, so each parameter gets its own
			// set of columns in the file's row.
			Header value = GetHeader(entry.ParameterTitle + " Value", entry.ActionID);
			row[value] = entry.ParameterValue ?? "";
		}
		if (entry.ParameterType is not null) {
			Header type = GetHeader(entry.ParameterTitle + " Type", entry.ActionID);
			row[type] = entry.ParameterType ?? "";
		}
		if (entry.ParameterDesignated.HasValue) {
			Header designated = GetHeader(entry.ParameterTitle + " Designated", entry.ActionID);
			row[designated] = SanitizeCsvValue(entry.ParameterDesignated) ?? "";
		}
		if (entry.ParameterDescription is not null) {
			Header description = GetHeader(entry.ParameterTitle + " Description", entry.ActionID);
			row[description] = entry.ParameterDescription ?? "";
		}
		if (entry.ParameterRelated is not null) {
			Header related = GetHeader(entry.ParameterTitle + " Relation driven", entry.ActionID);
			row[related] = entry.ParameterRelated ?? "";
		}
		if (entry.ParameterRestricted is not null) {
			Header restricted = GetHeader(entry.ParameterTitle + " Restriction type", entry.ActionID);
			row[restricted] = entry.ParameterRestricted ?? "";
		}
		if (entry.ParameterUnit is not null) {
			Header unit = GetHeader(entry.ParameterTitle + " Unit", entry.ActionID);
			row[unit] = entry.ParameterUnit ?? "";
		}
	}

	/// <summary>
	/// Appends a drawing data report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The DrawingDataReportEntry to append.</param>
	protected override void AppendDrawingDataReportEntry(DrawingDataReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ActualModel is not null) {
			Header modelHeader = GetHeader("Actual model", entry.ActionID);
			row[modelHeader] = entry.ActualModel ?? "";
		}
		if (entry.AllModels is not null) {
			Header allModelsHeader = GetHeader("All models", entry.ActionID);
			row[allModelsHeader] = FlattenStringList(entry.AllModels) ?? "";
		}
		if (entry.AllModelsNotDisplayed is not null) {
			Header allModelsNotDisplayedHeader = GetHeader("All models not displayed as view", entry.ActionID);
			row[allModelsNotDisplayedHeader] = FlattenStringList(entry.AllModelsNotDisplayed) ?? "";
		}
		if (entry.NumSheets.HasValue) {
			if (entry.SheetFormat is not null) {
				// With a sheet format the count goes into a column per format, so drawings with
				// different formats do not share one column.
				Header numSheetsHeader = GetHeader("Number of sheets in " + entry.SheetFormat, entry.ActionID);
				row[numSheetsHeader] = $"{entry.NumSheets}";
			} else {
				Header numSheetsHeader = GetHeader("Number of sheets", entry.ActionID);
				row[numSheetsHeader] = $"{entry.NumSheets}";
			}
		}
		if (entry.NumDimensions.HasValue) {
			Header numDimensionsHeader = GetHeader("Number of shown drawing dimensions", entry.ActionID);
			row[numDimensionsHeader] = $"{entry.NumDimensions}";
		}
		if (entry.NumDimensionsInSolids.HasValue) {
			Header numDimensionsInSolidsHeader = GetHeader("Number of shown solid dimensions", entry.ActionID);
			row[numDimensionsInSolidsHeader] = $"{entry.NumDimensionsInSolids}";
		}
		if (entry.NumViews.HasValue) {
			Header numViewsHeader = GetHeader("Number of views", entry.ActionID);
			row[numViewsHeader] = $"{entry.NumViews}";
		}
		if (entry.NumSymbols.HasValue) {
			Header numSymbolsHeader = GetHeader("Number of symbols", entry.ActionID);
			row[numSymbolsHeader] = $"{entry.NumSymbols}";
		}
		if (entry.ViewLineDisplayStyle is not null) {
			Header viewLineDisplayStyleHeader = GetHeader("Sheet: Name: Line Display Style", entry.ActionID);
			row[viewLineDisplayStyleHeader] = FlattenStringList(entry.ViewLineDisplayStyle) ?? "";
		}
		if (entry.ViewsOutsideSheet is not null) {
			Header viewsOutsideSheetHeader = GetHeader("Sheet : View outside the sheet", entry.ActionID);
			row[viewsOutsideSheetHeader] = FlattenStringList(entry.ViewsOutsideSheet) ?? "";
		}
		if (entry.UsedSymbols is not null) {
			Header usedSymbolsHeader = GetHeader("Symbols", entry.ActionID);
			row[usedSymbolsHeader] = FlattenStringList(entry.UsedSymbols) ?? "";
		}
		if (entry.SymbolPaths is not null) {
			Header symbolPathsHeader = GetHeader("Symbol paths", entry.ActionID);
			row[symbolPathsHeader] = FlattenStringList(entry.SymbolPaths) ?? "";
		}
		if (entry.DetailNotes is not null) {
			Header detailNotesHeader = GetHeader("Notes", entry.ActionID);
			row[detailNotesHeader] = FlattenStringList(entry.DetailNotes) ?? "";
		}
		if (entry.DetailNotesFonts is not null) {
			Header detailNotesHeader = GetHeader("Fonts", entry.ActionID);
			row[detailNotesHeader] = FlattenStringList(entry.DetailNotesFonts) ?? "";
		}
		if (entry.DetailNotesOutsideSheet is not null) {
			Header detailNotesOutsideSheetHeader = GetHeader("Notes outside the sheet", entry.ActionID);
			row[detailNotesOutsideSheetHeader] = FlattenStringList(entry.DetailNotesOutsideSheet) ?? "";
		}
		if (entry.DimensionsOutsideSheets is not null) {
			Header dimensionsOutsideSheetsHeader = GetHeader("Sheet : Dimension outside the sheet", entry.ActionID);
			row[dimensionsOutsideSheetsHeader] = FlattenStringList(entry.DimensionsOutsideSheets) ?? "";
		}
	}

	/// <summary>
	/// Appends a relations report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The RelationsReportEntry to append.</param>
	protected override void AppendRelationsReportEntry(RelationsReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ModelRelations is not null) {
			Header relationsHeader = GetHeader("Relations", entry.ActionID);
			row[relationsHeader] = FlattenStringList(entry.ModelRelations) ?? "";
		}
		if (entry.ModelPostRegenRelations is not null) {
			Header postRegenRelationsHeader = GetHeader("Post-Regen Relations", entry.ActionID);
			row[postRegenRelationsHeader] = FlattenStringList(entry.ModelPostRegenRelations) ?? "";
		}
		if (entry.ModelRelationFailureState is not null) {
			Header failureStateHeader = GetHeader("Relations Failure State", entry.ActionID);
			row[failureStateHeader] = entry.ModelRelationFailureState ?? "";
		}
		if (entry.ModelRelationPostRegenFailureState is not null) {
			Header postRegenFailureStateHeader = GetHeader("Post-Regen Relations Failure State", entry.ActionID);
			row[postRegenFailureStateHeader] = entry.ModelRelationPostRegenFailureState ?? "";
		}
	}

	/// <summary>
	/// Appends a universal report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The UniversalReportEntry to append.</param>
	protected override void AppendUniversalReportEntry(UniversalReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ColumnTitle is not null && entry.ColumnValue is not null) {
			Header columnHeader = GetHeader(entry.ColumnTitle, entry.ActionID);
			row[columnHeader] = entry.ColumnValue ?? "";
		}
	}

	/// <summary>
	/// Appends a drawing tables report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The DrawingTablesReportEntry to append.</param>
	protected override void AppendDrawingTablesReportEntry(DrawingTablesReportEntry entry) {
		// Each table entry always starts a new row, so table cells are never merged into the
		// file's row or into each other.
		Dictionary<Header, string> row = CreateRowEntry(entry.ModelFile);

		(string title, string? value)[] cells = [
			("Column Header", entry.ColumnHeader),
			("Table Cell Content", entry.TableCellContent),
			("Table Position", entry.TablePosition == null ? null : string.Join(", ", entry.TablePosition.Select(FormatNumber))),
			("Sheet Number", entry.SheetNumber?.ToString(CultureInfo.InvariantCulture)),
			("Table Page Count", entry.TablePageCount?.ToString(CultureInfo.InvariantCulture))
			];
		foreach ((string title, string? value) in cells) {
			if (value is not null) {
				row[GetHeader(title, entry.ActionID)] = value;
			}
		}
	}

	/// <summary>
	/// Appends a model data report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The ModelDataReportEntry to append.</param>
	protected override void AppendModelDataReportEntry(ModelDataReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ModelName is not null) {
			Header modelNameHeader = GetHeader("Model Name", entry.ActionID);
			row[modelNameHeader] = entry.ModelName ?? "";
		}
		if (entry.ModelNameWithoutGeneric is not null) {
			Header modelNameWithoutGenericHeader = GetHeader("Model Name without Generic", entry.ActionID);
			row[modelNameWithoutGenericHeader] = entry.ModelNameWithoutGeneric ?? "";
		}

		if (entry.FileVersion.HasValue) {
			Header fileVersionHeader = GetHeader("File Version", entry.ActionID);
			row[fileVersionHeader] = $"{entry.FileVersion}";
		}

		if (entry.CommonName is not null) {
			Header commonNameHeader = GetHeader("Common Name", entry.ActionID);
			row[commonNameHeader] = entry.CommonName ?? "";
		}
		if (entry.ReportedFileName is not null) {
			Header fileNameHeader = GetHeader("File Name", entry.ActionID);
			row[fileNameHeader] = entry.ReportedFileName ?? "";
		}
		if (entry.ReportedPath is not null) {
			Header pathHeader = GetHeader("Path", entry.ActionID);
			row[pathHeader] = entry.ReportedPath ?? "";
		}
		if (entry.ReportedSize.HasValue) {
			Header sizeHeader = GetHeader("Size", entry.ActionID);
			row[sizeHeader] = $"{entry.ReportedSize}";
		}
		if (entry.Date is not null) {
			Header dateHeader = GetHeader("Date", entry.ActionID);
			row[dateHeader] = entry.Date ?? "";
		}
		if (entry.IsModified.HasValue) {
			Header isModifiedHeader = GetHeader("Is Modified", entry.ActionID);
			row[isModifiedHeader] = $"{entry.IsModified}";
		}

		// Model data
		if (entry.Accuracy is not null) {
			Header accuracyHeader = GetHeader("Accuracy", entry.ActionID);
			row[accuracyHeader] = entry.Accuracy ?? "";
		}
		if (entry.Tolerance is not null) {
			Header toleranceHeader = GetHeader("Tolerance", entry.ActionID);
			row[toleranceHeader] = entry.Tolerance ?? "";
		}
		if (entry.UnitSystem is not null) {
			Header unitSystemHeader = GetHeader("Unit System", entry.ActionID);
			row[unitSystemHeader] = entry.UnitSystem ?? "";
		}
		if (entry.GenericName is not null) {
			Header genericNameHeader = GetHeader("Generic Name", entry.ActionID);
			row[genericNameHeader] = entry.GenericName ?? "";
		}
		if (entry.Density.HasValue) {
			Header densityHeader = GetHeader("Density", entry.ActionID);
			row[densityHeader] = FormatNumber(entry.Density.Value);
		}

		// Feature composition
		if (entry.NumberOfFeatures.HasValue) {
			Header numberOfFeaturesHeader = GetHeader("Number of Features", entry.ActionID);
			row[numberOfFeaturesHeader] = $"{entry.NumberOfFeatures}";
		}
		if (entry.FirstNFeatures is not null) {
			Header firstNFeaturesHeader = GetHeader("First number of Features", entry.ActionID);
			row[firstNFeaturesHeader] = FlattenStringList(entry.FirstNFeatures) ?? "";
		}
		if (entry.FlexibleFeatures is not null) {
			Header flexibleFeaturesHeader = GetHeader("Flexible Features", entry.ActionID);
			row[flexibleFeaturesHeader] = FlattenStringList(entry.FlexibleFeatures) ?? "";
		}
		if (entry.CrossSections is not null) {
			Header crossSectionsHeader = GetHeader("Cross Sections", entry.ActionID);
			row[crossSectionsHeader] = FlattenStringList(entry.CrossSections) ?? "";
		}
		if (entry.Patterns is not null) {
			Header patternsHeader = GetHeader("Patterns", entry.ActionID);
			row[patternsHeader] = FlattenStringList(entry.Patterns) ?? "";
		}
		if (entry.SimplifiedRepresentations is not null) {
			Header simplifiedRepsHeader = GetHeader("Simplified Representations", entry.ActionID);
			row[simplifiedRepsHeader] = FlattenStringList(entry.SimplifiedRepresentations) ?? "";
		}

		// Miscellaneous
		if (entry.RegenerationStatus is not null) {
			Header regenStatusHeader = GetHeader("Regeneration Status", entry.ActionID);
			row[regenStatusHeader] = entry.RegenerationStatus ?? "";
		}
		if (entry.CurrentViewTransformationMatrix is not null) {
			Header viewMatrixHeader = GetHeader("View Transformation", entry.ActionID);
			row[viewMatrixHeader] = FlattenMatrix(entry.CurrentViewTransformationMatrix) ?? "";
		}
	}

	/// <summary>
	/// Appends a mock report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The MockReportEntry to append.</param>
	protected override void AppendTestReport(MockReportEntry entry) {
		// The header is resolved before the row so the column exists in the schema even when the
		// row is new.
		Header idHeader = GetHeader("MockID", entry.ActionID);
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		row[idHeader] = $"{entry.MockId}";
	}

	/// <summary>
	/// Appends a materials report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The MaterialsReportEntry to append.</param>
	protected override void AppendReportMaterialsEntry(MaterialsReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.AllMaterials is not null) {
			Header sharedMaterialsHeader = GetHeader("All Materials", entry.ActionID);
			row[sharedMaterialsHeader] = FlattenStringList(entry.AllMaterials) ?? "";
		}

		if (entry.CurrentMaterial is not null) {
			Header currentMaterialsHeader = GetHeader("Current material", entry.ActionID);
			row[currentMaterialsHeader] = entry.CurrentMaterial ?? "";
		}
	}

	

	/// <summary>
	/// Appends a features report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The FeaturesReportEntry to append.</param>
	protected override void AppendReportFeaturesEntry(FeaturesReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.FeatureName is not null) {
			Header featureNamesHeader = GetHeader("Feature Names", entry.ActionID);
			row[featureNamesHeader] = FlattenStringList(entry.FeatureName) ?? "";
		}
		if (entry.FeatureIds is not null) {
			Header featureIdsHeader = GetHeader("Feature Ids", entry.ActionID);
			row[featureIdsHeader] = FlattenStringList(entry.FeatureIds) ?? "";
		}
		if (entry.FeatureType is not null) {
			Header featureTypeHeader = GetHeader("Feature Types", entry.ActionID);
			row[featureTypeHeader] = FlattenStringList(entry.FeatureType) ?? "";
		}
		if (entry.NumberOfMatchingFeatures.HasValue) {
			Header numberOfFeaturesHeader = GetHeader("Number of Features", entry.ActionID);
			// Shares the "Number of Features" column with model data reports of the same action;
			// the later entry overwrites the value.
			row[numberOfFeaturesHeader] = $"{entry.NumberOfMatchingFeatures.Value}";
		}
		if (entry.FeatureID is not null && entry.FeatureParameterName is not null && entry.FeatureParameterNameFeature is not null) {
			Header featureParameterNameHeader = GetHeader("Feature Parameter " + entry.FeatureParameterName, entry.ActionID);
			row[featureParameterNameHeader] = entry.FeatureParameterName ?? "";
		}
		if (entry.FeatureID is not null && entry.FeatureParameterValue is not null && entry.FeatureParameterValueFeature is not null && entry.FeatureParameterValueParamName is not null) {
			Header featureParameterValueHeader = GetHeader("Feature Parameter " + entry.FeatureParameterValueParamName + " Value", entry.ActionID);
			row[featureParameterValueHeader] = entry.FeatureParameterValue ?? "";
		}
	}

	/// <summary>
	/// Appends a dependencies report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The DependenciesReportEntry to append.</param>
	protected override void AppendReportDependenciesEntry(DependenciesReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.AllDependencies is not null) {
			Header allDependenciesHeader = GetHeader("All dependencies", entry.ActionID);
			row[allDependenciesHeader] = FlattenStringList(entry.AllDependencies) ?? "";
		}
		if (entry.AllWithPath is not null) {
			Header allWithPathHeader = GetHeader("All dependencies with path", entry.ActionID);
			row[allWithPathHeader] = FlattenStringList(entry.AllWithPath) ?? "";
		}
		if (entry.OnlyPaths is not null) {
			Header onlyPathsHeader = GetHeader("All dependency paths", entry.ActionID);
			row[onlyPathsHeader] = FlattenStringList(entry.OnlyPaths) ?? "";
		}
		if (entry.DependentLayouts is not null) {
			Header dependentLayoutsHeader = GetHeader("Dependent from layouts", entry.ActionID);
			row[dependentLayoutsHeader] = FlattenStringList(entry.DependentLayouts) ?? "";
		}

		if (entry.MissingDependencies is not null) {
			Header missingDependenciesHeader = GetHeader("Missing Dependencies", entry.ActionID);
			row[missingDependenciesHeader] = FlattenStringList(entry.MissingDependencies) ?? "";
		}
	}

	/// <summary>
	/// Appends a combined states report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The CombinedStatesReportEntry to append.</param>
	protected override void AppendCombinedStatesReportEntry(CombinedStatesReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.CombStateName is not null) {   // Combined View
			Header combStateNameHeader = GetHeader("Combined View Names", entry.ActionID);
			row[combStateNameHeader] = FlattenStringList(entry.CombStateName) ?? "";
		}
		if (entry.OrientationName is not null) {
			Header orientationNameHeader = GetHeader("Combined View Orientations", entry.ActionID);
			row[orientationNameHeader] = FlattenStringList(entry.OrientationName) ?? "";
		}
		if (entry.SimprepName is not null) {
			Header simprepNameHeader = GetHeader("Combined View SimpReps", entry.ActionID);
			row[simprepNameHeader] = FlattenStringList(entry.SimprepName) ?? "";
		}
		if (entry.StyleStateName is not null) {
			Header styleStateNameHeader = GetHeader("Combined View Style States", entry.ActionID);
			row[styleStateNameHeader] = FlattenStringList(entry.StyleStateName) ?? "";
		}
		if (entry.XsecName is not null) {
			Header xsecNameHeader = GetHeader("Combined View Cross-Sections", entry.ActionID);
			row[xsecNameHeader] = FlattenStringList(entry.XsecName) ?? "";
		}
		if (entry.ExplodeStateName is not null) {
			Header explodeStateNameHeader = GetHeader("Combined View Explode States", entry.ActionID);
			row[explodeStateNameHeader] = FlattenStringList(entry.ExplodeStateName) ?? "";
		}
		if (entry.LayerStateName is not null) {
			Header layerStateNameHeader = GetHeader("Combined View Layer States", entry.ActionID);
			row[layerStateNameHeader] = FlattenStringList(entry.LayerStateName) ?? "";
		}
		if (entry.AnnotationsEnabled is not null) {
			Header annotationsEnabledHeader = GetHeader("Combined View Annotations", entry.ActionID);
			row[annotationsEnabledHeader] = FlattenStringList(entry.AnnotationsEnabled) ?? "";
		}
		if (entry.SupplementalGeometryEnabled is not null) {
			Header supplementalGeometryEnabledHeader = GetHeader("Combined View Suppl Geom", entry.ActionID);
			row[supplementalGeometryEnabledHeader] = FlattenStringList(entry.SupplementalGeometryEnabled) ?? "";
		}
	}

	/// <summary>
	/// Appends a BOM balloons report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The ReportBomBalloonsEntry to append.</param>
	protected override void AppendBomBalloonsReportEntry(ReportBomBalloonsEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.Sheets is not null) {
			Header sheetsHeader = GetHeader("BOM Balloons Sheets", entry.ActionID);
			row[sheetsHeader] = FlattenStringList(entry.Sheets) ?? "";
		}

		if (entry.Indexes is not null) {
			Header indexesHeader = GetHeader("BOM Balloons Indexes", entry.ActionID);
			row[indexesHeader] = FlattenStringList(entry.Indexes) ?? "";
		}

		if (entry.Positions is not null) {
			Header positionsHeader = GetHeader("BOM Balloons Positions", entry.ActionID);
			row[positionsHeader] = FlattenStringList(entry.Positions) ?? "";
		}

		if (entry.Envelopes is not null) {
			Header envelopesHeader = GetHeader("BOM Balloons Envelopes", entry.ActionID);
			row[envelopesHeader] = FlattenStringList(entry.Envelopes) ?? "";
		}
	}

	/// <summary>
	/// Appends a layers report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The LayersReportEntry to append.</param>
	protected override void AppendLayersReportEntry(LayersReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.LayerName is not null) {
			Header layerNamesHeader = GetHeader("Layer Names", entry.ActionID);
			row[layerNamesHeader] = FlattenStringList(entry.LayerName) ?? "";
		}

		if (entry.LayerNumElems is not null) {
			Header layerNumElemsHeader = GetHeader("Layer Num Elements", entry.ActionID);
			row[layerNumElemsHeader] = FlattenStringList(entry.LayerNumElems) ?? "";
		}

		if (entry.LayerStatus is not null) {
			Header layerStatusesHeader = GetHeader("Layer Statuses", entry.ActionID);
			row[layerStatusesHeader] = FlattenStringList(entry.LayerStatus) ?? "";
		}
	}

	/// <summary>
	/// Appends a dimensions report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The DimensionsReportEntry to append.</param>
	protected override void AppendDimensionsReportEntry(DimensionsReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		string dimensionName = entry.DimensionName ?? "";
		// The name column is only added on request; the dimension name otherwise appears only as
		// the prefix of the other column titles. A missing name gives titles starting with a
		// space, such as " Type".
		if (entry.ExplicitlyReportName.GetValueOrDefault()) {
			Header dimNameHeader = GetHeader(dimensionName + " Name", entry.ActionID);
			row[dimNameHeader] = dimensionName ?? "";
		}
		if (entry.DimensionType is not null) {
			Header dimTypeHeader = GetHeader(dimensionName + " Type", entry.ActionID);
			row[dimTypeHeader] = entry.DimensionType ?? "";
		}
		if (entry.NominalValue.HasValue) {
			Header dimNominalValueHeader = GetHeader(dimensionName + " Nominal Value", entry.ActionID);
			row[dimNominalValueHeader] = FormatNumber(entry.NominalValue.Value);
		}
		if (entry.DisplayedValue.HasValue) {
			Header dimDisplayedValueHeader = GetHeader(dimensionName + " Displayed Value", entry.ActionID);
			row[dimDisplayedValueHeader] = FormatNumber(entry.DisplayedValue.Value);
		}
		if (entry.IsBasic.HasValue) {
			Header dimIsBasicHeader = GetHeader(dimensionName + " Is Basic", entry.ActionID);
			row[dimIsBasicHeader] = entry.IsBasic.Value.ToString(CultureInfo.InvariantCulture) ?? "";
		}
		if (entry.IsInspection.HasValue) {
			Header dimIsInspectionHeader = GetHeader(dimensionName + " Is Inspection", entry.ActionID);
			row[dimIsInspectionHeader] = entry.IsInspection.Value.ToString(CultureInfo.InvariantCulture) ?? "";
		}
		if (entry.Tolerance is not null) {
			Header dimToleranceHeader = GetHeader(dimensionName + " Tolerance", entry.ActionID);
			row[dimToleranceHeader] = entry.Tolerance ?? "";
		}
	}

	/// <summary>
	/// Appends an annotations report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The AnnotationsReportEntry to append.</param>
	protected override void AppendAnnotationsReportEntry(AnnotationsReportEntry entry) {
		(string title, string? value)[] cells = [
			("Annotation ID", entry.AnnotationId?.ToString(CultureInfo.InvariantCulture)),
			("Annotation Name", entry.AnnotationName),
			("Annotation Value", entry.AnnotationValue),
			("Annotation Type", entry.AnnotationType)
			];

		// The annotation ID is the record identity; entries without an ID each become a separate
		// record.
		AppendListRecord(entry, entry.AnnotationId?.ToString(CultureInfo.InvariantCulture), cells);
	}

	/// <summary>
	/// Appends a drawing formats report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The DrawingFormatsReportEntry to append.</param>
	protected override void AppendDrawingFormatsReportEntry(DrawingFormatsReportEntry entry) {
		(string title, string? value)[] cells = [
			("Format", entry.Format),
			("Sheet Number", entry.SheetNumber?.ToString(CultureInfo.InvariantCulture)),
			("Size", entry.Size)
			];

		// Sheet formats are grouped by sheet number, so format and size reported separately for
		// the same sheet merge into one record.
		AppendListRecord(entry, entry.SheetNumber?.ToString(CultureInfo.InvariantCulture), cells);
	}

	/// <summary>
	/// Appends a feature positions report entry to the CSV report.
	/// </summary>
	/// <param name="entry">The FeaturePositionsReportEntry to append.</param>
	protected override void AppendFeaturePositionsReportEntry(FeaturePositionsReportEntry entry) {
		(string title, string? value)[] cells = [
			("Component Path", entry.ComponentPath),
			("Feature ID", entry.FeatureID?.ToString(CultureInfo.InvariantCulture)),
			("Feature Name", entry.FeatureName),
			("Reference Type", entry.ReferenceType),
			("Transformation Matrix", entry.TransformationMatrix is not null ? FlattenMatrix(entry.TransformationMatrix) : null)
			];

		// The identity combines component path, feature ID and reference type as a JSON array, so
		// values containing separators cannot make two different keys equal; without a feature ID
		// every entry gets its own row. These rows are added straight to the file rows, not joined
		// into cells.
		Dictionary<Header, string> row = GetRecordRow(entry, entry.FeatureID is not null ? JsonSerializer.Serialize<object?[]>([entry.ComponentPath, entry.FeatureID, entry.ReferenceType]) : null, cells);
		// Add the cells with values
		foreach ((string title, string? value) in cells) {
			if (value is not null) {
				row[GetHeader(title, entry.ActionID)] = value;
			}
		}
	}

	/// <summary>
	/// Appends a geometry properties entry to the CSV report.
	/// </summary>
	/// <param name="entry">The GeometryPropertiesEntry to append.</param>
	protected override void AppendGeometryPropertiesReportEntry(GeometryPropertiesEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ReportMass is not null) {
			Header massHeader = GetHeader("Mass", entry.ActionID);
			row[massHeader] = FlattenStringList(entry.ReportMass) ?? "";
		}
		if (entry.ReportVolume is not null) {
			Header volumeHeader = GetHeader("Volume", entry.ActionID);
			row[volumeHeader] = FlattenStringList(entry.ReportVolume) ?? "";
		}
		if (entry.ReportGravityCenter is not null) {
			Header gravityCenterHeader = GetHeader("Gravity Center", entry.ActionID);
			row[gravityCenterHeader] = FlattenStringList(entry.ReportGravityCenter) ?? "";
		}
		if (entry.ReportBoundaryBox is not null) {
			Header boundaryBoxHeader = GetHeader("Boundary Box", entry.ActionID);
			row[boundaryBoxHeader] = FlattenStringList(entry.ReportBoundaryBox) ?? "";
		}
		if (entry.ReportSurfaceArea is not null) {
			Header surfaceAreaHeader = GetHeader("Surface Area", entry.ActionID);
			row[surfaceAreaHeader] = FlattenStringList(entry.ReportSurfaceArea) ?? "";
		}
		if (entry.ReportInertia is not null) {
			Header inertiaHeader = GetHeader("Inertia", entry.ActionID);
			row[inertiaHeader] = FlattenStringList(entry.ReportInertia) ?? "";
		}
	}

	/// <summary>
	/// Appends a family table entry to the CSV report.
	/// </summary>
	/// <param name="entry">The FamilyTableReportEntry to append.</param>
	protected override void AppendFamilyTableReportEntry(FamilyTableReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);

		if (entry.NumFirstLevelInstances.HasValue) {
			Header numFirstLevelInstancesHeader = GetHeader("Instances", entry.ActionID);
			row[numFirstLevelInstancesHeader] = $"{entry.NumFirstLevelInstances}";
		}
		if (entry.TotalNumInstances.HasValue) {
			Header totalNumInstancesHeader = GetHeader("Recursive Instances", entry.ActionID);
			row[totalNumInstancesHeader] = $"{entry.TotalNumInstances}";
		}
		if (entry.NumLockedInstances.HasValue) {
			Header numLockedInstancesHeader = GetHeader("Locked Instances", entry.ActionID);
			row[numLockedInstancesHeader] = $"{entry.NumLockedInstances}";
		}
		if (entry.NumUnregenInstances.HasValue) {
			Header numUnregenInstancesHeader = GetHeader("Unregenerated Instances", entry.ActionID);
			row[numUnregenInstancesHeader] = $"{entry.NumUnregenInstances}";
		}
		if (entry.IsRecursive.HasValue) {
			Header isRecursiveHeader = GetHeader("Multi-Level Family Table", entry.ActionID);
			row[isRecursiveHeader] = $"{entry.IsRecursive}";
		}

		if (entry.InstanceNames is not null) {
			Header instanceNamesHeader = GetHeader("Instance Names", entry.ActionID);
			row[instanceNamesHeader] = FlattenStringList(entry.InstanceNames) ?? "";
		}
		if (entry.FullNames is not null) {
			Header fullNamesHeader = GetHeader("Full Names", entry.ActionID);
			row[fullNamesHeader] = FlattenStringList(entry.FullNames) ?? "";
		}
		if (entry.HasSubFamilyTables is not null) {
			Header hasSubFamilyTablesHeader = GetHeader("Has Sub-Family Tables", entry.ActionID);
			row[hasSubFamilyTablesHeader] = FlattenBoolList(entry.HasSubFamilyTables) ?? "";
		}
		if (entry.NumberOfSubInstances is not null) {
			Header numberOfSubInstancesHeader = GetHeader("Number of Sub-Instances", entry.ActionID);
			row[numberOfSubInstancesHeader] = FlattenUIntList(entry.NumberOfSubInstances) ?? "";
		}
		if (entry.IsUnregenerated is not null) {
			Header isUnregeneratedHeader = GetHeader("Is Unregenerated", entry.ActionID);
			row[isUnregeneratedHeader] = FlattenBoolList(entry.IsUnregenerated) ?? "";
		}
		if (entry.IsLocked is not null) {
			Header isLockedHeader = GetHeader("Is Locked", entry.ActionID);
			row[isLockedHeader] = FlattenBoolList(entry.IsLocked) ?? "";
		}
	}

	/// <summary>
	/// Appends a Pro/PROGRAM entry to the CSV report.
	/// </summary>
	/// <param name="entry">The Pro/program entry to append.</param>
	protected override void AppendProProgramReportEntry(ProProgramReportEntry entry) {
		Dictionary<Header, string> row = GetRowEntry(entry.ModelFile);
		if (entry.ProProgramLines is not null) {
			Header lineHeader = GetHeader("Pro/PROGRAM Lines", entry.ActionID);
			row[lineHeader] = FlattenStringList(entry.ProProgramLines) ?? "";
		}
	}
}
