/*
 * Describes a report's column layout in a sidecar file, which has the report's path with its
 * extension changed to .csvheader. Validate decides whether a loaded layout fits a report of a
 * given width. Load and Save move the layout to and from disk and turn I/O failures into warnings,
 * while Write emits its JSON form with columns in index order. ReadInteger and CheckProperties are
 * strict checks that throw InvalidDataException on malformed input.
 */
using System.Text.Json;

namespace ReportUtil.Formats;

internal sealed partial class CsvHeaderFile(string format, IReadOnlyList<CsvHeaderFile.Column> columns)
{
    internal const string RoleUnknown = "unknown";
    internal const string RoleModel = "model";
    internal const string RoleData = "data";
    internal string Format { get; } = format;
    internal IReadOnlyList<Column> Columns { get; } = columns;
    internal static string GetPath(string reportPath) => Path.ChangeExtension(reportPath, ".csvheader");

    internal bool Validate(int width, bool modelNames, Action<string> warning)
    {
        // The layout must cover the width exactly: for width 3, indices 0, 1 and 2 each appear
        // once. There is one model column, at index 0, only when modelNames is set, and no two
        // data columns share a task and field key pair.
        var valid = Columns.Count == width
            && Columns.Select(c => c.Index).Distinct().Count() == width
            && Columns.All(c => c.Index >= 0 && c.Index < width)
            && Columns.Count(c => c.Role == RoleModel) == (modelNames ? 1 : 0)
            && Columns.All(c => c.Role != RoleModel || c.Index == 0)
            && Columns.Where(c => c.Role == RoleData).Select(c => (c.TaskId, c.FieldKey)).Distinct().Count()
                == Columns.Count(c => c.Role == RoleData);
        if (!valid)
            warning("CSVHeader does not match the report columns; using best-effort mapping.");
        return valid;
    }

    internal static CsvHeaderFile? Load(string reportPath, string format, Action<string> warning)
    {
        try
        {
            using var stream = File.OpenRead(GetPath(reportPath));
            return Read(stream, format, warning);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            warning($"Could not load CSVHeader for {reportPath}: {e.Message}. Using best-effort mapping.");
            return null;
        }
    }

    private static int ReadInteger(JsonElement value)
    {
        // Accepts any JSON number with no fractional part inside the int range, so 3.0 reads as 3
        // while 2.5 or 3000000000 is rejected.
        if (value.ValueKind != JsonValueKind.Number || !value.TryGetDecimal(out var d) || d != decimal.Truncate(d)
            || d < int.MinValue || d > int.MaxValue)
            throw new InvalidDataException("Expected a 32-bit integer in CSVHeader.");
        return (int)d;
    }

    private static void CheckProperties(JsonElement value, string[] names)
    {
        if (value.ValueKind != JsonValueKind.Object)
            throw new InvalidDataException("Expected a CSVHeader object.");
        var found = value.EnumerateObject().Select(p => p.Name).ToArray();
        // Names must match the expected set exactly under case-sensitive comparison. A repeated
        // property, such as two index entries, fails the distinct count even when the total length
        // matches.
        if (found.Length != names.Length || found.Distinct(StringComparer.Ordinal).Count() != names.Length
            || found.Except(names, StringComparer.Ordinal).Any())
            throw new InvalidDataException("Unexpected or missing CSVHeader properties.");
    }

    internal void Write(Stream stream)
    {
        using var json = new Utf8JsonWriter(stream, new() { Indented = true });
        json.WriteStartObject();
        json.WriteNumber("version", 1);
        json.WriteString("format", Format);
        json.WriteStartArray("columns");
        foreach (var column in Columns.OrderBy(c => c.Index))
        {
            json.WriteStartObject();
            json.WriteNumber("index", column.Index);
            json.WriteString("role", column.Role);
            // Other roles omit taskId and fieldKey, so their objects hold only index and role.
            if (column.Role == RoleData)
            {
                json.WriteString("taskId", column.TaskId);
                json.WriteString("fieldKey", column.FieldKey);
            }
            json.WriteEndObject();
        }
        json.WriteEndArray();
        json.WriteEndObject();
        json.Flush();
    }

    internal bool Save(string reportPath, Action<string> warning)
    {
        var path = GetPath(reportPath);
        // The unique temporary name beside the target, opened with CreateNew, means the existing
        // header is replaced only after a complete write, by the overwriting move below.
        var temporary = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            using (var stream = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write))
                Write(stream);
            File.Move(temporary, path, true);
            return true;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            warning("Report saved, but CSVHeader could not be refreshed at " + path + ": " + e.Message);
            return false;
        }
        finally
        {
            try
            {
                // Removes the temporary file left behind when writing or the move failed; after a
                // successful move it no longer exists.
                if (File.Exists(temporary))
                    File.Delete(temporary);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                warning("Could not remove temporary CSVHeader " + temporary + ": " + e.Message);
            }
        }
    }

    internal sealed record Column(int Index, string Role, string? TaskId = null, string? FieldKey = null);
}
