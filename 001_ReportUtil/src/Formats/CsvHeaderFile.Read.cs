/*
 * Reads a JSON sidecar that records, for each CSV column, its index and role, and for data columns
 * also the task and field it holds. Read parses the document, checks the version and that the
 * sidecar was written for the requested format, then passes every element of the columns array to
 * ReadColumn. A JSON parse error, an InvalidDataException raised by these checks, or an
 * InvalidOperationException from a JsonElement accessor is rethrown as a single
 * InvalidCsvheaderException. CheckProperties guards the property set of the root and of each
 * column object.
 */
using System.Text.Json;

namespace ReportUtil.Formats;

internal sealed partial class CsvHeaderFile
{
    /// <summary>
    /// The only version Read accepts; a sidecar that says 2 is rejected at the version check.
    /// </summary>
    private const int Version = 1;

    /// <summary>
    /// Reads a sidecar as written by <see cref="Write"/>. A malformed sidecar, or one of another
    /// version or format, is reported as an <see cref="AbsCSVReportFormat.InvalidCsvheaderException"/>,
    /// which callers turn into the metadata warning and the best-effort mapping.
    /// </summary>
    internal static CsvHeaderFile Read(Stream stream, string format, Action<string> warning)
    {
        try
        {
            // The document is disposed when Read returns, so every element has to be read before
            // then.
            using var document = JsonDocument.Parse(stream);
            var root = document.RootElement;
            CheckProperties(root, ["version", "format", "columns"]);
            if (ReadInteger(root.GetProperty("version")) != Version)
                throw new InvalidDataException("Unsupported CSVHeader version.");
            var storedFormat = root.GetProperty("format");
            // The kind is checked first so a non-string format gets this message. The comparison
            // is exact: a sidecar written for "CSVList" and read as "CSV" fails here.
            if (storedFormat.ValueKind != JsonValueKind.String || storedFormat.GetString() != format)
                throw new InvalidDataException($"CSVHeader was not written for the {format} format.");
            var columns = root.GetProperty("columns");
            if (columns.ValueKind != JsonValueKind.Array)
                throw new InvalidDataException("Expected a CSVHeader column array.");
            // ToArray runs ReadColumn over every element while the document is still alive; a lazy
            // sequence would read from it after disposal.
            return new CsvHeaderFile(format, columns.EnumerateArray().Select(ReadColumn).ToArray());
        }
        catch (Exception e) when (e is JsonException or InvalidDataException or InvalidOperationException)
        {
            // The original exception is kept as the inner exception, and its message is kept after
            // the prefix.
            throw new AbsCSVReportFormat.InvalidCsvheaderException("Invalid CSVHeader: " + e.Message, e);
        }
    }

    private static Column ReadColumn(JsonElement value)
    {
        // The role decides the property set: only data columns carry their task and field.
        var role = value.ValueKind == JsonValueKind.Object && value.TryGetProperty("role", out var r)
            && r.ValueKind == JsonValueKind.String ? r.GetString() : null;
        // A column that is not an object, has no role, or has a non-string role gets a null role,
        // which also fails here.
        if (role is not (RoleUnknown or RoleModel or RoleData))
            throw new InvalidDataException("Unknown CSVHeader column role.");
        if (role != RoleData)
        {
            // Model and unknown columns may carry only their index and role.
            CheckProperties(value, ["index", "role"]);
            return new(ReadInteger(value.GetProperty("index")), role);
        }
        CheckProperties(value, ["index", "role", "taskId", "fieldKey"]);
        var taskId = value.GetProperty("taskId");
        var fieldKey = value.GetProperty("fieldKey");
        // A data column's task may be null but its field key must be text, so a numeric fieldKey
        // fails.
        if (taskId.ValueKind is not (JsonValueKind.String or JsonValueKind.Null) || fieldKey.ValueKind != JsonValueKind.String)
            throw new InvalidDataException("Expected text for a CSVHeader data column.");
        // GetString returns null for a JSON null, so a column written without a task reads back
        // with a null task.
        return new(ReadInteger(value.GetProperty("index")), role, taskId.GetString(), fieldKey.GetString());
    }
}
