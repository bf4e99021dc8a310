/*
 * Keeps the report's column titles paired with a role for each column, seeded from a validated
 * header or from defaults. Resolve gives each task and field key a stable column position, and
 * GetHeader snapshots the mapping for saving.
 */
namespace ReportUtil.Formats;

internal sealed class CsvColumnMapping
{
    internal List<string> Titles { get; } = [];
    private readonly List<CsvHeaderFile.Column> _columns = [];

    internal void Initialize(
        IReadOnlyList<string> titles, CsvHeaderFile? metadata, bool modelNames, Action<string> warning)
    {
        Titles.Clear();
        Titles.AddRange(titles);
        _columns.Clear();
        // An accepted header is sorted by Index, so list position equals column index. Otherwise
        // column 0 is the model column when modelNames is set, and every other column is left
        // unclaimed.
        if (metadata is not null && metadata.Validate(titles.Count, modelNames, warning))
            _columns.AddRange(metadata.Columns.OrderBy(c => c.Index));
        else
            for (var i = 0; i < titles.Count; i++)
                _columns.Add(new(i, modelNames && i == 0 ? CsvHeaderFile.RoleModel : CsvHeaderFile.RoleUnknown));
    }

    internal void EnsureModelColumn(bool modelNames)
    {
        if (!modelNames || Titles.Count != 0)
            return;
        Titles.Add("File name");
        _columns.Add(new(0, CsvHeaderFile.RoleModel));
    }

    internal int Resolve(string title, string taskId, string fieldKey)
    {
        var index = _columns.FindIndex(c =>
            c.Role == CsvHeaderFile.RoleData && c.TaskId == taskId && c.FieldKey == fieldKey);
        if (index >= 0)
            return index;
        // Reuses an unclaimed column, preferring one whose title matches, and appends a new column
        // only when none is left.
        index = _columns.FindIndex(c => c.Role == CsvHeaderFile.RoleUnknown && Titles[c.Index] == title);
        if (index < 0)
            index = _columns.FindIndex(c => c.Role == CsvHeaderFile.RoleUnknown);
        if (index < 0)
        {
            index = Titles.Count;
            Titles.Add(title);
            _columns.Add(new(index, CsvHeaderFile.RoleData, taskId, fieldKey));
        }
        else
        {
            _columns[index] = new(index, CsvHeaderFile.RoleData, taskId, fieldKey);
        }
        return index;
    }

    internal CsvHeaderFile GetHeader(string format) => new(format, _columns.ToArray());
}
