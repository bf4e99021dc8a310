/*
 * Builds the SQL text and the parameterized SqliteCommand objects used to store report results in
 * a SQLite database, one concrete table per report kind plus a shared reported_data link table.
 * The static members produce schema text from a ReportEntry.Kind: the CREATE TABLE for the kind's
 * concrete table, a view joining reported_data rows of that kind to their concrete rows, and a
 * second view joining a relation named models_latest_run to the first view. The instance methods
 * all create commands on the one wrapped connection and return them unexecuted, so the caller runs
 * and disposes each. A run is opened with CreateSessionCommand and closed with EndSessionCommand,
 * and model and task ids are fetched or created in between. For each entry, InsertNewEntryCommand
 * first creates an empty concrete row and its reported_data link. The many UPDATE commands then
 * fill that row's columns by its concrete id, so they only have an effect after that insert.
 */
#pragma warning disable CS9264
namespace ReportUtil.Formats;

using Microsoft.Data.Sqlite;
using System.Reflection;
using System.Text.Json;
using ReportUtil.Reports;

/// <summary>
/// Holds only the connection and implements every per-kind command interface, so one instance
/// serves all report kinds; each method calls database.CreateCommand and leaves executing and
/// disposing the command to its caller.
/// </summary>
public sealed record SQLiteModelProcessorReportCommands(SqliteConnection database) : IParameterReportCommands, IMaterialReportCommands, IDimensionReportCommands, IFeaturePositionReportCommands, IDrawingTablesReportCommands, IModelDataReportCommands, IAnnotationsReportCommands, IDrawingFormatsReportCommands, ICombinedStatesReportCommands, IDrawingDataReportCommands, IRelationsReportCommands, IDependenciesReportCommands, IFeaturesReportCommands, ILayersReportCommands, IFamilyTableReportCommands, IProProgramReportCommands, IBomBalloonReportCommands, IGeometryPropertiesReportCommands, IUniversalReportCommands, IMockReportCommands
{
    /// <summary>
    /// Returns the comma-separated data columns of a kind's concrete table, that is every column of
    /// the matching CREATE TABLE except id, in declaration order; for example MaterialsReport gives
    /// "material, current_material". Both view builders splice this text straight into a SELECT, so
    /// a name listed here that the table lacks makes those views fail when queried, and a table
    /// column left out here is not visible through the views. Any kind without an arm throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string DataColumnsFor(ReportEntry.Kind kind)=>
      kind switch {
        ReportEntry.Kind.ParameterReport => "parameter_name, parameter_value, parameter_type, parameter_description, parameter_is_designated, parameter_unit, relation_driven, restriction_type",
        ReportEntry.Kind.ModelDataReport => "model_name, model_name_without_generic, file_version, common_name, reported_file_name, reported_path, reported_size, date, is_modified, accuracy, tolerance, unit_system, generic_name, density, number_of_features, regeneration_status, current_view_transformation_matrix, item_index, first_n_feature, flexible_feature, cross_section, pattern, simplified_representation",
        ReportEntry.Kind.CombinedStatesReport => "item_index, comb_state_name, orientation_name, simprep_name, style_state_name, xsec_name, explode_state_name, layer_state_name, annotations_enabled, supplemental_geometry_enabled",
        ReportEntry.Kind.DrawingDataReport => "actual_model, num_sheets, sheet_format, num_dimensions, num_dimensions_in_solids, num_views, num_symbols, item_index, all_model, all_model_not_displayed, view_line_display_style, view_outside_sheet, used_symbol, symbol_path, detail_note, detail_note_font, detail_note_outside_sheet, dimension_outside_sheet",
        ReportEntry.Kind.RelationsReport => "item_index, model_relation, model_post_regen_relation, model_relation_failure_state, model_relation_post_regen_failure_state",
        ReportEntry.Kind.UniversalReport => "column_title, column_value, filter_matched",
        ReportEntry.Kind.MaterialsReport => "material, current_material",
        ReportEntry.Kind.DependenciesReport => "item_index, all_dependency, all_with_path, only_path, dependent_layout, missing_dependency",
        ReportEntry.Kind.FeaturesReport => "item_index, feature_name, feature_id, feature_type, number_of_matching_features, feature_parameter_name, feature_parameter_value",
        ReportEntry.Kind.LayersReport => "item_index, layer_name, layer_num_elems, layer_status",
        ReportEntry.Kind.FamilyTableReport => "num_first_level_instances, total_num_instances, num_locked_instances, num_unregen_instances, is_recursive, item_index, instance_name, full_name, has_sub_family_table, number_of_sub_instances, is_unregenerated, is_locked",
        ReportEntry.Kind.ProProgramReport => "item_index, pro_program_line",
        ReportEntry.Kind.MockReport => "mock_id",
        ReportEntry.Kind.BomBalloonReport => "item_index, sheet, balloon_index, position, envelope",
        ReportEntry.Kind.GeometryPropertiesReport => "item_index, mass, volume, gravity_center, boundary_box, surface_area, inertia",
        ReportEntry.Kind.DimensionsReport => "dimension_name, dimension_type, dimension_nominal_value, dimension_displayed_value, dimension_is_basic, dimension_is_inspection, dimension_tolerance",
        ReportEntry.Kind.FeaturePositionsReport => "component_path, feature_id, feature_name, reference_type, transformation_matrix",
        ReportEntry.Kind.DrawingTablesReport => "column_header, table_cell_content, table_position, sheet_number, table_page_count",
        ReportEntry.Kind.AnnotationsReport => "annotation_id, annotation_name, annotation_value, annotation_type",
        ReportEntry.Kind.DrawingFormatsReport => "format, sheet_number, size",
        _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null)
      };

    /// <summary>
    /// Produces a DROP VIEW followed by a CREATE VIEW, so running it again replaces an older
    /// definition, for example after the column list changed. The view exposes one row per
    /// reported_data row of this kind, together with the data columns of the concrete row that the
    /// link points at.
    /// </summary>
    public static string ConcreteReportEntriesViewFor(ReportEntry.Kind kind)
    {
      // The inner select keeps only the reported_data rows whose report_data_type equals the
      // kind's SqlTypeName(), and the join matches report_data_id to the concrete table's id. The
      // output id is g.id, the reported_data id, not the concrete row id. report_run_id, model_id,
      // task_id and created_at_utc are left unqualified, so they resolve to reported_data only
      // because no concrete table declares columns with those names.
      return $"""

        DROP VIEW IF EXISTS {kind.SqlReportEntriesViewName()};
        CREATE VIEW {kind.SqlReportEntriesViewName()} AS
          SELECT g.id AS id, report_run_id, model_id, task_id, created_at_utc, {DataColumnsFor(kind)}
          FROM (
            SELECT *
            FROM reported_data
            WHERE report_data_type = '{kind.SqlTypeName()}'
          ) g
          JOIN {kind.SqlTableName()} e
          ON g.report_data_id = e.id;
        """;
    }

    /// <summary>
    /// Queries against this view need the view from ConcreteReportEntriesViewFor for the same kind,
    /// because it selects from that view by name. It also needs a relation named models_latest_run
    /// that supplies modelname, modeltype, report_run_id and model_id. Rows are matched on both run
    /// id and model id, so a model's entries from other runs are excluded. The DROP then CREATE
    /// makes the text safe to run again.
    /// </summary>
    public static string ModelItemsViewFor(ReportEntry.Kind kind)
    {
      // SELECT DISTINCT merges rows that agree on model name, model type and every data column.
      // Two identical parameter entries for the same model therefore show up once, while kinds
      // with item_index keep one row per distinct index.
      return $"""

        DROP VIEW IF EXISTS {kind.SqlModelItemsViewName()};
        CREATE VIEW {kind.SqlModelItemsViewName()} AS
          SELECT DISTINCT modelname, modeltype, {DataColumnsFor(kind)}
          FROM models_latest_run
          JOIN {kind.SqlReportEntriesViewName()}
          ON models_latest_run.report_run_id = {kind.SqlReportEntriesViewName()}.report_run_id AND models_latest_run.model_id = {kind.SqlReportEntriesViewName()}.model_id;
        """;
    }

    /// <summary>
    /// Returns the CREATE TABLE statement for one kind's concrete table, or throws
    /// ArgumentOutOfRangeException for a kind without an arm. Because of IF NOT EXISTS, an existing
    /// table is left exactly as it is, and columns added here never reach a database created
    /// earlier. Every table has an autoincrement id and otherwise only nullable columns without
    /// constraints, which is what lets InsertNewEntryCommand create rows with DEFAULT VALUES.
    /// Columns declared JSON get numeric affinity under SQLite's type rules, so serialized arrays
    /// stay stored as text.
    /// </summary>
    public static string ConcreteReportEntryDatabaseCreateFor(ReportEntry.Kind kind)=>
      kind switch {
        ReportEntry.Kind.ParameterReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          parameter_name TEXT,
          parameter_value TEXT,
          parameter_type TEXT,
          parameter_description TEXT,
          parameter_is_designated INTEGER DEFAULT 0,
          parameter_unit TEXT,
          relation_driven TEXT,
          restriction_type TEXT
        );
        """,
        ReportEntry.Kind.DimensionsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          dimension_name TEXT,
          dimension_type TEXT,
          dimension_nominal_value REAL,
          dimension_displayed_value REAL,
          dimension_is_basic INTEGER DEFAULT 0,
          dimension_is_inspection INTEGER DEFAULT 0,
          dimension_tolerance TEXT
        );
        """,
        ReportEntry.Kind.ModelDataReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          model_name TEXT,
          model_name_without_generic TEXT,
          file_version INTEGER,
          common_name TEXT,
          reported_file_name TEXT,
          reported_path TEXT,
          reported_size INTEGER,
          date TEXT,
          is_modified INTEGER,
          accuracy TEXT,
          tolerance TEXT,
          unit_system TEXT,
          generic_name TEXT,
          density REAL,
          number_of_features INTEGER,
          regeneration_status TEXT,
          current_view_transformation_matrix JSON,
          item_index INTEGER,
          first_n_feature TEXT,
          flexible_feature TEXT,
          cross_section TEXT,
          pattern TEXT,
          simplified_representation TEXT
        );
        """,
        ReportEntry.Kind.CombinedStatesReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          comb_state_name TEXT,
          orientation_name TEXT,
          simprep_name TEXT,
          style_state_name TEXT,
          xsec_name TEXT,
          explode_state_name TEXT,
          layer_state_name TEXT,
          annotations_enabled TEXT,
          supplemental_geometry_enabled TEXT
        );
        """,
        ReportEntry.Kind.DrawingDataReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          actual_model TEXT,
          num_sheets INTEGER,
          sheet_format TEXT,
          num_dimensions INTEGER,
          num_dimensions_in_solids INTEGER,
          num_views INTEGER,
          num_symbols INTEGER,
          item_index INTEGER,
          all_model TEXT,
          all_model_not_displayed TEXT,
          view_line_display_style TEXT,
          view_outside_sheet TEXT,
          used_symbol TEXT,
          symbol_path TEXT,
          detail_note TEXT,
          detail_note_font TEXT,
          detail_note_outside_sheet TEXT,
          dimension_outside_sheet TEXT
        );
        """,
        ReportEntry.Kind.RelationsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          model_relation TEXT,
          model_post_regen_relation TEXT,
          model_relation_failure_state TEXT,
          model_relation_post_regen_failure_state TEXT
        );
        """,
        ReportEntry.Kind.UniversalReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          column_title TEXT,
          column_value TEXT,
          filter_matched INTEGER
        );
        """,
        ReportEntry.Kind.MaterialsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          material TEXT,
          current_material TEXT
        );
        """,
        ReportEntry.Kind.DependenciesReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          all_dependency TEXT,
          all_with_path TEXT,
          only_path TEXT,
          dependent_layout TEXT,
          missing_dependency TEXT
        );
        """,
        ReportEntry.Kind.FeaturesReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          feature_name TEXT,
          feature_id TEXT,
          feature_type TEXT,
          number_of_matching_features INTEGER,
          feature_parameter_name TEXT,
          feature_parameter_value TEXT
        );
        """,
        ReportEntry.Kind.LayersReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          layer_name TEXT,
          layer_num_elems TEXT,
          layer_status TEXT
        );
        """,
        ReportEntry.Kind.FamilyTableReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          num_first_level_instances INTEGER,
          total_num_instances INTEGER,
          num_locked_instances INTEGER,
          num_unregen_instances INTEGER,
          is_recursive INTEGER,
          item_index INTEGER,
          instance_name TEXT,
          full_name TEXT,
          has_sub_family_table INTEGER,
          number_of_sub_instances INTEGER,
          is_unregenerated INTEGER,
          is_locked INTEGER
        );
        """,
        ReportEntry.Kind.ProProgramReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          pro_program_line TEXT
        );
        """,
        ReportEntry.Kind.MockReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          mock_id INTEGER
        );
        """,
        ReportEntry.Kind.BomBalloonReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          sheet TEXT,
          balloon_index TEXT,
          position TEXT,
          envelope TEXT
        );
        """,
        ReportEntry.Kind.GeometryPropertiesReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          item_index INTEGER,
          mass TEXT,
          volume TEXT,
          gravity_center TEXT,
          boundary_box TEXT,
          surface_area TEXT,
          inertia TEXT
        );
        """,
        ReportEntry.Kind.FeaturePositionsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          component_path TEXT,
          feature_id INTEGER,
          feature_name TEXT,
          reference_type TEXT,
          transformation_matrix JSON
        );
        """,
        ReportEntry.Kind.DrawingTablesReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          column_header TEXT,
          table_cell_content TEXT,
          table_position JSON,
          sheet_number INTEGER,
          table_page_count INTEGER
        );
        """,
        ReportEntry.Kind.AnnotationsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          annotation_id INTEGER,
          annotation_name TEXT,
          annotation_value TEXT,
          annotation_type TEXT
        );
        """,
        ReportEntry.Kind.DrawingFormatsReport => $"""

        CREATE TABLE IF NOT EXISTS {kind.SqlTableName()} (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          format TEXT,
          sheet_number INTEGER,
          size TEXT
        );
        """,
        _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null)
      };

    /// <summary>
    /// Starts a report run. It inserts a report_runs row with status 'collecting', a start time
    /// computed by SQLite when the command runs, the given user name and this assembly's
    /// informational version. RETURNING id yields the new run id, which the caller reads and later
    /// passes to EndSessionCommand and to the entry inserts.
    /// </summary>
    public SqliteCommand CreateSessionCommand(string username)
    {
      var cmd = database.CreateCommand();
      cmd.CommandText = """

      INSERT INTO report_runs (status, started_at_utc, executed_by, ModelProcessorVersion)
      VALUES ('collecting', datetime('subsec'), $username, $version)
      RETURNING id;
    """;
      _ = cmd.Parameters.AddWithValue("$username", username);
      // The version comes from this record's own assembly; when the assembly carries no
      // AssemblyInformationalVersionAttribute, the literal "Unknown" is stored instead.
      var versionAttribute = typeof(SQLiteModelProcessorReportCommands).Assembly.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>();
      _ = cmd.Parameters.AddWithValue("$version", versionAttribute?.InformationalVersion ?? "Unknown");
      return cmd;
    }

    /// <summary>
    /// Closes a run by setting status 'finished' and stamping completed_at_utc from SQLite. An id
    /// with no matching report_runs row updates nothing and raises no error, so the caller must
    /// pass the id returned by CreateSessionCommand.
    /// </summary>
    public SqliteCommand EndSessionCommand(int sessionId)
    {
      var cmd = database.CreateCommand();
      cmd.CommandText = """

      UPDATE report_runs
      SET status = 'finished',
          completed_at_utc = datetime('subsec')
      WHERE id = $id;
    """;
      _ = cmd.Parameters.AddWithValue("$id", sessionId);
      return cmd;
    }

    /// <summary>
    /// Looks up one reported_data row by its id and requires run, model, task and the kind's
    /// SqlTypeName() to match as well. A row comes back only when all five agree, and otherwise the
    /// result is empty. The second column, report_data_id, is the concrete row id that the per-kind
    /// UPDATE commands take.
    /// </summary>
    public SqliteCommand GetGeneralReportEntryCommand(int id, int reportRunId, int modelId, int taskId, ReportUtil.Reports.ReportEntry.Kind reportType)
    {
      var command = database.CreateCommand();
      command.CommandText = """

        SELECT id, report_data_id
        FROM reported_data
        WHERE id = $id AND report_run_id = $runId AND model_id = $modelId AND task_id = $taskId AND report_data_type = $reportType;
      """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$runId", reportRunId);
      _ = command.Parameters.AddWithValue("$modelId", modelId);
      _ = command.Parameters.AddWithValue("$taskId", taskId);
      _ = command.Parameters.AddWithValue("$reportType", reportType.SqlTypeName());
      return command;
    }
    /// <summary>
    /// Get-or-create for a model id. A new (modelname, modeltype, modelversion) triple inserts a
    /// row, and a repeated triple hits ON CONFLICT instead. The DO UPDATE assigns modelname its own
    /// value, so the row is unchanged, but RETURNING still yields the existing id; with DO NOTHING
    /// no row would come back. The conflict target only works if the models table has a unique
    /// index on exactly these three columns.
    /// </summary>
    public SqliteCommand StoreOrGetModelIdCommand(string modelname, string modeltype, string modelversion)
    {
      var command = database.CreateCommand();
      command.CommandText = """

      INSERT INTO models (modelname, modeltype, modelversion)
        VALUES ($modelname, $modeltype, $modelversion)
        ON CONFLICT(modelname, modeltype, modelversion) DO UPDATE SET
          modelname = excluded.modelname
        RETURNING id;
      """;
      _ = command.Parameters.AddWithValue("$modelname", modelname);
      _ = command.Parameters.AddWithValue("$modeltype", modeltype);
      _ = command.Parameters.AddWithValue("$modelversion", modelversion);
      return command;
    }

    /// <summary>
    /// Get-or-create for a task: the same upsert pattern as StoreOrGetModelIdCommand, keyed on
    /// task_id alone. The external task string maps to the integer id that reported_data stores,
    /// and calling it twice with the same string returns the same id.
    /// </summary>
    public SqliteCommand StoreOrGetTaskIdCommand(string taskId)
    {
      var command = database.CreateCommand();
      command.CommandText = """

      INSERT INTO tasks (task_id)
        VALUES ($taskid)
        ON CONFLICT(task_id) DO UPDATE SET
          task_id = excluded.task_id
        RETURNING id;
    """;
      _ = command.Parameters.AddWithValue("$taskid", taskId);
      return command;
    }

    /// <summary>
    /// Creates an entry as two statements in one command. First it inserts an all-default row into
    /// the kind's concrete table, then it inserts the reported_data link whose report_data_id is
    /// last_insert_rowid(), which is the id of that new row. The order matters: any other insert on
    /// the connection in between would change last_insert_rowid() and link the wrong row. RETURNING
    /// gives the reported_data id and the concrete id, and the concrete id is the id the
    /// Report*Command methods below expect.
    /// </summary>
    public SqliteCommand InsertNewEntryCommand(ReportUtil.Reports.ReportEntry.Kind kind, int runId, int modelId, int taskId)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

        INSERT INTO {kind.SqlTableName()}
          DEFAULT VALUES;
        INSERT INTO reported_data (report_run_id, model_id, task_id, report_data_type, report_data_id)
        VALUES ($runId, $modelId, $taskId, $reportKind, last_insert_rowid())
        RETURNING id, report_data_id;
    """;
      _ = command.Parameters.AddWithValue("$runId", runId);
      _ = command.Parameters.AddWithValue("$modelId", modelId);
      _ = command.Parameters.AddWithValue("$taskId", taskId);
      _ = command.Parameters.AddWithValue("$reportKind", kind.SqlTypeName());
      return command;
    }

    /// <summary>
    /// Checks whether a concrete row already holds a given value in one column. A row comes back
    /// only when both the id and the column value match, so an empty result means the value differs
    /// or the row does not exist. ColumnName is spliced into the SQL text, so it must be a real
    /// column of this kind's table; only ColumnValue is bound as a parameter.
    /// </summary>
    public SqliteCommand CacheConstraintCommand(
      ReportUtil.Reports.ReportEntry.Kind kind,
      SQLiteDatabase.UniquenessConstraint constraint,
      int concreteReportId)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

            SELECT id
            FROM {kind.SqlTableName()}
            WHERE id = $id AND {constraint.ColumnName} = $columnVal;
          """;
      _ = command.Parameters.AddWithValue("$id", concreteReportId);
      _ = command.Parameters.AddWithValue("$columnVal", constraint.ColumnValue);
      return command;
    }

    /// <summary>
    /// Fills all five drawing-table columns of one concrete row in a single UPDATE, rather than one
    /// command per column as the cell helpers do. Missing values become DBNull and so SQL NULL.
    /// TablePosition is serialized with JsonSerializer and stored as plain text without json(),
    /// unlike ReportFeaturePositionCommand.
    /// </summary>
    public SqliteCommand ReportDrawingTableCommand(int id, ReportUtil.Reports.DrawingTablesReportEntry entry)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DrawingTablesReport.SqlTableName()}
      SET column_header = $columnHeader,
          table_cell_content = $tableCellContent,
          table_position = $tablePosition,
          sheet_number = $sheetNumber,
          table_page_count = $tablePageCount
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      // The cast to object? lets ?? combine a string with DBNull.Value; without it the two
      // operands have no common type.
      _ = command.Parameters.AddWithValue("$columnHeader", (object?)entry.ColumnHeader ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$tableCellContent", (object?)entry.TableCellContent ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$tablePosition", entry.TablePosition is not null ? JsonSerializer.Serialize(entry.TablePosition) : DBNull.Value);
      // The conditional boxes either the int or DBNull.Value, so a missing sheet number is stored
      // as NULL rather than 0.
      _ = command.Parameters.AddWithValue("$sheetNumber", entry.SheetNumber.HasValue ? entry.SheetNumber.Value : DBNull.Value);
      _ = command.Parameters.AddWithValue("$tablePageCount", entry.TablePageCount.HasValue ? entry.TablePageCount.Value : DBNull.Value);
      return command;
    }

    /// <summary>
    /// Writes all four annotation columns of one row at once; each null reference or empty nullable
    /// becomes SQL NULL, so calling it again with a sparser entry clears fields that were set
    /// before.
    /// </summary>
    public SqliteCommand ReportAnnotationCommand(int id, ReportUtil.Reports.AnnotationsReportEntry entry)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.AnnotationsReport.SqlTableName()}
      SET annotation_id = $annotationId,
          annotation_name = $annotationName,
          annotation_value = $annotationValue,
          annotation_type = $annotationType
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$annotationId", entry.AnnotationId.HasValue ? entry.AnnotationId.Value : DBNull.Value);
      _ = command.Parameters.AddWithValue("$annotationName", (object?)entry.AnnotationName ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$annotationValue", (object?)entry.AnnotationValue ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$annotationType", (object?)entry.AnnotationType ?? DBNull.Value);
      return command;
    }

    /// <summary>
    /// Writes format, sheet number and size in one UPDATE; a null Format or Size and a missing
    /// SheetNumber are each stored as NULL.
    /// </summary>
    public SqliteCommand ReportDrawingFormatCommand(int id, ReportUtil.Reports.DrawingFormatsReportEntry entry)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DrawingFormatsReport.SqlTableName()}
      SET format = $format,
          sheet_number = $sheetNumber,
          size = $size
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$format", (object?)entry.Format ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$sheetNumber", entry.SheetNumber.HasValue ? entry.SheetNumber.Value : DBNull.Value);
      _ = command.Parameters.AddWithValue("$size", (object?)entry.Size ?? DBNull.Value);
      return command;
    }

    /// <summary>
    /// Shared single-column UPDATE for the model data table. column is placed into the SQL text
    /// itself, so only the fixed column names from the wrappers below may be passed; id and value
    /// are bound. Filling a whole row therefore takes one command per column, all targeting the
    /// same concrete id.
    /// </summary>
    private SqliteCommand ModelDataCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ModelDataReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Specialized column methods
    public SqliteCommand ReportModelDataModelNameCommand(int id, string value) => ModelDataCellCommand(id, "model_name", value);
    public SqliteCommand ReportModelDataModelNameWithoutGenericCommand(int id, string value) => ModelDataCellCommand(id, "model_name_without_generic", value);
    public SqliteCommand ReportModelDataFileVersionCommand(int id, int value) => ModelDataCellCommand(id, "file_version", value);
    public SqliteCommand ReportModelDataCommonNameCommand(int id, string value) => ModelDataCellCommand(id, "common_name", value);
    public SqliteCommand ReportModelDataReportedFileNameCommand(int id, string value) => ModelDataCellCommand(id, "reported_file_name", value);
    public SqliteCommand ReportModelDataReportedPathCommand(int id, string value) => ModelDataCellCommand(id, "reported_path", value);
    /// <summary>
    /// reported_size is passed as a long, so file sizes beyond the int range are kept in the
    /// INTEGER column.
    /// </summary>
    public SqliteCommand ReportModelDataReportedSizeCommand(int id, long value) => ModelDataCellCommand(id, "reported_size", value);
    public SqliteCommand ReportModelDataDateCommand(int id, string value) => ModelDataCellCommand(id, "date", value);
    /// <summary>
    /// The bool is turned into 1 or 0 here before binding, matching the INTEGER column.
    /// </summary>
    public SqliteCommand ReportModelDataIsModifiedCommand(int id, bool value) => ModelDataCellCommand(id, "is_modified", value ? 1 : 0);
    public SqliteCommand ReportModelDataAccuracyCommand(int id, string value) => ModelDataCellCommand(id, "accuracy", value);
    public SqliteCommand ReportModelDataToleranceCommand(int id, string value) => ModelDataCellCommand(id, "tolerance", value);
    public SqliteCommand ReportModelDataUnitSystemCommand(int id, string value) => ModelDataCellCommand(id, "unit_system", value);
    public SqliteCommand ReportModelDataGenericNameCommand(int id, string value) => ModelDataCellCommand(id, "generic_name", value);
    public SqliteCommand ReportModelDataDensityCommand(int id, double value) => ModelDataCellCommand(id, "density", value);
    public SqliteCommand ReportModelDataNumberOfFeaturesCommand(int id, int value) => ModelDataCellCommand(id, "number_of_features", value);
    public SqliteCommand ReportModelDataRegenerationStatusCommand(int id, string value) => ModelDataCellCommand(id, "regeneration_status", value);
    /// <summary>
    /// The nested list is stored as JSON text; a 2x2 identity, for example, is written as
    /// "[[1,0],[0,1]]" in the JSON-declared column.
    /// </summary>
    public SqliteCommand ReportModelDataCurrentViewTransformationMatrixCommand(int id, System.Collections.Generic.IList<System.Collections.Generic.IList<double>> value) => ModelDataCellCommand(id, "current_view_transformation_matrix", JsonSerializer.Serialize(value));
    public SqliteCommand ReportModelDataItemIndexCommand(int id, int value) => ModelDataCellCommand(id, "item_index", value);
    public SqliteCommand ReportModelDataFirstNFeatureCommand(int id, string value) => ModelDataCellCommand(id, "first_n_feature", value);
    public SqliteCommand ReportModelDataFlexibleFeatureCommand(int id, string value) => ModelDataCellCommand(id, "flexible_feature", value);
    public SqliteCommand ReportModelDataCrossSectionCommand(int id, string value) => ModelDataCellCommand(id, "cross_section", value);
    public SqliteCommand ReportModelDataPatternCommand(int id, string value) => ModelDataCellCommand(id, "pattern", value);
    public SqliteCommand ReportModelDataSimplifiedRepresentationCommand(int id, string value) => ModelDataCellCommand(id, "simplified_representation", value);

    /// <summary>
    /// Single-column UPDATE for the combined-states table, built like ModelDataCellCommand: the
    /// column name goes into the SQL text and only id and value are bound.
    /// </summary>
    private SqliteCommand CombinedStatesCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.CombinedStatesReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Combined states convenience methods
    public SqliteCommand ReportCombinedStatesItemIndexCommand(int id, int value) => CombinedStatesCellCommand(id, "item_index", value);
    public SqliteCommand ReportCombinedStatesCombStateNameCommand(int id, string value) => CombinedStatesCellCommand(id, "comb_state_name", value);
    public SqliteCommand ReportCombinedStatesOrientationNameCommand(int id, string value) => CombinedStatesCellCommand(id, "orientation_name", value);
    public SqliteCommand ReportCombinedStatesSimprepNameCommand(int id, string value) => CombinedStatesCellCommand(id, "simprep_name", value);
    public SqliteCommand ReportCombinedStatesStyleStateNameCommand(int id, string value) => CombinedStatesCellCommand(id, "style_state_name", value);
    public SqliteCommand ReportCombinedStatesXsecNameCommand(int id, string value) => CombinedStatesCellCommand(id, "xsec_name", value);
    public SqliteCommand ReportCombinedStatesExplodeStateNameCommand(int id, string value) => CombinedStatesCellCommand(id, "explode_state_name", value);
    public SqliteCommand ReportCombinedStatesLayerStateNameCommand(int id, string value) => CombinedStatesCellCommand(id, "layer_state_name", value);
    /// <summary>
    /// annotations_enabled and supplemental_geometry_enabled are TEXT columns, so these flags
    /// arrive and are stored as strings, not as 0 or 1.
    /// </summary>
    public SqliteCommand ReportCombinedStatesAnnotationsEnabledCommand(int id, string value) => CombinedStatesCellCommand(id, "annotations_enabled", value);
    public SqliteCommand ReportCombinedStatesSupplementalGeometryEnabledCommand(int id, string value) => CombinedStatesCellCommand(id, "supplemental_geometry_enabled", value);

    /// <summary>
    /// Single-column UPDATE for the drawing data table; the column name is spliced in, and id and
    /// value are bound parameters.
    /// </summary>
    private SqliteCommand DrawingDataCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DrawingDataReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Drawing data convenience methods
    public SqliteCommand ReportDrawingDataActualModelCommand(int id, string value) => DrawingDataCellCommand(id, "actual_model", value);
    /// <summary>
    /// The counts take long values and go into INTEGER columns, while item_index below takes an
    /// int.
    /// </summary>
    public SqliteCommand ReportDrawingDataNumSheetsCommand(int id, long value) => DrawingDataCellCommand(id, "num_sheets", value);
    public SqliteCommand ReportDrawingDataSheetFormatCommand(int id, string value) => DrawingDataCellCommand(id, "sheet_format", value);
    public SqliteCommand ReportDrawingDataNumDimensionsCommand(int id, long value) => DrawingDataCellCommand(id, "num_dimensions", value);
    public SqliteCommand ReportDrawingDataNumDimensionsInSolidsCommand(int id, long value) => DrawingDataCellCommand(id, "num_dimensions_in_solids", value);
    public SqliteCommand ReportDrawingDataNumViewsCommand(int id, long value) => DrawingDataCellCommand(id, "num_views", value);
    public SqliteCommand ReportDrawingDataNumSymbolsCommand(int id, long value) => DrawingDataCellCommand(id, "num_symbols", value);
    public SqliteCommand ReportDrawingDataItemIndexCommand(int id, int value) => DrawingDataCellCommand(id, "item_index", value);
    public SqliteCommand ReportDrawingDataAllModelCommand(int id, string value) => DrawingDataCellCommand(id, "all_model", value);
    public SqliteCommand ReportDrawingDataAllModelNotDisplayedCommand(int id, string value) => DrawingDataCellCommand(id, "all_model_not_displayed", value);
    public SqliteCommand ReportDrawingDataViewLineDisplayStyleCommand(int id, string value) => DrawingDataCellCommand(id, "view_line_display_style", value);
    public SqliteCommand ReportDrawingDataViewOutsideSheetCommand(int id, string value) => DrawingDataCellCommand(id, "view_outside_sheet", value);
    public SqliteCommand ReportDrawingDataUsedSymbolCommand(int id, string value) => DrawingDataCellCommand(id, "used_symbol", value);
    public SqliteCommand ReportDrawingDataSymbolPathCommand(int id, string value) => DrawingDataCellCommand(id, "symbol_path", value);
    public SqliteCommand ReportDrawingDataDetailNoteCommand(int id, string value) => DrawingDataCellCommand(id, "detail_note", value);
    public SqliteCommand ReportDrawingDataDetailNoteFontCommand(int id, string value) => DrawingDataCellCommand(id, "detail_note_font", value);
    public SqliteCommand ReportDrawingDataDetailNoteOutsideSheetCommand(int id, string value) => DrawingDataCellCommand(id, "detail_note_outside_sheet", value);
    public SqliteCommand ReportDrawingDataDimensionOutsideSheetCommand(int id, string value) => DrawingDataCellCommand(id, "dimension_outside_sheet", value);

    /// <summary>
    /// Single-column UPDATE for the relations table, one command per column as with the other cell
    /// helpers.
    /// </summary>
    private SqliteCommand RelationsCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.RelationsReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Relations convenience methods
    public SqliteCommand ReportRelationsItemIndexCommand(int id, int value) => RelationsCellCommand(id, "item_index", value);
    public SqliteCommand ReportRelationsModelRelationCommand(int id, string value) => RelationsCellCommand(id, "model_relation", value);
    public SqliteCommand ReportRelationsModelPostRegenRelationCommand(int id, string value) => RelationsCellCommand(id, "model_post_regen_relation", value);
    public SqliteCommand ReportRelationsModelRelationFailureStateCommand(int id, string value) => RelationsCellCommand(id, "model_relation_failure_state", value);
    public SqliteCommand ReportRelationsModelRelationPostRegenFailureStateCommand(int id, string value) => RelationsCellCommand(id, "model_relation_post_regen_failure_state", value);

    /// <summary>
    /// Single-column UPDATE for the dependencies table; each wrapper below fixes one of its six
    /// data columns.
    /// </summary>
    private SqliteCommand DependenciesCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DependenciesReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Dependencies convenience methods
    public SqliteCommand ReportDependenciesItemIndexCommand(int id, int value) => DependenciesCellCommand(id, "item_index", value);
    public SqliteCommand ReportDependenciesAllDependencyCommand(int id, string value) => DependenciesCellCommand(id, "all_dependency", value);
    public SqliteCommand ReportDependenciesAllWithPathCommand(int id, string value) => DependenciesCellCommand(id, "all_with_path", value);
    public SqliteCommand ReportDependenciesOnlyPathCommand(int id, string value) => DependenciesCellCommand(id, "only_path", value);
    public SqliteCommand ReportDependenciesDependentLayoutCommand(int id, string value) => DependenciesCellCommand(id, "dependent_layout", value);
    public SqliteCommand ReportDependenciesMissingDependencyCommand(int id, string value) => DependenciesCellCommand(id, "missing_dependency", value);

    /// <summary>
    /// Single-column UPDATE for the features table, built the same way as the other cell helpers.
    /// </summary>
    private SqliteCommand FeaturesCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.FeaturesReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Features convenience methods
    public SqliteCommand ReportFeaturesItemIndexCommand(int id, int value) => FeaturesCellCommand(id, "item_index", value);
    public SqliteCommand ReportFeaturesFeatureNameCommand(int id, string value) => FeaturesCellCommand(id, "feature_name", value);
    /// <summary>
    /// feature_id is a TEXT column in this table and takes a string, unlike the INTEGER feature_id
    /// in the feature positions table.
    /// </summary>
    public SqliteCommand ReportFeaturesFeatureIdCommand(int id, string value) => FeaturesCellCommand(id, "feature_id", value);
    public SqliteCommand ReportFeaturesFeatureTypeCommand(int id, string value) => FeaturesCellCommand(id, "feature_type", value);
    public SqliteCommand ReportFeaturesNumberOfMatchingFeaturesCommand(int id, int value) => FeaturesCellCommand(id, "number_of_matching_features", value);
    public SqliteCommand ReportFeaturesFeatureParameterNameCommand(int id, string value) => FeaturesCellCommand(id, "feature_parameter_name", value);
    public SqliteCommand ReportFeaturesFeatureParameterValueCommand(int id, string value) => FeaturesCellCommand(id, "feature_parameter_value", value);

    /// <summary>
    /// Single-column UPDATE for the layers table; layer_num_elems below is a TEXT column and is
    /// written from a string.
    /// </summary>
    private SqliteCommand LayersCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.LayersReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // Layers convenience methods
    public SqliteCommand ReportLayersItemIndexCommand(int id, int value) => LayersCellCommand(id, "item_index", value);
    public SqliteCommand ReportLayersLayerNameCommand(int id, string value) => LayersCellCommand(id, "layer_name", value);
    public SqliteCommand ReportLayersLayerNumElemsCommand(int id, string value) => LayersCellCommand(id, "layer_num_elems", value);
    public SqliteCommand ReportLayersLayerStatusCommand(int id, string value) => LayersCellCommand(id, "layer_status", value);

    /// <summary>
    /// Single-column UPDATE for the family table. Its wrappers bind uint and bool values directly,
    /// and the SQLite provider stores both as integers, with bool as 0 or 1.
    /// </summary>
    private SqliteCommand FamilyTableCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.FamilyTableReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // FamilyTable convenience methods
    public SqliteCommand ReportFamilyTableNumFirstLevelInstancesCommand(int id, uint value) => FamilyTableCellCommand(id, "num_first_level_instances", value);
    public SqliteCommand ReportFamilyTableTotalNumInstancesCommand(int id, uint value) => FamilyTableCellCommand(id, "total_num_instances", value);
    public SqliteCommand ReportFamilyTableNumLockedInstancesCommand(int id, uint value) => FamilyTableCellCommand(id, "num_locked_instances", value);
    public SqliteCommand ReportFamilyTableNumUnregenInstancesCommand(int id, uint value) => FamilyTableCellCommand(id, "num_unregen_instances", value);
    /// <summary>
    /// Unlike ReportModelDataIsModifiedCommand, the bool is not turned into 1 or 0 here; the
    /// provider's own bool mapping produces the stored integer.
    /// </summary>
    public SqliteCommand ReportFamilyTableIsRecursiveCommand(int id, bool value) => FamilyTableCellCommand(id, "is_recursive", value);
    public SqliteCommand ReportFamilyTableItemIndexCommand(int id, int value) => FamilyTableCellCommand(id, "item_index", value);
    public SqliteCommand ReportFamilyTableInstanceNameCommand(int id, string value) => FamilyTableCellCommand(id, "instance_name", value);
    public SqliteCommand ReportFamilyTableFullNameCommand(int id, string value) => FamilyTableCellCommand(id, "full_name", value);
    public SqliteCommand ReportFamilyTableHasSubFamilyTableCommand(int id, bool value) => FamilyTableCellCommand(id, "has_sub_family_table", value);
    public SqliteCommand ReportFamilyTableNumberOfSubInstancesCommand(int id, uint value) => FamilyTableCellCommand(id, "number_of_sub_instances", value);
    public SqliteCommand ReportFamilyTableIsUnregeneratedCommand(int id, bool value) => FamilyTableCellCommand(id, "is_unregenerated", value);
    public SqliteCommand ReportFamilyTableIsLockedCommand(int id, bool value) => FamilyTableCellCommand(id, "is_locked", value);

    /// <summary>
    /// Single-column UPDATE for the program-lines table; its two wrappers set the item index and
    /// the line text.
    /// </summary>
    private SqliteCommand ProProgramCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ProProgramReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // ProProgram convenience methods
    public SqliteCommand ReportProProgramItemIndexCommand(int id, int value) => ProProgramCellCommand(id, "item_index", value);
    public SqliteCommand ReportProProgramLineCommand(int id, string value) => ProProgramCellCommand(id, "pro_program_line", value);

    /// <summary>
    /// Single-column UPDATE for the BOM balloon table; sheet, balloon_index, position and envelope
    /// are all TEXT columns and take strings.
    /// </summary>
    private SqliteCommand BomBalloonCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.BomBalloonReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // BomBalloon convenience methods
    public SqliteCommand ReportBomBalloonItemIndexCommand(int id, int value) => BomBalloonCellCommand(id, "item_index", value);
    public SqliteCommand ReportBomBalloonSheetCommand(int id, string value) => BomBalloonCellCommand(id, "sheet", value);
    public SqliteCommand ReportBomBalloonIndexCommand(int id, string value) => BomBalloonCellCommand(id, "balloon_index", value);
    public SqliteCommand ReportBomBalloonPositionCommand(int id, string value) => BomBalloonCellCommand(id, "position", value);
    public SqliteCommand ReportBomBalloonEnvelopeCommand(int id, string value) => BomBalloonCellCommand(id, "envelope", value);

    /// <summary>
    /// Single-column UPDATE for the geometry properties table. Every measured value below, mass and
    /// volume included, is a TEXT column and is passed as a string.
    /// </summary>
    private SqliteCommand GeometryPropertiesCellCommand(int id, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.GeometryPropertiesReport.SqlTableName()}
      SET {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    // GeometryProperties convenience methods
    public SqliteCommand ReportGeometryPropertiesItemIndexCommand(int id, int value) => GeometryPropertiesCellCommand(id, "item_index", value);
    public SqliteCommand ReportGeometryPropertiesMassCommand(int id, string value) => GeometryPropertiesCellCommand(id, "mass", value);
    public SqliteCommand ReportGeometryPropertiesVolumeCommand(int id, string value) => GeometryPropertiesCellCommand(id, "volume", value);
    public SqliteCommand ReportGeometryPropertiesGravityCenterCommand(int id, string value) => GeometryPropertiesCellCommand(id, "gravity_center", value);
    public SqliteCommand ReportGeometryPropertiesBoundaryBoxCommand(int id, string value) => GeometryPropertiesCellCommand(id, "boundary_box", value);
    public SqliteCommand ReportGeometryPropertiesSurfaceAreaCommand(int id, string value) => GeometryPropertiesCellCommand(id, "surface_area", value);
    public SqliteCommand ReportGeometryPropertiesInertiaCommand(int id, string value) => GeometryPropertiesCellCommand(id, "inertia", value);

    /// <summary>
    /// Sets mock_id on one mock row; it is the only column of that table besides id.
    /// </summary>
    public SqliteCommand ReportMockIdCommand(int id, int value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.MockReport.SqlTableName()}
      SET mock_id = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$value", value);
      return command;
    }

    /// <summary>
    /// Each parameter method sets parameter_name together with one other column. Any one of them
    /// alone therefore leaves the row named, and the order in which they run does not matter. If
    /// the calls pass different names for the same id, the last one executed decides the stored
    /// name.
    /// </summary>
    public SqliteCommand ReportParameterValueCommand(int paramId, string paramName, string paramValue)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            parameter_value = $paramvalue
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramvalue", paramValue);
      return command;
    }

    public SqliteCommand ReportParameterTypeCommand(int paramId, string paramName, string paramType)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            parameter_type = $paramtype
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramtype", paramType);
      return command;
    }

    /// <summary>
    /// The bool is turned into 1 or 0, matching the INTEGER column that defaults to 0 until this
    /// runs.
    /// </summary>
    public SqliteCommand ReportParameterDesignatedCommand(int paramId, string paramName, bool designated)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            parameter_is_designated = $paramdesignated
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramdesignated", designated ? 1 : 0);
      return command;
    }

    /// <summary>
    /// Writes the description along with the name; the descr/desc naming differs between the
    /// argument and the placeholder, but only $paramdesc has to match the SQL.
    /// </summary>
    public SqliteCommand ReportParameterDescriptionCommand(int paramId, string paramName, string paramDescr)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            parameter_description = $paramdesc
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramdesc", paramDescr);
      return command;
    }

    /// <summary>
    /// Stores the relation-driven marker as text together with the parameter name, using the same
    /// single-column-plus-name pattern.
    /// </summary>
    public SqliteCommand ReportParameterRelationdrivenCommand(
      int paramId,
      string paramName,
      string paramRelationKind)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            relation_driven = $paramrel
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramrel", paramRelationKind);
      return command;
    }

    /// <summary>
    /// Stores the restriction type as text together with the parameter name.
    /// </summary>
    public SqliteCommand ReportParameterRestrictedCommand(
      int paramId,
      string paramName,
      string paramRestriction)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            restriction_type = $paramrestr
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramrestr", paramRestriction);
      return command;
    }

    /// <summary>
    /// Stores the unit as text together with the parameter name.
    /// </summary>
    public SqliteCommand ReportParameterUnitCommand(int paramId, string paramName, string paramUnit)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.ParameterReport.SqlTableName()}
        SET parameter_name = $paramname,
            parameter_unit = $paramunit
        WHERE id = $paramid;
    """;
      _ = command.Parameters.AddWithValue("$paramid", paramId);
      _ = command.Parameters.AddWithValue("$paramname", paramName);
      _ = command.Parameters.AddWithValue("$paramunit", paramUnit);
      return command;
    }

    /// <summary>
    /// Sets only the material column; unlike the parameter methods, no name column is written
    /// alongside it.
    /// </summary>
    public SqliteCommand ReportMaterialNameCommand(int materialId, string materialName)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.MaterialsReport.SqlTableName()}
        SET material = $matname
        WHERE id = $matId;
    """;
      _ = command.Parameters.AddWithValue("$matId", materialId);
      _ = command.Parameters.AddWithValue("$matname", materialName);
      return command;
    }

    /// <summary>
    /// Sets only current_material on the given row and leaves material as it was.
    /// </summary>
    public SqliteCommand ReportCurrentMaterialCommand(int materialId, string curmatName)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.MaterialsReport.SqlTableName()}
        SET current_material = $curmat
        WHERE id = $matId;
    """;
      _ = command.Parameters.AddWithValue("$matId", materialId);
      _ = command.Parameters.AddWithValue("$curmat", curmatName);
      return command;
    }

    /// <summary>
    /// Sets column_title together with one value column, like the parameter methods pair a name
    /// with a field. column is spliced into the SQL text, so only the two literals used by the
    /// wrappers below reach it.
    /// </summary>
    private SqliteCommand UniversalCellCommand(int id, string name, string column, object? value)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.UniversalReport.SqlTableName()}
      SET column_title = $coltitle,
          {column} = $value
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("coltitle", name);
      _ = command.Parameters.AddWithValue("$value", value);

      return command;
    }

    public SqliteCommand ReportUniversalColumnValueCommand(int id, string name, string value) => UniversalCellCommand(id, name, "column_value", value);
    /// <summary>
    /// filter_matched is an INTEGER column, and the bool is bound directly and stored as 0 or 1 by
    /// the provider.
    /// </summary>
    public SqliteCommand ReportUniversalFilterMatchedCommand(int id, string name, bool value) => UniversalCellCommand(id, name, "filter_matched", value);

    /// <summary>
    /// The parameters are added in a different order than the placeholders appear in the SQL. This
    /// works because binding is by name; each dimension method also rewrites dimension_name
    /// alongside its one field.
    /// </summary>
    public SqliteCommand ReportDimensionTypeCommand(int dimId, string dimName, string dimType)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_type = $dimtype
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimtype", dimType);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// The nominal value is bound as a double and stored in the REAL column.
    /// </summary>
    public SqliteCommand ReportDimensionNominalValueCommand(int dimId, string dimName, double dimValue)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_nominal_value = $dimvalue
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimvalue", dimValue);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// Same as the nominal value command but for dimension_displayed_value, so the two can differ
    /// for the same dimension row.
    /// </summary>
    public SqliteCommand ReportDimensionDisplayedValueCommand(int dimId, string dimName, double dimValue)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_displayed_value = $dimvalue
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimvalue", dimValue);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// isBasic is bound as a bool and stored as 0 or 1; until this runs, the column keeps its
    /// DEFAULT 0.
    /// </summary>
    public SqliteCommand ReportDimensionIsBasicCommand(int dimId, string dimName, bool isBasic)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_is_basic = $dimvalue
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimvalue", isBasic);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// Same pattern as the basic flag, for dimension_is_inspection, which also defaults to 0.
    /// </summary>
    public SqliteCommand ReportDimensionIsInspectionCommand(int dimId, string dimName, bool isInspection)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_is_inspection = $dimvalue
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimvalue", isInspection);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// The tolerance is kept as text in dimension_tolerance, written together with the dimension
    /// name.
    /// </summary>
    public SqliteCommand ReportDimensionToleranceCommand(int dimId, string dimName, string dimTol)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.DimensionsReport.SqlTableName()}
        SET dimension_name = $dimname,
            dimension_tolerance = $dimvalue
        WHERE id = $dimId;
    """;
      _ = command.Parameters.AddWithValue("$dimname", dimName);
      _ = command.Parameters.AddWithValue("$dimvalue", dimTol);
      _ = command.Parameters.AddWithValue("$dimId", dimId);
      return command;
    }

    /// <summary>
    /// Writes every column of one feature position row in a single UPDATE. The matrix is passed
    /// through SQLite's json(), which parses the serialized text and stores it in minified form,
    /// and text that is not valid JSON makes the statement fail.
    /// </summary>
    public SqliteCommand ReportFeaturePositionCommand(
      int id,
      ReportUtil.Reports.FeaturePositionsReportEntry entry)
    {
      var command = database.CreateCommand();
      command.CommandText = $"""

      UPDATE {ReportEntry.Kind.FeaturePositionsReport.SqlTableName()}
      SET component_path = $componentPath,
          feature_id = $featureId,
          feature_name = $featureName,
          reference_type = $referenceType,
          transformation_matrix = json($transformationMatrix)
      WHERE id = $id;
    """;
      _ = command.Parameters.AddWithValue("$id", id);
      _ = command.Parameters.AddWithValue("$componentPath", (object?)entry.ComponentPath ?? DBNull.Value);
      // A missing FeatureID is stored as NULL rather than 0.
      _ = command.Parameters.AddWithValue("$featureId", entry.FeatureID.HasValue ? entry.FeatureID.Value : DBNull.Value);
      _ = command.Parameters.AddWithValue("$featureName", (object?)entry.FeatureName ?? DBNull.Value);
      _ = command.Parameters.AddWithValue("$referenceType", (object?)entry.ReferenceType ?? DBNull.Value);
      // The matrix is serialized without a null check; a null matrix serializes to the JSON
      // literal null, which json() accepts and stores as the text 'null'.
      _ = command.Parameters.AddWithValue("$transformationMatrix", JsonSerializer.Serialize(entry.TransformationMatrix));
      return command;
    }
}
