/*
 * Keeps one SQLite connection for storing report runs. The constructor opens the file, builds the
 * schema (fixed tables, per-kind tables and views, and two summary views) and only then creates
 * the command factory that every later call goes through. A caller starts a run with
 * CreateNewRunId and resolves row ids with StoreTaskId and StoreModelId. It then looks up or
 * inserts generic entries with GetExistingReportEntry and InsertNewEntry, and closes the run with
 * EndSession. SaveToFile disposes the connection before moving the file, so the instance is
 * unusable afterwards.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats;

public sealed class SQLiteDatabase : IDisposable
{
    private const uint CURRENT_SCHEMA = 1;
    private const uint CURRENT_SCHEMA_APPLICATION_ID = 0x35009DD9;

    /// <summary>
    /// Owned by this instance; Dispose and SaveToFile both close it.
    /// </summary>
    private SqliteConnection database;
    private SQLiteModelProcessorReportCommands commands;

    public SQLiteDatabase(string filename)
    {
        // Pooling is off so disposing the connection closes the underlying file instead of keeping
        // it in a pool, which lets SaveToFile move the file right after.
        this.database = new(new SqliteConnectionStringBuilder()
        {
            DataSource = filename,
            Pooling = false,
        }.ToString());

        // If opening, schema creation or command setup throws, the connection is disposed and the
        // exception rethrown, so a failed constructor leaves no open handle.
        try
        {
            this.database.Open();
            this.CreateDatabaseSchema();
            this.commands = new(database);
        }
        catch
        {
            this.database.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Every table uses CREATE TABLE IF NOT EXISTS, so reopening an existing file keeps its rows;
    /// the benchmark and models_latest_run views are dropped and recreated on each open.
    /// </summary>
    void CreateDatabaseSchema()
    {
        // foreign_keys is a per-connection setting and must be set on every open. synchronous OFF
        // and an in-memory journal trade crash durability for write speed.
        using var createSchemaCmd = database.CreateCommand();
        // The CHECK on report_data_type lists the SqlTypeName of each ReportEntry.Kind when the
        // table is first created; IF NOT EXISTS leaves an older file's list unchanged. In
        // models_latest_run, each model's finished runs with a completion time are ranked by
        // completed_at_utc, then run id, both descending. If runs 4 and 7 finished at the same
        // moment, run 7 is chosen. benchmark's collect_time is fractional seconds and is NULL
        // while either timestamp is missing.
        createSchemaCmd.CommandText = $"""
        PRAGMA foreign_keys = ON;
        PRAGMA synchronous = OFF;
        PRAGMA journal_mode = MEMORY;
        BEGIN TRANSACTION;
        -- PRAGMA schema.user_version = {CURRENT_SCHEMA};
        -- PRAGMA schema.application_id = {CURRENT_SCHEMA_APPLICATION_ID};
        CREATE TABLE IF NOT EXISTS models (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          modelname TEXT NOT NULL,
          modeltype TEXT NOT NULL,
          modelversion INT NOT NULL,
          UNIQUE (modelname, modeltype, modelversion)
        );
        CREATE TABLE IF NOT EXISTS tasks (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          task_id TEXT NOT NULL UNIQUE
        );
        CREATE TABLE IF NOT EXISTS report_runs (
          id INTEGER PRIMARY KEY,
          status VARCHAR(32) NOT NULL,
          started_at_utc TEXT,
          completed_at_utc TEXT,
          created_at_utc TIMESTAMP NOT NULL DEFAULT(datetime('subsec')),
          executed_by TEXT,
          ModelProcessorVersion TEXT NOT NULL,
          CHECK (
            status IN (
              'invalid',
              'collecting',
              'finished'
            )
          )
        );
        -- Report Data:
        {String.Join("\r\n", Enum.GetValues<ReportEntry.Kind>().Select(SQLiteModelProcessorReportCommands.ConcreteReportEntryDatabaseCreateFor))}

        -- Generic entries:
        CREATE TABLE IF NOT EXISTS reported_data (
          id INTEGER PRIMARY KEY AUTOINCREMENT,
          report_run_id INTEGER NOT NULL,
          model_id INTEGER NOT NULL,
          task_id INTEGER NOT NULL,
          report_data_type VARCHAR(32) NOT NULL,
          report_data_id INTEGER NOT NULL,
          created_at_utc TIMESTAMP NOT NULL DEFAULT(datetime('subsec')),

          FOREIGN KEY (report_run_id) REFERENCES report_runs(id),
          FOREIGN KEY (model_id) REFERENCES models(id),
          FOREIGN KEY (task_id) REFERENCES tasks(id),

          CHECK (
            report_data_type IN (
              {String.Join(",", Enum.GetValues<ReportEntry.Kind>().Select(e => "'" + e.SqlTypeName() + "'"))}
            )
          )
        );
        -- Report Entries Views:
        {String.Join("\r\n", Enum.GetValues<ReportEntry.Kind>().Select(SQLiteModelProcessorReportCommands.ConcreteReportEntriesViewFor))}

        -- Create Benchmark View
        DROP VIEW IF EXISTS benchmark;
        CREATE VIEW benchmark AS
          SELECT g.id AS id, unixepoch(g.completed_at_utc, 'subsec') - unixepoch(g.started_at_utc, 'subsec') AS collect_time
          FROM report_runs g;

        -- Create 'Latest Run for each Model' view
        DROP VIEW IF EXISTS models_latest_run;
        CREATE VIEW models_latest_run AS
          WITH model_runs AS (
            SELECT DISTINCT reported_data.model_id, report_runs.id AS report_run_id, report_runs.completed_at_utc
            FROM report_runs
            JOIN reported_data ON report_runs.id = reported_data.report_run_id
            WHERE report_runs.status = 'finished' AND report_runs.completed_at_utc IS NOT NULL
          ), ranked_runs AS (
            SELECT model_id, report_run_id,
              ROW_NUMBER() OVER (
                PARTITION BY model_id
                ORDER BY completed_at_utc DESC, report_run_id DESC
              ) AS run_rank
            FROM model_runs
          )
          SELECT models.id AS model_id, models.modelname, models.modeltype, models.modelversion, ranked_runs.report_run_id
          FROM ranked_runs
          JOIN models ON ranked_runs.model_id = models.id
          WHERE ranked_runs.run_rank = 1;

        -- Model->Items View for latest run:
        {String.Join("\r\n", Enum.GetValues<ReportEntry.Kind>().Select(SQLiteModelProcessorReportCommands.ModelItemsViewFor))}

        COMMIT;
      """;
        // All statements run as one batch; a failure propagates to the constructor, which disposes
        // the connection.
        createSchemaCmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Records the current Windows account name (the plain user name off Windows) as the user who
    /// started the run. SQLite returns integers as long, so any other result type is treated as an error.
    /// </summary>
    public int CreateNewRunId()
    {
        using var cmd = commands.CreateSessionCommand(
            OperatingSystem.IsWindows() ? WindowsIdentity.GetCurrent().Name : Environment.UserName);
        var returnValue = cmd.ExecuteScalar();
        if (returnValue is long newSessionId)
            return (int)newSessionId;

        throw new Exception($"Got malformed Session ID: {returnValue}");
    }

    /// <summary>
    /// The scalar from the store-or-get command is returned as the tasks row id, keyed by the
    /// entry's ActionID.
    /// </summary>
    public int StoreTaskId(ReportEntry entry) {
        using var cmd = commands.StoreOrGetTaskIdCommand(entry.ActionID);
        var scalar = cmd.ExecuteScalar();
        if (scalar is long preexistingTaskid)
            return (int)preexistingTaskid;

        throw new Exception($"Got malformed Task ID: {scalar} for task {entry.ActionID}");
    }

    public int StoreModelId(ReportEntry entry) {
        // Parts are trimmed, so "bracket . prt . 3" gives name bracket, type prt and version 3.
        // "bracket.prt.x" gets version 0 because parsing fails. "bracket.prt" gets version 1. Four
        // or more parts, as in "a.b.c.d", keep the first two with version 0. A single part,
        // including an empty string, throws.
        var dotParts = entry.ModelFile.Split('.', StringSplitOptions.TrimEntries);

        string modelName;
        string modelType;
        int modelVersion;
        // The exact three-part pattern must be tested before the open-ended one, which would also
        // match three parts and force version 0.
        if (dotParts is [var m, var t, var v])
        {
            modelName = m;
            modelType = t;
            modelVersion = int.TryParse(v, out var parsed) ? parsed : 0;
        }
        else if (dotParts is [var m2, var t2])
        {
            modelName = m2;
            modelType = t2;
            modelVersion = 1;
        }
        else if (dotParts is [var m3, var t3, ..])
        {
            modelName = m3;
            modelType = t3;
            modelVersion = 0;
        }
        else
        {
            throw new Exception("Unsupported model name: " + entry.ModelFile);
        }

        // The version goes to the command as text, for example "3".
        using var cmd = commands.StoreOrGetModelIdCommand(modelName, modelType, $"{modelVersion}");
        var scalar = cmd.ExecuteScalar();
        if (scalar is long preexistingModelid)
            return (int)preexistingModelid;

        throw new Exception($"Got malformed Model ID: {scalar} for model {entry.ModelFile}");
    }

    /// <summary>
    /// Note the argument order: this method takes taskId before modelId, but the command factory
    /// takes modelId first. The first row's first two columns give the row id and revision; null
    /// means no matching entry.
    /// </summary>
    public (int RowID, int Revision)? GetExistingReportEntry(ReportEntry.Kind kind, int latestEntryId, int sessionId, int taskId, int modelId)
    {
        using var getExisting = commands.GetGeneralReportEntryCommand(latestEntryId, sessionId, modelId, taskId, kind);
        using var getExistingReader = getExisting.ExecuteReader(System.Data.CommandBehavior.SingleRow);
        if (getExistingReader.Read())
        {
            return (getExistingReader.GetInt32(0), getExistingReader.GetInt32(1));
        }
        return null;
    }

    /// <summary>
    /// Same argument reordering as above; null when the insert yields no row.
    /// </summary>
    public (int RowID, int Revision)? InsertNewEntry(ReportEntry.Kind kind, int sessionId, int taskId, int modelId)
    {
        using var insertNewEntryCommand = commands.InsertNewEntryCommand(kind, sessionId, modelId, taskId);

        using var newEntryReader = insertNewEntryCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);
        if (newEntryReader.Read())
        {
            return (newEntryReader.GetInt32(0), newEntryReader.GetInt32(1));
        }
        return null;
    }

    /// <summary>
    /// ExecuteScalar returns null only when there are no rows. A row whose first column is NULL
    /// comes back as DBNull, so this still returns true for it.
    /// </summary>
    public bool UniquenessHolds(ReportEntry.Kind kind, UniquenessConstraint constraint, string cacheKey, int concreteRowId)
    {
        using var hashEntryTypeCmd = commands.CacheConstraintCommand(kind, constraint, concreteRowId);
        var scalar = hashEntryTypeCmd.ExecuteScalar();
        return scalar != null;
    }

    public void Dispose() => database.Dispose();

    public void SaveToFile(string filename)
    {
        // DataSource is read before disposal because the path is not available once the connection
        // is gone. The move overwrites an existing target.
        var path = database.DataSource;
        Dispose();
        System.IO.File.Move(path, filename, overwrite: true);
    }

    /// <summary>
    /// Every command-set property returns the same commands instance, so all of them share this
    /// connection.
    /// </summary>
    public IParameterReportCommands ParameterCommands => commands;

    public IMaterialReportCommands MaterialCommands => commands;

    public IDimensionReportCommands DimensionCommands => commands;

    public IFeaturePositionReportCommands FeaturePositionCommands => commands;

    public IDrawingTablesReportCommands DrawingTablesCommands => commands;

    public IAnnotationsReportCommands AnnotationsCommands => commands;

    public IDrawingFormatsReportCommands DrawingFormatsCommands => commands;

    public IModelDataReportCommands ModelDataCommands => commands;

    public ICombinedStatesReportCommands CombinedStatesCommands => commands;

    public IDrawingDataReportCommands DrawingDataCommands => commands;

    public IRelationsReportCommands RelationsCommands => commands;

    public IDependenciesReportCommands DependenciesCommands => commands;

    public IFeaturesReportCommands FeaturesCommands => commands;

    public ILayersReportCommands LayersCommands => commands;

    public IFamilyTableReportCommands FamilyTableCommands => commands;

    public IProProgramReportCommands ProProgramCommands => commands;

    public IBomBalloonReportCommands BomBalloonCommands => commands;

    public IGeometryPropertiesReportCommands GeometryPropertiesCommands => commands;

    public IUniversalReportCommands UniversalCommands => commands;

    public IMockReportCommands MockCommands => commands;

    /// <summary>
    /// Column name and value pair passed to UniquenessHolds; being a record, two instances are
    /// equal when both strings match.
    /// </summary>
    public sealed record UniquenessConstraint
    {
        public required string ColumnName { get; init; }

        public required string ColumnValue { get; init; }
    };

    /// <summary>
    /// The summary views count a run only once its status is finished and completed_at_utc is set;
    /// runs never ended stay out of models_latest_run.
    /// </summary>
    public void EndSession(int currentRunId)
    {
        using var command = commands.EndSessionCommand(currentRunId);
        command.ExecuteNonQuery();
    }
}
