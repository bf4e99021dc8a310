using System.CommandLine;
using System.Data.Common;
using ReportUtil.Reports;
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats;

/// <summary>
/// Persists report output to an on-disk SQLite database via <see cref="SQLiteDatabase"/>. The
/// connection is lazy: a temporary file is opened on the first appended report, and the consumer
/// supplies the target path through <see cref="SaveToFile"/>.
/// </summary>
/// <remarks>
/// <para>
/// Every record produced during one session is tied to the same run id, created lazily on the
/// first report. Each report kind writes through its own command set.
/// </para>
/// <para>
/// Most kinds fold consecutive fragments that share run, task and model into one parallel group
/// of rows (one row per list item); a fragment of another kind, or a different run/task/model,
/// starts a new group.
/// </para>
/// </remarks>
public sealed class SQLite : AbsReportFormat
{
	/// <summary>The shared database connection, or <c>null</c> until the first append or after <see cref="Dispose(bool)"/>.</summary>
	private SQLiteDatabase? database = null;

	/// <summary>The run every record of the current session is tied to; created lazily on the first report.</summary>
	private int? currentRunId = null;

	/// <summary>The most recently created report entry (any kind); <see cref="EntryFor"/> tries to reuse it while the requested uniqueness constraints still hold.</summary>
	private int? latestEntryId = null;

	// ---------------------------------------------------------------------------------------
	// Parallel-group state per report kind. Each *RowIds lists the rows written for the
	// current group. A group is reset whenever a fragment of another kind arrives or a
	// fragment has a different run/task/model.
	// ---------------------------------------------------------------------------------------

	/// <summary>Model Data row ids accumulated for the current parallel group.</summary>
	private readonly List<int> modelDataRowIds = new();
	/// <summary>Scalar-field fragments (Model Data) replayed into each new parallel-group row.</summary>
	private readonly List<ModelDataReportEntry> modelDataFragments = new();
	private int? modelDataRunId;
	private int? modelDataTaskId;
	private int? modelDataModelId;

	/// <summary>Combined States row ids accumulated for the current parallel group.</summary>
	private readonly List<int> combinedStatesRowIds = new();
	private int? combinedStatesRunId;
	private int? combinedStatesTaskId;
	private int? combinedStatesModelId;

	/// <summary>Drawing Data row ids accumulated for the current parallel group.</summary>
	private readonly List<int> drawingDataRowIds = new();
	/// <summary>Fragments replayed into each new parallel-group Drawing Data row so its record stays complete.</summary>
	private readonly List<DrawingDataReportEntry> drawingDataFragments = new();
	private int? drawingDataRunId;
	private int? drawingDataTaskId;
	private int? drawingDataModelId;

	/// <summary>Relations row ids accumulated for the current parallel group.</summary>
	private readonly List<int> relationsRowIds = new();
	private int? relationsRunId;
	private int? relationsTaskId;
	private int? relationsModelId;
	/// <summary>Failure state (Relations) replayed into each new parallel-group row so its record stays complete.</summary>
	private string? relationsFailureState;
	/// <summary>See <see cref="relationsFailureState"/>.</summary>
	private string? relationsPostRegenFailureState;

	/// <summary>Dependencies row ids accumulated for the current parallel group.</summary>
	private readonly List<int> dependenciesRowIds = new();
	private int? dependenciesRunId;
	private int? dependenciesTaskId;
	private int? dependenciesModelId;

	/// <summary>Feature Analysis row ids accumulated for the current parallel group.</summary>
	private readonly List<int> featuresRowIds = new();
	/// <summary>Parameter rows of the current group, keyed by (feature id, parameter name).</summary>
	private readonly Dictionary<(string featureId, string parameterName), int> featuresParameterRows = new();
	/// <summary>The key of the parameter row the most recent Feature Analysis parameter fragment wrote to; a fragment with neither feature id nor parameter name reuses it.</summary>
	private (string featureId, string parameterName)? featuresActiveParameterKey;
	/// <summary>Held matching-feature count (Feature Analysis) written into each new parallel-group row at insert.</summary>
	private int? featuresMatchingCount;
	private int? featuresRunId;
	private int? featuresTaskId;
	private int? featuresModelId;

	/// <summary>Layers row ids accumulated for the current parallel group.</summary>
	private readonly List<int> layersRowIds = new();
	private int? layersRunId;
	private int? layersTaskId;
	private int? layersModelId;

	/// <summary>Family Table row ids accumulated for the current parallel group.</summary>
	private readonly List<int> familyTableRowIds = new();
	/// <summary>Scalar-field fragments (Family Table) replayed into each new parallel-group row.</summary>
	private readonly List<FamilyTableReportEntry> familyTableFragments = new();
	private int? familyTableRunId;
	private int? familyTableTaskId;
	private int? familyTableModelId;

	/// <summary>Pro/PROGRAM row ids accumulated for the current parallel group (one per script line).</summary>
	private readonly List<int> proProgramRowIds = new();
	private int? proProgramRunId;
	private int? proProgramTaskId;
	private int? proProgramModelId;

	/// <summary>BOM Balloon row ids accumulated for the current parallel group.</summary>
	private readonly List<int> bomBalloonRowIds = new();
	private int? bomBalloonRunId;
	private int? bomBalloonTaskId;
	private int? bomBalloonModelId;

	/// <summary>Geometry Properties row ids accumulated for the current parallel group.</summary>
	private readonly List<int> geometryPropertiesRowIds = new();
	private int? geometryPropertiesRunId;
	private int? geometryPropertiesTaskId;
	private int? geometryPropertiesModelId;

	/// <summary>Mock row accumulated for the current parallel group.</summary>
	private int? mockRowId;
	private int? mockRunId;
	private int? mockTaskId;
	private int? mockModelId;

	public SQLite()
	{
	}

	public SQLite(ParseResult context)
	{
	}

	/// <summary>Resets the Model Data parallel-group state (so the next Model Data fragment starts a new report entry).</summary>
	private void ResetModelDataGroup()
	{
		this.modelDataRowIds.Clear();
		this.modelDataFragments.Clear();
		this.modelDataRunId = null;
		this.modelDataTaskId = null;
		this.modelDataModelId = null;
	}

	/// <summary>Resets the Combined States parallel-group state (so the next Combined States fragment starts a new report entry).</summary>
	private void ResetCombinedStatesGroup()
	{
		this.combinedStatesRowIds.Clear();
		this.combinedStatesRunId = null;
		this.combinedStatesTaskId = null;
		this.combinedStatesModelId = null;
	}

	/// <summary>Resets the Drawing Data parallel-group state (so the next Drawing Data fragment starts a new report entry).</summary>
	private void ResetDrawingDataGroup()
	{
		this.drawingDataRowIds.Clear();
		this.drawingDataFragments.Clear();
		this.drawingDataRunId = null;
		this.drawingDataTaskId = null;
		this.drawingDataModelId = null;
	}

	/// <summary>Resets the Relations parallel-group state (so the next Relations fragment starts a new report entry).</summary>
	private void ResetRelationsGroup()
	{
		this.relationsRowIds.Clear();
		this.relationsRunId = null;
		this.relationsTaskId = null;
		this.relationsModelId = null;
		this.relationsFailureState = null;
		this.relationsPostRegenFailureState = null;
	}

	/// <summary>Resets the Dependencies parallel-group state (so the next Dependencies fragment starts a new report entry).</summary>
	private void ResetDependenciesGroup()
	{
		this.dependenciesRowIds.Clear();
		this.dependenciesRunId = null;
		this.dependenciesTaskId = null;
		this.dependenciesModelId = null;
	}

	/// <summary>Resets the Feature Analysis parallel-group state (so the next Features fragment starts a new report entry).</summary>
	private void ResetFeaturesGroup()
	{
		this.featuresRowIds.Clear();
		this.featuresParameterRows.Clear();
		this.featuresActiveParameterKey = null;
		this.featuresMatchingCount = null;
		this.featuresRunId = null;
		this.featuresTaskId = null;
		this.featuresModelId = null;
	}

	/// <summary>Resets the Layers parallel-group state (so the next Layers fragment starts a new report entry).</summary>
	private void ResetLayersGroup()
	{
		this.layersRowIds.Clear();
		this.layersRunId = null;
		this.layersTaskId = null;
		this.layersModelId = null;
	}

	/// <summary>Resets the Family Table parallel-group state (so the next Family Table fragment starts a new report set).</summary>
	private void ResetFamilyTableGroup()
	{
		this.familyTableRowIds.Clear();
		this.familyTableFragments.Clear();
		this.familyTableRunId = null;
		this.familyTableTaskId = null;
		this.familyTableModelId = null;
	}

	/// <summary>Resets the Pro/PROGRAM parallel-group state (so the next script starts a new report row).</summary>
	private void ResetProProgramGroup()
	{
		this.proProgramRowIds.Clear();
		this.proProgramRunId = null;
		this.proProgramTaskId = null;
		this.proProgramModelId = null;
	}

	/// <summary>Resets the BOM Balloon parallel-group state (so the next BOM Balloon fragment starts a new report entry).</summary>
	private void ResetBomBalloonGroup()
	{
		this.bomBalloonRowIds.Clear();
		this.bomBalloonRunId = null;
		this.bomBalloonTaskId = null;
		this.bomBalloonModelId = null;
	}

	/// <summary>Resets the Geometry Properties parallel-group state.</summary>
	private void ResetGeometryPropertiesGroup()
	{
		this.geometryPropertiesRowIds.Clear();
		this.geometryPropertiesRunId = null;
		this.geometryPropertiesTaskId = null;
		this.geometryPropertiesModelId = null;
	}

	/// <summary>Resets the Mock parallel-group state (so the next Mock record starts a new report entry).</summary>
	private void ResetMockGroup()
	{
		this.mockRowId = null;
		this.mockRunId = null;
		this.mockTaskId = null;
		this.mockModelId = null;
	}

	/// <summary>
	/// Opens a database connection on demand and returns the current run id, creating it if needed,
	/// so a format that is never written to produces no file.
	/// </summary>
	private int EnsureDatabase()
	{
		if (this.database is null)
		{
			// The database lives in a temp file until SaveToFile copies it to the requested path.
			// A format that never receives an append never creates this file.
			string tempFilename = Path.GetTempFileName();
			this.database = new SQLiteDatabase(tempFilename);
			// A newly (re)created connection starts a fresh output session; the run id is created
			// lazily on the first report.
			this.currentRunId = null;
		}
		if (this.currentRunId is null)
		{
			// One run id is created per session and shared by every report kind until SaveToFile
			// or Dispose clears it.
			this.currentRunId = this.database.CreateNewRunId();
		}
		return this.currentRunId.Value;
	}

	/// <summary>Builds the System.CommandLine verb used to select this format from the CLI.</summary>
	public static Command BuildCommand()
	{
		Command command = new("SQLite", "Generate a SQLite report");
		return command;
	}

	/// <inheritdoc />
	public override void AppendReportEntries(IEnumerable<ReportEntry> entries)
	{
		foreach (ReportEntry entry in entries)
		{
			// Each report kind has its own parallel group, so reset every other kind's group
			// when this entry belongs to a different one.
			if (entry.ReportKind != ReportEntry.Kind.ModelDataReport) ResetModelDataGroup();
			if (entry.ReportKind != ReportEntry.Kind.CombinedStatesReport) ResetCombinedStatesGroup();
			if (entry.ReportKind != ReportEntry.Kind.DrawingDataReport) ResetDrawingDataGroup();
			if (entry.ReportKind != ReportEntry.Kind.RelationsReport) ResetRelationsGroup();
			if (entry.ReportKind != ReportEntry.Kind.DependenciesReport) ResetDependenciesGroup();
			if (entry.ReportKind != ReportEntry.Kind.FeaturesReport) ResetFeaturesGroup();
			if (entry.ReportKind != ReportEntry.Kind.LayersReport) ResetLayersGroup();
			if (entry.ReportKind != ReportEntry.Kind.FamilyTableReport) ResetFamilyTableGroup();
			if (entry.ReportKind != ReportEntry.Kind.ProProgramReport) ResetProProgramGroup();
			if (entry.ReportKind != ReportEntry.Kind.BomBalloonReport) ResetBomBalloonGroup();
			if (entry.ReportKind != ReportEntry.Kind.GeometryPropertiesReport) ResetGeometryPropertiesGroup();
			if (entry.ReportKind != ReportEntry.Kind.MockReport) ResetMockGroup();
			// Entries are dispatched one at a time, so the resets above run between every pair of
			// entries, not once per batch.
			base.AppendReportEntries([entry]);
		}
	}

	// ------------------------------------------------------------------
	// File IO
	// ------------------------------------------------------------------

	/// <inheritdoc />
	public override void LoadFromPreviousFile(string filename)
	{
		// The groups are cleared because their row ids belong to the old connection and would
		// point at the wrong rows in the loaded file.
		ResetModelDataGroup();
		ResetCombinedStatesGroup();
		ResetDrawingDataGroup();
		ResetRelationsGroup();
		ResetDependenciesGroup();
		ResetFeaturesGroup();
		ResetLayersGroup();
		ResetFamilyTableGroup();
		ResetProProgramGroup();
		ResetBomBalloonGroup();
		ResetGeometryPropertiesGroup();
		ResetMockGroup();

		if (this.database is not null)
		{
			this.database.Dispose();
			// The reopened database gets a fresh output session of its own.
			this.currentRunId = null;
		}
		// No session is ended on the old connection here, unlike in SaveToFile.
		this.database = new SQLiteDatabase(filename);
	}

	/// <inheritdoc />
	public override void SaveToFile(string filename)
	{
		// The groups are cleared first so no append after the save adds rows to a group from the
		// saved session.
		ResetModelDataGroup();
		ResetCombinedStatesGroup();
		ResetDrawingDataGroup();
		ResetRelationsGroup();
		ResetDependenciesGroup();
		ResetFeaturesGroup();
		ResetLayersGroup();
		ResetFamilyTableGroup();
		ResetProProgramGroup();
		ResetBomBalloonGroup();
		ResetGeometryPropertiesGroup();
		ResetMockGroup();

		// Nothing was ever appended, so no file is written.
		if (this.database is null) return;

		// Close this run's session before copying.
		if (this.currentRunId is not null)
		{
			// The session is ended before copying, so the saved file contains the closed session.
			this.database.EndSession(this.currentRunId.Value);
			this.currentRunId = null;
		}

		// The connection is disposed after the copy. The next append opens a new temp file with a
		// new run.
		this.database.SaveToFile(filename);
		this.database.Dispose();
		this.database = null;
	}

	// ------------------------------------------------------------------
	// Entry allocation for single-row kinds.
	// ------------------------------------------------------------------

	/// <summary>
	/// Returns the (entry id, parameters entry id) pair a new report value should be written into,
	/// reusing the most recently created entry when it matches the kind, session, task and model
	/// and none of <paramref name="constraints"/> is violated on it; otherwise a fresh entry is
	/// inserted.
	/// </summary>
	private (int entryId, int parametersEntryId) EntryFor(ReportEntry entry, int sessionId, int taskId, int modelId, params SQLiteDatabase.UniquenessConstraint[] constraints)
	{
		if (this.database is null) throw new Exception("The database connection has not been established");
		// Reuse is tried only for latestEntryId. Every parallel-group insert elsewhere also moves
		// latestEntryId, so a Parameter entry after a group write never reuses an entry created
		// before that group.
		if (this.latestEntryId is not null)
		{
			(int entryId, int parametersEntryId)? existing = this.database.GetExistingReportEntry(entry.ReportKind, this.latestEntryId.Value, sessionId, taskId, modelId);
			if (existing is not null)
			{
				bool conflict = false;
				foreach (SQLiteDatabase.UniquenessConstraint constraint in constraints)
				{
					// The constraints are checked against the entry's "ParameterReport" parameters
					// row. A value already present under the given column makes the entry
					// unusable, and the fragment rolls over to a new entry.
					if (!this.database.UniquenessHolds(entry.ReportKind, constraint, "ParameterReport", existing.Value.parametersEntryId))
					{
						conflict = true;
						break;
					}
				}
				// With no constraints passed, the loop is empty and an existing matching entry is
				// always reused.
				if (!conflict) return existing.Value;
			}
		}

		// No reusable row — insert a new entry; it becomes the latest one.
		(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, sessionId, taskId, modelId);
		if (inserted is not null)
		{
			(int entryId, int parametersEntryId) result = (inserted.Value.entryId, inserted.Value.parametersEntryId);
			// Only fresh inserts update latestEntryId. A reused entry already is the latest one.
			this.latestEntryId = result.entryId;
			return result;
		}
		else
		{
			throw new Exception("Could not create report entry!");
		}
	}

	// ------------------------------------------------------------------
	// Parameter reports
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendParameterReportEntry(ParameterReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		// EnsureDatabase always leaves database set, so this return is only a guard for the
		// nullable field.
		if (this.database is null) return;

		// Task and model ids are stored before any entry lookup, because EntryFor matches on both
		// ids.
		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		// A parameter whose name is already recorded on the latest entry rolls over to a new entry.
		(int entryId, int parametersEntryId) target = this.EntryFor(entry, currentRunId, taskId, modelId, new SQLiteDatabase.UniquenessConstraint {ColumnName = "parameter_name", ColumnValue = entry.ParameterTitle});
		int entryId = target.entryId;
		int parametersEntryId = target.parametersEntryId;

		IParameterReportCommands writers = this.database.ParameterCommands;
		if (entry.ParameterValue is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterValueCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterValue);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterType is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterTypeCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterType);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterDesignated is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterDesignatedCommand(parametersEntryId, entry.ParameterTitle, (bool)entry.ParameterDesignated);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterDescription is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterDescriptionCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterDescription);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterRelated is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterRelationdrivenCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterRelated);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterRestricted is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterRestrictedCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterRestricted);
			cmd.ExecuteNonQuery();
		}
		if (entry.ParameterUnit is not null)
		{
			using SqliteCommand cmd = writers.ReportParameterUnitCommand(parametersEntryId, entry.ParameterTitle, entry.ParameterUnit);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Universal (query) reports
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendUniversalReportEntry(UniversalReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);
		// A column title already recorded on the latest entry rolls over to a new entry.
		(int entryId, int parametersEntryId) target = this.EntryFor(entry, currentRunId, taskId, modelId, new SQLiteDatabase.UniquenessConstraint {ColumnName = "column_title", ColumnValue = entry.ColumnTitle});
		int entryId = target.entryId;
		int parametersEntryId = target.parametersEntryId;

		IUniversalReportCommands writers = this.database.UniversalCommands;
		if (entry.ColumnValue is not null)
		{
			using SqliteCommand cmd = writers.ReportUniversalColumnValueCommand(parametersEntryId, entry.ColumnTitle, entry.ColumnValue);
			cmd.ExecuteNonQuery();
		}
		if (entry.FilterMatched is not null)
		{
			using SqliteCommand cmd = writers.ReportUniversalFilterMatchedCommand(parametersEntryId, entry.ColumnTitle, (bool)entry.FilterMatched);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Dimension reports
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendDimensionsReportEntry(DimensionsReportEntry entry)
	{
		// This check comes before EnsureDatabase, so a session made only of unnamed dimensions
		// never opens a temp file or creates a run.
		if (entry.DimensionName is null) return; // dimensions without a name are not recorded

		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);
		(int entryId, int parametersEntryId) target = this.EntryFor(entry, currentRunId, taskId, modelId, new SQLiteDatabase.UniquenessConstraint {ColumnName = "dimension_name", ColumnValue = entry.DimensionName});
		int entryId = target.entryId;
		int parametersEntryId = target.parametersEntryId;

		IDimensionReportCommands writers = this.database.DimensionCommands;
		if (entry.DimensionType is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionTypeCommand(parametersEntryId, entry.DimensionName, entry.DimensionType);
			cmd.ExecuteNonQuery();
		}
		if (entry.NominalValue is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionNominalValueCommand(parametersEntryId, entry.DimensionName, (double)entry.NominalValue);
			cmd.ExecuteNonQuery();
		}
		if (entry.DisplayedValue is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionDisplayedValueCommand(parametersEntryId, entry.DimensionName, (double)entry.DisplayedValue);
			cmd.ExecuteNonQuery();
		}
		if (entry.IsBasic is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionIsBasicCommand(parametersEntryId, entry.DimensionName, (bool)entry.IsBasic);
			cmd.ExecuteNonQuery();
		}
		if (entry.IsInspection is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionIsInspectionCommand(parametersEntryId, entry.DimensionName, (bool)entry.IsInspection);
			cmd.ExecuteNonQuery();
		}
		if (entry.Tolerance is not null)
		{
			using SqliteCommand cmd = writers.ReportDimensionToleranceCommand(parametersEntryId, entry.DimensionName, entry.Tolerance);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Drawing Data reports — one row per list item, folded together when
	// several fragments of the same drawing arrive in a row: the first
	// fragment creates the rows, later ones join them.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendDrawingDataReportEntry(DrawingDataReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		// The group's row list is reused only while run, task and model all match the previous
		// Drawing Data fragment. On the first fragment these fields are null, so the first
		// fragment always starts a group.
		if (this.drawingDataRunId != currentRunId || this.drawingDataTaskId != taskId || this.drawingDataModelId != modelId)
		{
			this.ResetDrawingDataGroup();
			this.drawingDataRunId = currentRunId;
			this.drawingDataTaskId = taskId;
			this.drawingDataModelId = modelId;
		}

		int itemCount = 0;
		// The row count is the longest of the ten lists. Null lists count as 0.
		foreach (IList<string>? list in new[] {entry.AllModels, entry.AllModelsNotDisplayed, entry.ViewLineDisplayStyle, entry.ViewsOutsideSheet, entry.UsedSymbols, entry.SymbolPaths, entry.DetailNotes, entry.DetailNotesFonts, entry.DetailNotesOutsideSheet, entry.DimensionsOutsideSheets})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		IDrawingDataReportCommands writers = this.database.DrawingDataCommands;

		// Make sure the drawing has at least one row, then one per list-entry.
		while (this.drawingDataRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create drawing data report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			int rowId = inserted.Value.parametersEntryId;
			this.drawingDataRowIds.Add(rowId);

			// Give it the scalars the earlier fragments wrote.
			foreach (DrawingDataReportEntry fragment in this.drawingDataFragments)
			{
				WriteDrawingDataScalars(writers, rowId, fragment);
			}
		}

		for (int index = 0; index < this.drawingDataRowIds.Count; ++index)
		{
			int rowId = this.drawingDataRowIds[index];
			// The current fragment's scalars go to every row, including extra rows that get no
			// list values from it.
			WriteDrawingDataScalars(writers, rowId, entry);

			// The braces below are a separate block, not the body of this if. The item index is
			// written for every index smaller than itemCount.
			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportDrawingDataItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.AllModels is not null && index < entry.AllModels.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataAllModelCommand(rowId, entry.AllModels[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.AllModelsNotDisplayed is not null && index < entry.AllModelsNotDisplayed.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataAllModelNotDisplayedCommand(rowId, entry.AllModelsNotDisplayed[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ViewLineDisplayStyle is not null && index < entry.ViewLineDisplayStyle.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataViewLineDisplayStyleCommand(rowId, entry.ViewLineDisplayStyle[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ViewsOutsideSheet is not null && index < entry.ViewsOutsideSheet.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataViewOutsideSheetCommand(rowId, entry.ViewsOutsideSheet[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.UsedSymbols is not null && index < entry.UsedSymbols.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataUsedSymbolCommand(rowId, entry.UsedSymbols[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.SymbolPaths is not null && index < entry.SymbolPaths.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataSymbolPathCommand(rowId, entry.SymbolPaths[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.DetailNotes is not null && index < entry.DetailNotes.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataDetailNoteCommand(rowId, entry.DetailNotes[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.DetailNotesFonts is not null && index < entry.DetailNotesFonts.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataDetailNoteFontCommand(rowId, entry.DetailNotesFonts[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.DetailNotesOutsideSheet is not null && index < entry.DetailNotesOutsideSheet.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataDetailNoteOutsideSheetCommand(rowId, entry.DetailNotesOutsideSheet[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.DimensionsOutsideSheets is not null && index < entry.DimensionsOutsideSheets.Count)
			{
				using SqliteCommand cmd = writers.ReportDrawingDataDimensionOutsideSheetCommand(rowId, entry.DimensionsOutsideSheets[index]);
				cmd.ExecuteNonQuery();
			}
		}

		// The fragment is stored after the rows are written. Its scalars are replayed only into
		// rows created by later fragments, since this fragment already wrote its own rows.
		this.drawingDataFragments.Add(entry);
	}

	/// <summary>Writes the scalar Drawing Data columns present in a fragment (used both when a group's row is created, to replay earlier fragments, and for each row of the current fragment).</summary>
	private static void WriteDrawingDataScalars(IDrawingDataReportCommands commands, int rowId, DrawingDataReportEntry entry)
	{
		if (entry.ActualModel is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataActualModelCommand(rowId, entry.ActualModel);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumSheets is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataNumSheetsCommand(rowId, (int)entry.NumSheets);
			cmd.ExecuteNonQuery();
		}
		if (entry.SheetFormat is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataSheetFormatCommand(rowId, entry.SheetFormat);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumDimensions is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataNumDimensionsCommand(rowId, (int)entry.NumDimensions);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumDimensionsInSolids is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataNumDimensionsInSolidsCommand(rowId, (int)entry.NumDimensionsInSolids);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumViews is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataNumViewsCommand(rowId, (int)entry.NumViews);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumSymbols is not null)
		{
			using SqliteCommand cmd = commands.ReportDrawingDataNumSymbolsCommand(rowId, (int)entry.NumSymbols);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Relations reports — parallel-group fold so a model's relations and
	// its failure-state fragments land on the same rows.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendRelationsReportEntry(RelationsReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.relationsRunId != currentRunId || this.relationsTaskId != taskId || this.relationsModelId != modelId)
		{
			this.ResetRelationsGroup();
			this.relationsRunId = currentRunId;
			this.relationsTaskId = taskId;
			this.relationsModelId = modelId;
		}

		// Row count is the longer of the two relation lists. Example: 5 relations and 3
		// post-regeneration relations give 5 rows, and rows 3–4 receive only a relation.
		int itemCount = Math.Max(entry.ModelRelations?.Count ?? 0, entry.ModelPostRegenRelations?.Count ?? 0);

		IRelationsReportCommands writers = this.database.RelationsCommands;

		// Ensure at least one row (a record may have failure-state fragments without any relations).
		while (this.relationsRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create relations report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			int rowId = inserted.Value.parametersEntryId;
			this.relationsRowIds.Add(rowId);

			// Give it a copy of any failure states set earlier in this group.
			if (this.relationsFailureState is not null)
			{
				using SqliteCommand failureCmd = writers.ReportRelationsModelRelationFailureStateCommand(rowId, this.relationsFailureState);
				failureCmd.ExecuteNonQuery();
			}
			if (this.relationsPostRegenFailureState is not null)
			{
				using SqliteCommand failureCmd = writers.ReportRelationsModelRelationPostRegenFailureStateCommand(rowId, this.relationsPostRegenFailureState);
				failureCmd.ExecuteNonQuery();
			}
		}

		// Apply this record's failure states to every row of the group.
		for (int i = 0; i < this.relationsRowIds.Count; ++i)
		{
			int rowId = this.relationsRowIds[i];
			if (entry.ModelRelationFailureState is not null)
			{
				using SqliteCommand failureCmd = writers.ReportRelationsModelRelationFailureStateCommand(rowId, entry.ModelRelationFailureState);
				failureCmd.ExecuteNonQuery();
			}
			if (entry.ModelRelationPostRegenFailureState is not null)
			{
				using SqliteCommand failureCmd = writers.ReportRelationsModelRelationPostRegenFailureStateCommand(rowId, entry.ModelRelationPostRegenFailureState);
				failureCmd.ExecuteNonQuery();
			}

			if (i >= itemCount) continue; // extra row, from an earlier record with more items
			{
				using SqliteCommand cmd = writers.ReportRelationsItemIndexCommand(rowId, i);
				cmd.ExecuteNonQuery();
			}
			if (entry.ModelRelations is not null && i < entry.ModelRelations.Count)
			{
				using SqliteCommand relationCmd = writers.ReportRelationsModelRelationCommand(rowId, entry.ModelRelations[i]);
				relationCmd.ExecuteNonQuery();
			}
			if (entry.ModelPostRegenRelations is not null && i < entry.ModelPostRegenRelations.Count)
			{
				using SqliteCommand relationCmd = writers.ReportRelationsModelPostRegenRelationCommand(rowId, entry.ModelPostRegenRelations[i]);
				relationCmd.ExecuteNonQuery();
			}
		}

		// Remember this record's failure states for the rest of the group.
		if (entry.ModelRelationFailureState is not null) this.relationsFailureState = entry.ModelRelationFailureState;
		if (entry.ModelRelationPostRegenFailureState is not null) this.relationsPostRegenFailureState = entry.ModelRelationPostRegenFailureState;
	}

	// ------------------------------------------------------------------
	// Model Data reports — parallel-group fold so the scalar and the list
	// fragments of a record land on the same rows.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendModelDataReportEntry(ModelDataReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		// This uses the same run/task/model rule as Drawing Data. Scalar fragments and list
		// fragments of one model fold onto the same rows only while these ids stay unchanged.
		if (this.modelDataRunId != currentRunId || this.modelDataTaskId != taskId || this.modelDataModelId != modelId)
		{
			this.ResetModelDataGroup();
			this.modelDataRunId = currentRunId;
			this.modelDataTaskId = taskId;
			this.modelDataModelId = modelId;
		}

		int itemCount = 0;
		// Only these five lists decide the row count. A purely scalar fragment gives 0 and still
		// ensures one row.
		foreach (IList<string>? list in new[] {entry.FirstNFeatures, entry.FlexibleFeatures, entry.CrossSections, entry.Patterns, entry.SimplifiedRepresentations})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		IModelDataReportCommands writers = this.database.ModelDataCommands;

		// Make sure the record has at least one row, then one per list-entry; new rows get the
		// scalars of the earlier fragments.
		while (this.modelDataRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create model data report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			int rowId = inserted.Value.parametersEntryId;
			this.modelDataRowIds.Add(rowId);

			// Give it the scalars the earlier fragments wrote.
			foreach (ModelDataReportEntry fragment in this.modelDataFragments)
			{
				WriteModelDataScalars(writers, rowId, fragment);
			}
		}

		for (int index = 0; index < this.modelDataRowIds.Count; ++index)
		{
			int rowId = this.modelDataRowIds[index];
			// Scalars are written to every row of the group, so each row holds a complete copy of
			// the record-level values.
			WriteModelDataScalars(writers, rowId, entry);

			// Rows beyond this fragment's lists still got the scalars above, but they get no index
			// or list values from this fragment.
			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportModelDataItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.FirstNFeatures is not null && index < entry.FirstNFeatures.Count)
			{
				using SqliteCommand cmd = writers.ReportModelDataFirstNFeatureCommand(rowId, entry.FirstNFeatures[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.FlexibleFeatures is not null && index < entry.FlexibleFeatures.Count)
			{
				using SqliteCommand cmd = writers.ReportModelDataFlexibleFeatureCommand(rowId, entry.FlexibleFeatures[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.CrossSections is not null && index < entry.CrossSections.Count)
			{
				using SqliteCommand cmd = writers.ReportModelDataCrossSectionCommand(rowId, entry.CrossSections[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.Patterns is not null && index < entry.Patterns.Count)
			{
				using SqliteCommand cmd = writers.ReportModelDataPatternCommand(rowId, entry.Patterns[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.SimplifiedRepresentations is not null && index < entry.SimplifiedRepresentations.Count)
			{
				using SqliteCommand cmd = writers.ReportModelDataSimplifiedRepresentationCommand(rowId, entry.SimplifiedRepresentations[index]);
				cmd.ExecuteNonQuery();
			}
		}

		// The fragment is recorded only after its own writes, so it is replayed only into rows
		// added afterwards.
		this.modelDataFragments.Add(entry);
	}

	/// <summary>Writes the scalar Model Data columns present in a fragment (used both when a group's row is created, to replay earlier fragments, and for each row of the current fragment).</summary>
	private static void WriteModelDataScalars(IModelDataReportCommands commands, int rowId, ModelDataReportEntry entry)
	{
		if (entry.ModelName is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataModelNameCommand(rowId, entry.ModelName);
			cmd.ExecuteNonQuery();
		}
		if (entry.ModelNameWithoutGeneric is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataModelNameWithoutGenericCommand(rowId, entry.ModelNameWithoutGeneric);
			cmd.ExecuteNonQuery();
		}
		if (entry.FileVersion is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataFileVersionCommand(rowId, (int)entry.FileVersion);
			cmd.ExecuteNonQuery();
		}
		if (entry.CommonName is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataCommonNameCommand(rowId, entry.CommonName);
			cmd.ExecuteNonQuery();
		}
		if (entry.ReportedFileName is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataReportedFileNameCommand(rowId, entry.ReportedFileName);
			cmd.ExecuteNonQuery();
		}
		if (entry.ReportedPath is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataReportedPathCommand(rowId, entry.ReportedPath);
			cmd.ExecuteNonQuery();
		}
		if (entry.ReportedSize is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataReportedSizeCommand(rowId, (int)entry.ReportedSize);
			cmd.ExecuteNonQuery();
		}
		if (entry.Date is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataDateCommand(rowId, entry.Date);
			cmd.ExecuteNonQuery();
		}
		if (entry.IsModified is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataIsModifiedCommand(rowId, (bool)entry.IsModified);
			cmd.ExecuteNonQuery();
		}
		if (entry.Accuracy is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataAccuracyCommand(rowId, entry.Accuracy);
			cmd.ExecuteNonQuery();
		}
		if (entry.Tolerance is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataToleranceCommand(rowId, entry.Tolerance);
			cmd.ExecuteNonQuery();
		}
		if (entry.UnitSystem is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataUnitSystemCommand(rowId, entry.UnitSystem);
			cmd.ExecuteNonQuery();
		}
		if (entry.GenericName is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataGenericNameCommand(rowId, entry.GenericName);
			cmd.ExecuteNonQuery();
		}
		if (entry.Density is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataDensityCommand(rowId, (double)entry.Density);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumberOfFeatures is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataNumberOfFeaturesCommand(rowId, (int)entry.NumberOfFeatures);
			cmd.ExecuteNonQuery();
		}
		if (entry.RegenerationStatus is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataRegenerationStatusCommand(rowId, entry.RegenerationStatus);
			cmd.ExecuteNonQuery();
		}
		if (entry.CurrentViewTransformationMatrix is not null)
		{
			using SqliteCommand cmd = commands.ReportModelDataCurrentViewTransformationMatrixCommand(rowId, entry.CurrentViewTransformationMatrix);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Mock report — consecutive records with the same run/task/model fold
	// into one row that carries the mock id.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendTestReport(ReportEntry.MockReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		// A fresh run/task/model starts a new row.
		if (this.mockRunId != currentRunId || this.mockTaskId != taskId || this.mockModelId != modelId)
		{
			this.ResetMockGroup();
			this.mockRunId = currentRunId;
			this.mockTaskId = taskId;
			this.mockModelId = modelId;
		}

		// The row is created lazily, once per group.
		if (this.mockRowId is null)
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create mock report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.mockRowId = inserted.Value.parametersEntryId;
		}

		using SqliteCommand mockCmd = this.database.MockCommands.ReportMockIdCommand(this.mockRowId.Value, entry.MockId);
		mockCmd.ExecuteNonQuery();
	}

	// ------------------------------------------------------------------
	// Material reports — one value per material name; a name already
	// recorded on the latest entry rolls over to a new entry.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendReportMaterialsEntry(MaterialsReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		IMaterialReportCommands writers = this.database.MaterialCommands;

		if (entry.AllMaterials is not null)
		{
			foreach (string item in entry.AllMaterials)
			{
				(int entryId, int parametersEntryId) target = this.EntryFor(entry, currentRunId, taskId, modelId, new SQLiteDatabase.UniquenessConstraint {ColumnName = "material", ColumnValue = item});
				int entryId = target.entryId;
				int parametersEntryId = target.parametersEntryId;

				using SqliteCommand nameCmd = writers.ReportMaterialNameCommand(parametersEntryId, item);
				nameCmd.ExecuteNonQuery();
				// The current material is written onto every material's row, not onto a separate
				// row.
				if (entry.CurrentMaterial is not null)
				{
					using SqliteCommand curCmd = writers.ReportCurrentMaterialCommand(parametersEntryId, entry.CurrentMaterial);
					curCmd.ExecuteNonQuery();
				}
			}
		}
	}

	// ------------------------------------------------------------------
	// Feature Analysis reports — one row per feature, plus parameter rows
	// keyed by (feature id, parameter name).
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendReportFeaturesEntry(FeaturesReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.featuresRunId != currentRunId || this.featuresTaskId != taskId || this.featuresModelId != modelId)
		{
			this.ResetFeaturesGroup();
			this.featuresRunId = currentRunId;
			this.featuresTaskId = taskId;
			this.featuresModelId = modelId;
		}

		// One row per list-entry (names, ids, types), topped up when fragments arrive.
		int itemCount = Math.Max(entry.FeatureName?.Count ?? 0, Math.Max(entry.FeatureIds?.Count ?? 0, entry.FeatureType?.Count ?? 0));
		// Any of these six fields routes the fragment into the keyed parameter-row path below,
		// separate from the per-index list rows.
		bool hasParameterData = entry.FeatureID is not null || entry.FeatureParameterName is not null || entry.FeatureParameterNameFeature is not null || entry.FeatureParameterValue is not null || entry.FeatureParameterValueFeature is not null || entry.FeatureParameterValueParamName is not null;

		IFeaturesReportCommands writers = this.database.FeaturesCommands;

		// The matching-feature count is a record-level scalar; hold it so rows created later in the
		// group carry it too.
		if (entry.NumberOfMatchingFeatures is not null) this.featuresMatchingCount = entry.NumberOfMatchingFeatures;

		// A fragment that carries only parameter data creates no list rows.
		int rowCount = hasParameterData && itemCount == 0 && entry.NumberOfMatchingFeatures is null ? 0 : Math.Max(1, itemCount);
		while (this.featuresRowIds.Count < rowCount)
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create features report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			int rowId = inserted.Value.parametersEntryId;
			this.featuresRowIds.Add(rowId);
			if (this.featuresMatchingCount is not null)
			{
				using SqliteCommand cmd = writers.ReportFeaturesNumberOfMatchingFeaturesCommand(rowId, (int)this.featuresMatchingCount);
				cmd.ExecuteNonQuery();
			}
		}

		for (int index = 0; index < this.featuresRowIds.Count; ++index)
		{
			int rowId = this.featuresRowIds[index];
			if (entry.NumberOfMatchingFeatures is not null)
			{
				using SqliteCommand cmd = writers.ReportFeaturesNumberOfMatchingFeaturesCommand(rowId, (int)entry.NumberOfMatchingFeatures);
				cmd.ExecuteNonQuery();
			}

			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportFeaturesItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.FeatureName is not null && index < entry.FeatureName.Count)
			{
				using SqliteCommand cmd = writers.ReportFeaturesFeatureNameCommand(rowId, entry.FeatureName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.FeatureIds is not null && index < entry.FeatureIds.Count)
			{
				using SqliteCommand cmd = writers.ReportFeaturesFeatureIdCommand(rowId, entry.FeatureIds[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.FeatureType is not null && index < entry.FeatureType.Count)
			{
				using SqliteCommand cmd = writers.ReportFeaturesFeatureTypeCommand(rowId, entry.FeatureType[index]);
				cmd.ExecuteNonQuery();
			}
		}

		// A fragment without parameter fields stops here and leaves featuresActiveParameterKey
		// untouched.
		if (!hasParameterData) return;

		// Resolve the parameter row: a fragment with neither feature id nor parameter name reuses
		// the active key; a fragment with only one of them resolves to the single known key that
		// matches it.
		string? parameterName = entry.FeatureParameterValueParamName ?? entry.FeatureParameterName;
		(string featureId, string parameterName) key = (entry.FeatureID, parameterName);
		// Parameter-row key resolution. A fragment with neither feature id nor parameter name
		// reuses the key of the previous parameter fragment, so a value that arrives alone lands
		// on the row its name arrived on. If there is no active key yet, the key stays (null,
		// null) and gets a row of its own.
		if (entry.FeatureID is null && parameterName is null && this.featuresActiveParameterKey is { } active)
		{
			key = active;
		}
		else if (entry.FeatureID is null && parameterName is not null)
		{
			List<(string featureId, string parameterName)> matches = [];
			foreach ((string featureId, string parameterName) candidate in this.featuresParameterRows.Keys)
			{
				if (candidate.parameterName == parameterName) matches.Add(candidate);
			}
			if (matches.Count == 1) key = matches[0];
		}
		else if (entry.FeatureID is not null && parameterName is null)
		{
			List<(string featureId, string parameterName)> matches = [];
			foreach ((string featureId, string parameterName) candidate in this.featuresParameterRows.Keys)
			{
				if (candidate.featureId == entry.FeatureID) matches.Add(candidate);
			}
			if (matches.Count == 1) key = matches[0];
		}

		if (!this.featuresParameterRows.TryGetValue(key, out int parameterRowId))
		{
			// A row recorded under the feature id alone or the parameter name alone is taken over
			// by the full key instead of creating another row.
			(string featureId, string parameterName) featureOnlyKey = (entry.FeatureID, null);
			(string featureId, string parameterName) nameOnlyKey = (null, parameterName);
			// When both halves are known but the full key is new, a row started under (id, null)
			// or (null, name) is renamed to the full key instead of creating a second row. The
			// feature-only key is checked first, so it wins when both partial keys exist.
			if (entry.FeatureID is not null && parameterName is not null && (this.featuresParameterRows.TryGetValue(featureOnlyKey, out parameterRowId) || this.featuresParameterRows.TryGetValue(nameOnlyKey, out parameterRowId)))
			{
				// ContainsKey repeats the order of the TryGetValue calls above. That way the key
				// removed is the same one whose row id was taken.
				this.featuresParameterRows.Remove(this.featuresParameterRows.ContainsKey(featureOnlyKey) ? featureOnlyKey : nameOnlyKey);
				this.featuresParameterRows[key] = parameterRowId;
			}
			else
			{
				(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
				if (inserted is null)
				{
					throw new Exception("Could not create feature parameter report entry!");
				}
				this.latestEntryId = inserted.Value.entryId;
				parameterRowId = inserted.Value.parametersEntryId;
				this.featuresParameterRows[key] = parameterRowId;
			}
		}
		// This is remembered even when the key came from a fallback, so the next id-less and
		// name-less fragment continues on this same row.
		this.featuresActiveParameterKey = key;

		if (entry.FeatureID is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureIdCommand(parameterRowId, entry.FeatureID);
			cmd.ExecuteNonQuery();
		}
		if (entry.FeatureParameterName is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureParameterNameCommand(parameterRowId, entry.FeatureParameterName);
			cmd.ExecuteNonQuery();
		}
		// The feature name of a parameter fragment goes into the same feature-name column that
		// list rows use. The parameter row and the list rows share column names and differ only by
		// row.
		if (entry.FeatureParameterNameFeature is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureNameCommand(parameterRowId, entry.FeatureParameterNameFeature);
			cmd.ExecuteNonQuery();
		}
		if (entry.FeatureParameterValue is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureParameterValueCommand(parameterRowId, entry.FeatureParameterValue);
			cmd.ExecuteNonQuery();
		}
		if (entry.FeatureParameterValueFeature is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureNameCommand(parameterRowId, entry.FeatureParameterValueFeature);
			cmd.ExecuteNonQuery();
		}
		if (entry.FeatureParameterValueParamName is not null)
		{
			using SqliteCommand cmd = writers.ReportFeaturesFeatureParameterNameCommand(parameterRowId, entry.FeatureParameterValueParamName);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Dependencies reports — parallel-group fold so a record's dependency,
	// path, layout and missing lists land on the same rows.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendReportDependenciesEntry(DependenciesReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.dependenciesRunId != currentRunId || this.dependenciesTaskId != taskId || this.dependenciesModelId != modelId)
		{
			this.ResetDependenciesGroup();
			this.dependenciesRunId = currentRunId;
			this.dependenciesTaskId = taskId;
			this.dependenciesModelId = modelId;
		}

		int itemCount = 0;
		foreach (IList<string>? list in new[] {entry.AllDependencies, entry.AllWithPath, entry.OnlyPaths, entry.DependentLayouts, entry.MissingDependencies})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		IDependenciesReportCommands writers = this.database.DependenciesCommands;

		// Dependencies have no scalar fields, so new rows need no replay. Each list value goes
		// only to its index row.
		while (this.dependenciesRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create dependencies report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.dependenciesRowIds.Add(inserted.Value.parametersEntryId);
		}

		for (int index = 0; index < this.dependenciesRowIds.Count; ++index)
		{
			int rowId = this.dependenciesRowIds[index];
			// Extra rows left from a longer earlier fragment keep that fragment's values
			// unchanged.
			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportDependenciesItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.AllDependencies is not null && index < entry.AllDependencies.Count)
			{
				using SqliteCommand cmd = writers.ReportDependenciesAllDependencyCommand(rowId, entry.AllDependencies[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.AllWithPath is not null && index < entry.AllWithPath.Count)
			{
				using SqliteCommand cmd = writers.ReportDependenciesAllWithPathCommand(rowId, entry.AllWithPath[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.OnlyPaths is not null && index < entry.OnlyPaths.Count)
			{
				using SqliteCommand cmd = writers.ReportDependenciesOnlyPathCommand(rowId, entry.OnlyPaths[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.DependentLayouts is not null && index < entry.DependentLayouts.Count)
			{
				using SqliteCommand cmd = writers.ReportDependenciesDependentLayoutCommand(rowId, entry.DependentLayouts[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.MissingDependencies is not null && index < entry.MissingDependencies.Count)
			{
				using SqliteCommand cmd = writers.ReportDependenciesMissingDependencyCommand(rowId, entry.MissingDependencies[index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	// ------------------------------------------------------------------
	// Combined States reports — parallel-group fold so the state-name
	// fragments land on the same rows.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendCombinedStatesReportEntry(CombinedStatesReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.combinedStatesRunId != currentRunId || this.combinedStatesTaskId != taskId || this.combinedStatesModelId != modelId)
		{
			this.ResetCombinedStatesGroup();
			this.combinedStatesRunId = currentRunId;
			this.combinedStatesTaskId = taskId;
			this.combinedStatesModelId = modelId;
		}

		// At least one row, even when every list is null.
		int itemCount = 0;
		foreach (IList<string>? list in new[] {entry.CombStateName, entry.OrientationName, entry.SimprepName, entry.StyleStateName, entry.XsecName, entry.ExplodeStateName, entry.LayerStateName, entry.AnnotationsEnabled, entry.SupplementalGeometryEnabled})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		ICombinedStatesReportCommands writers = this.database.CombinedStatesCommands;

		while (this.combinedStatesRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create combined states report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.combinedStatesRowIds.Add(inserted.Value.parametersEntryId);
		}

		for (int index = 0; index < this.combinedStatesRowIds.Count; ++index)
		{
			int rowId = this.combinedStatesRowIds[index];
			// With itemCount 0 every row is skipped, so an all-null fragment only makes sure one
			// empty row exists.
			if (index >= itemCount) continue;
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.CombStateName is not null && index < entry.CombStateName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesCombStateNameCommand(rowId, entry.CombStateName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.OrientationName is not null && index < entry.OrientationName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesOrientationNameCommand(rowId, entry.OrientationName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.SimprepName is not null && index < entry.SimprepName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesSimprepNameCommand(rowId, entry.SimprepName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.StyleStateName is not null && index < entry.StyleStateName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesStyleStateNameCommand(rowId, entry.StyleStateName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.XsecName is not null && index < entry.XsecName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesXsecNameCommand(rowId, entry.XsecName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ExplodeStateName is not null && index < entry.ExplodeStateName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesExplodeStateNameCommand(rowId, entry.ExplodeStateName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.LayerStateName is not null && index < entry.LayerStateName.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesLayerStateNameCommand(rowId, entry.LayerStateName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.AnnotationsEnabled is not null && index < entry.AnnotationsEnabled.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesAnnotationsEnabledCommand(rowId, entry.AnnotationsEnabled[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.SupplementalGeometryEnabled is not null && index < entry.SupplementalGeometryEnabled.Count)
			{
				using SqliteCommand cmd = writers.ReportCombinedStatesSupplementalGeometryEnabledCommand(rowId, entry.SupplementalGeometryEnabled[index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	// ------------------------------------------------------------------
	// BOM Balloon reports — parallel-group fold so the list fragments of
	// one record land on the same rows.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendBomBalloonsReportEntry(ReportBomBalloonsEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.bomBalloonRunId != currentRunId || this.bomBalloonTaskId != taskId || this.bomBalloonModelId != modelId)
		{
			this.ResetBomBalloonGroup();
			this.bomBalloonRunId = currentRunId;
			this.bomBalloonTaskId = taskId;
			this.bomBalloonModelId = modelId;
		}

		int itemCount = 0;
		// The row count is the longest of sheets, indexes, positions and envelopes, and list
		// entries pair up by index.
		foreach (IList<string>? list in new[] {entry.Sheets, entry.Indexes, entry.Positions, entry.Envelopes})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		IBomBalloonReportCommands writers = this.database.BomBalloonCommands;

		while (this.bomBalloonRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create BOM Balloon report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.bomBalloonRowIds.Add(inserted.Value.parametersEntryId);
		}

		for (int index = 0; index < this.bomBalloonRowIds.Count; ++index)
		{
			int rowId = this.bomBalloonRowIds[index];
			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportBomBalloonItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.Sheets is not null && index < entry.Sheets.Count)
			{
				using SqliteCommand cmd = writers.ReportBomBalloonSheetCommand(rowId, entry.Sheets[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.Indexes is not null && index < entry.Indexes.Count)
			{
				using SqliteCommand cmd = writers.ReportBomBalloonIndexCommand(rowId, entry.Indexes[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.Positions is not null && index < entry.Positions.Count)
			{
				using SqliteCommand cmd = writers.ReportBomBalloonPositionCommand(rowId, entry.Positions[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.Envelopes is not null && index < entry.Envelopes.Count)
			{
				using SqliteCommand cmd = writers.ReportBomBalloonEnvelopeCommand(rowId, entry.Envelopes[index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	// ------------------------------------------------------------------
	// Layers reports — one row per layer across the name/count/status
	// fragments.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendLayersReportEntry(LayersReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.layersRunId != currentRunId || this.layersTaskId != taskId || this.layersModelId != modelId)
		{
			this.ResetLayersGroup();
			this.layersRunId = currentRunId;
			this.layersTaskId = taskId;
			this.layersModelId = modelId;
		}

		// One row per list-entry (names, element counts, statuses), topped up when
		// fragments arrive in any order.
		int itemCount = Math.Max(entry.LayerName?.Count ?? 0, Math.Max(entry.LayerNumElems?.Count ?? 0, entry.LayerStatus?.Count ?? 0));

		ILayersReportCommands writers = this.database.LayersCommands;

		while (this.layersRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create layers report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.layersRowIds.Add(inserted.Value.parametersEntryId);
		}

		for (int index = 0; index < this.layersRowIds.Count; ++index)
		{
			int rowId = this.layersRowIds[index];
			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportLayersItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.LayerName is not null && index < entry.LayerName.Count)
			{
				using SqliteCommand cmd = writers.ReportLayersLayerNameCommand(rowId, entry.LayerName[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.LayerNumElems is not null && index < entry.LayerNumElems.Count)
			{
				using SqliteCommand cmd = writers.ReportLayersLayerNumElemsCommand(rowId, entry.LayerNumElems[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.LayerStatus is not null && index < entry.LayerStatus.Count)
			{
				using SqliteCommand cmd = writers.ReportLayersLayerStatusCommand(rowId, entry.LayerStatus[index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	// ------------------------------------------------------------------
	// Family Table reports — one row per instance; the scalar fragments of
	// the group are replayed into every row.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendFamilyTableReportEntry(FamilyTableReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.familyTableRunId != currentRunId || this.familyTableTaskId != taskId || this.familyTableModelId != modelId)
		{
			this.ResetFamilyTableGroup();
			this.familyTableRunId = currentRunId;
			this.familyTableTaskId = taskId;
			this.familyTableModelId = modelId;
		}

		int itemCount = 0;
		// The counts are gathered as ints because these lists are not all string lists, unlike the
		// other kinds.
		foreach (int count in new int[] {entry.InstanceNames?.Count ?? 0, entry.FullNames?.Count ?? 0, entry.HasSubFamilyTables?.Count ?? 0, entry.NumberOfSubInstances?.Count ?? 0, entry.IsUnregenerated?.Count ?? 0, entry.IsLocked?.Count ?? 0})
		{
			itemCount = Math.Max(itemCount, count);
		}

		IFamilyTableReportCommands writers = this.database.FamilyTableCommands;

		while (this.familyTableRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create family table report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			int rowId = inserted.Value.parametersEntryId;
			this.familyTableRowIds.Add(rowId);

			// A newly created instance row receives the table-level scalars of every earlier
			// fragment in the group.
			foreach (FamilyTableReportEntry fragment in this.familyTableFragments) WriteFamilyTableScalars(writers, rowId, fragment);
		}

		for (int index = 0; index < this.familyTableRowIds.Count; ++index)
		{
			int rowId = this.familyTableRowIds[index];
			// Family-table scalars are copied onto every instance row rather than kept on a
			// separate row.
			WriteFamilyTableScalars(writers, rowId, entry);

			if (index >= itemCount) continue; // extra row, from an earlier fragment with more items
			{
				using SqliteCommand cmd = writers.ReportFamilyTableItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.InstanceNames is not null && index < entry.InstanceNames.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableInstanceNameCommand(rowId, entry.InstanceNames[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.FullNames is not null && index < entry.FullNames.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableFullNameCommand(rowId, entry.FullNames[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.HasSubFamilyTables is not null && index < entry.HasSubFamilyTables.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableHasSubFamilyTableCommand(rowId, entry.HasSubFamilyTables[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.NumberOfSubInstances is not null && index < entry.NumberOfSubInstances.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableNumberOfSubInstancesCommand(rowId, entry.NumberOfSubInstances[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.IsUnregenerated is not null && index < entry.IsUnregenerated.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableIsUnregeneratedCommand(rowId, entry.IsUnregenerated[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.IsLocked is not null && index < entry.IsLocked.Count)
			{
				using SqliteCommand cmd = writers.ReportFamilyTableIsLockedCommand(rowId, entry.IsLocked[index]);
				cmd.ExecuteNonQuery();
			}
		}

		// The fragment is stored for replay into rows that later fragments add.
		this.familyTableFragments.Add(entry);
	}

	/// <summary>Writes the scalar Family Table columns present in a fragment (used both when a group's row is created, to replay earlier fragments, and for each row of the current fragment).</summary>
	private static void WriteFamilyTableScalars(IFamilyTableReportCommands commands, int rowId, FamilyTableReportEntry entry)
	{
		if (entry.NumFirstLevelInstances is not null)
		{
			using SqliteCommand cmd = commands.ReportFamilyTableNumFirstLevelInstancesCommand(rowId, (uint)entry.NumFirstLevelInstances);
			cmd.ExecuteNonQuery();
		}
		if (entry.TotalNumInstances is not null)
		{
			using SqliteCommand cmd = commands.ReportFamilyTableTotalNumInstancesCommand(rowId, (uint)entry.TotalNumInstances);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumLockedInstances is not null)
		{
			using SqliteCommand cmd = commands.ReportFamilyTableNumLockedInstancesCommand(rowId, (uint)entry.NumLockedInstances);
			cmd.ExecuteNonQuery();
		}
		if (entry.NumUnregenInstances is not null)
		{
			using SqliteCommand cmd = commands.ReportFamilyTableNumUnregenInstancesCommand(rowId, (uint)entry.NumUnregenInstances);
			cmd.ExecuteNonQuery();
		}
		if (entry.IsRecursive is not null)
		{
			using SqliteCommand cmd = commands.ReportFamilyTableIsRecursiveCommand(rowId, (bool)entry.IsRecursive);
			cmd.ExecuteNonQuery();
		}
	}

	// ------------------------------------------------------------------
	// Pro/PROGRAM reports — one row per script line, shared while the
	// run/task/model stays the same.
	// ------------------------------------------------------------------

	/// <inheritdoc />
	protected override void AppendProProgramReportEntry(ProProgramReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.proProgramRunId != currentRunId || this.proProgramTaskId != taskId || this.proProgramModelId != modelId)
		{
			this.ResetProProgramGroup();
			this.proProgramRunId = currentRunId;
			this.proProgramTaskId = taskId;
			this.proProgramModelId = modelId;
		}

		// A fragment without lines still ensures one row through the loop below, but it writes
		// nothing to that row.
		int itemCount = entry.ProProgramLines?.Count ?? 0;

		IProProgramReportCommands writers = this.database.ProProgramCommands;

		// Top up rows so every line of this fragment has one.
		while (this.proProgramRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create Pro/PROGRAM report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.proProgramRowIds.Add(inserted.Value.parametersEntryId);
		}

		// Unlike the other kinds, this loop covers only this fragment's lines, not every group
		// row. Rows beyond them, from a longer earlier script, keep their old lines.
		for (int index = 0; index < itemCount; ++index)
		{
			int rowId = this.proProgramRowIds[index];
			{
				using SqliteCommand cmd = writers.ReportProProgramItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			{
				using SqliteCommand cmd = writers.ReportProProgramLineCommand(rowId, entry.ProProgramLines![index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	/// <inheritdoc />
	protected override void Dispose(bool disposing)
	{
		if (disposing && !IsDisposed)
		{
			// Drop the parallel-group state so any later append starts fresh.
			this.ResetModelDataGroup();
			this.ResetCombinedStatesGroup();
			this.ResetDrawingDataGroup();
			this.ResetRelationsGroup();
			this.ResetDependenciesGroup();
			this.ResetFeaturesGroup();
			this.ResetLayersGroup();
			this.ResetFamilyTableGroup();
			this.ResetProProgramGroup();
			this.ResetBomBalloonGroup();
			this.ResetGeometryPropertiesGroup();
			this.ResetMockGroup();
			this.database?.Dispose();
			this.database = null;
			// A later EnsureDatabase call on a reused format opens a fresh session.
			this.currentRunId = null;
		}
		base.Dispose(disposing);
	}

	/// <inheritdoc />
	protected override void AppendGeometryPropertiesReportEntry(GeometryPropertiesEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		if (this.geometryPropertiesRunId != currentRunId || this.geometryPropertiesTaskId != taskId || this.geometryPropertiesModelId != modelId)
		{
			this.ResetGeometryPropertiesGroup();
			this.geometryPropertiesRunId = currentRunId;
			this.geometryPropertiesTaskId = taskId;
			this.geometryPropertiesModelId = modelId;
		}

		int itemCount = 0;
		// These six property lists are aligned by index across the group's rows, and the longest
		// one sets the row count.
		foreach (IList<string>? list in new[] {entry.ReportMass, entry.ReportVolume, entry.ReportGravityCenter, entry.ReportBoundaryBox, entry.ReportSurfaceArea, entry.ReportInertia})
		{
			itemCount = Math.Max(itemCount, list?.Count ?? 0);
		}

		IGeometryPropertiesReportCommands writers = this.database.GeometryPropertiesCommands;

		while (this.geometryPropertiesRowIds.Count < Math.Max(1, itemCount))
		{
			(int entryId, int parametersEntryId)? inserted = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
			if (inserted is null)
			{
				throw new Exception("Could not create geometry properties report entry!");
			}
			this.latestEntryId = inserted.Value.entryId;
			this.geometryPropertiesRowIds.Add(inserted.Value.parametersEntryId);
		}

		for (int index = 0; index < this.geometryPropertiesRowIds.Count; ++index)
		{
			int rowId = this.geometryPropertiesRowIds[index];
			// Rows beyond this fragment's lists keep whatever earlier fragments wrote to them.
			if (index >= itemCount) continue;
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesItemIndexCommand(rowId, index);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportMass is not null && index < entry.ReportMass.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesMassCommand(rowId, entry.ReportMass[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportVolume is not null && index < entry.ReportVolume.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesVolumeCommand(rowId, entry.ReportVolume[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportGravityCenter is not null && index < entry.ReportGravityCenter.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesGravityCenterCommand(rowId, entry.ReportGravityCenter[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportBoundaryBox is not null && index < entry.ReportBoundaryBox.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesBoundaryBoxCommand(rowId, entry.ReportBoundaryBox[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportSurfaceArea is not null && index < entry.ReportSurfaceArea.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesSurfaceAreaCommand(rowId, entry.ReportSurfaceArea[index]);
				cmd.ExecuteNonQuery();
			}
			if (entry.ReportInertia is not null && index < entry.ReportInertia.Count)
			{
				using SqliteCommand cmd = writers.ReportGeometryPropertiesInertiaCommand(rowId, entry.ReportInertia[index]);
				cmd.ExecuteNonQuery();
			}
		}
	}

	// ------------------------------------------------------------------
	// Feature Positions — the latest entry is reused only while the
	// (component path, feature id, reference type) key is not yet
	// recorded on it.
	// ------------------------------------------------------------------
	/// <inheritdoc />
	protected override void AppendFeaturePositionsReportEntry(FeaturePositionsReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		(int entryId, int parametersEntryId) target = this.EntryFor(entry, currentRunId, taskId, modelId,
			new SQLiteDatabase.UniquenessConstraint {ColumnName = "component_path", ColumnValue = entry.ComponentPath ?? ""},
			new SQLiteDatabase.UniquenessConstraint {ColumnName = "feature_id", ColumnValue = entry.FeatureID?.ToString() ?? ""},
			new SQLiteDatabase.UniquenessConstraint {ColumnName = "reference_type", ColumnValue = entry.ReferenceType ?? ""});
		int parametersEntryId = target.parametersEntryId;

		IFeaturePositionReportCommands writers = this.database.FeaturePositionCommands;

		using SqliteCommand cmd = writers.ReportFeaturePositionCommand(parametersEntryId, entry);
		cmd.ExecuteNonQuery();
	}

	/// <inheritdoc />
	protected override void AppendDrawingTablesReportEntry(DrawingTablesReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		(int entryId, int parametersEntryId)? target = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
		if (target is null)
		{
			throw new Exception("Could not create drawing tables report entry!");
		}
		this.latestEntryId = target.Value.entryId;

		IDrawingTablesReportCommands writers = this.database.DrawingTablesCommands;

		using SqliteCommand cmd = writers.ReportDrawingTableCommand(target.Value.parametersEntryId, entry);
		cmd.ExecuteNonQuery();
	}

	/// <inheritdoc />
	protected override void AppendAnnotationsReportEntry(AnnotationsReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		(int entryId, int parametersEntryId)? target = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
		if (target is null)
		{
			throw new Exception("Could not create annotations report entry!");
		}
		this.latestEntryId = target.Value.entryId;

		IAnnotationsReportCommands writers = this.database.AnnotationsCommands;

		using SqliteCommand cmd = writers.ReportAnnotationCommand(target.Value.parametersEntryId, entry);
		cmd.ExecuteNonQuery();
	}

	/// <inheritdoc />
	protected override void AppendDrawingFormatsReportEntry(DrawingFormatsReportEntry entry)
	{
		int currentRunId = EnsureDatabase();
		if (this.database is null) return;

		int taskId = this.database.StoreTaskId(entry);
		int modelId = this.database.StoreModelId(entry);

		(int entryId, int parametersEntryId)? target = this.database.InsertNewEntry(entry.ReportKind, currentRunId, taskId, modelId);
		if (target is null)
		{
			throw new Exception("Could not create drawing formats report entry!");
		}
		this.latestEntryId = target.Value.entryId;

		IDrawingFormatsReportCommands writers = this.database.DrawingFormatsCommands;

		using SqliteCommand cmd = writers.ReportDrawingFormatCommand(target.Value.parametersEntryId, entry);
		cmd.ExecuteNonQuery();
	}
}
