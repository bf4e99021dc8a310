/*
 * Builds a table of strings in which each column is named by a header and the columns are numbered
 * in the order their headers first appear. Scalar and list values are pushed through AddCell. A
 * new row starts when the model name or row-key values change, or after a list. After BeginEntry,
 * cells are instead routed through AddFragment, which groups them by model, row keys and whether
 * they are lists. AddRecordRow merges cells into rows keyed by identity. GetTable pads every row
 * to one width, puts the header row first and drops row-key columns that are empty in every data
 * row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace ReportUtil.Formats;

public sealed class PartialReport
{
    public const string MODEL_NAME_HEADER = "File name";

    /// <summary>
    /// Compares lists by their elements, so rows with the same cells count as duplicates even when
    /// they are distinct List instances.
    /// </summary>
    private class ListComparer<T> : IEqualityComparer<IReadOnlyList<T>>
    {
        public bool Equals(IReadOnlyList<T>? seq1, IReadOnlyList<T>? seq2)
        {
            if (seq1 is null)
            {
                return seq2 is null;
            }

            if (seq2 is null)
                return false;

            return seq1.SequenceEqual(seq2);
        }

        /// <summary>
        /// The hash mixes in the comparer type and each item's hash, using 1234 for a null item. A
        /// null sequence adds 37 instead, so it hashes differently from an empty one.
        /// </summary>
        public int GetHashCode(IReadOnlyList<T>? seq)
        {
            var hash = new HashCode();
            hash.Add(typeof(ListComparer<T>));
            if (seq is not null)
                foreach (var item in seq)
                    hash.Add(item is null ? 1234 : item.GetHashCode());
            else
                hash.Add(37);

            return hash.ToHashCode();
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool _saveModelName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool _allowDuplicateRows;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string[] _rowHeaderHeaders;

    /// <summary>
    /// Rows already accepted when duplicates are disallowed, compared by content through
    /// ListComparer.
    /// </summary>
    private HashSet<IReadOnlyList<string>> _uniqueLines = new(new ListComparer<string>());

    /// <summary>
    /// Data rows; each cell index matches the header index in _headers, and a row may be shorter
    /// than the full width until GetTable pads it.
    /// </summary>
    private List<List<string>> _data = new();

    private List<string> _headerOrder = new();

    /// <summary>
    /// Maps a header to its column index; _headerOrder holds the same headers by index.
    /// </summary>
    private Dictionary<string, int> _headers = new();

    /// <summary>
    /// Rows produced under one model, one row-key set and one list flag while fragments are merged.
    /// FieldLengths records how many values each header last supplied.
    /// </summary>
    private sealed class FragmentGroup
    {
        public FragmentGroup(string model, string key, bool list)
        {
            Model = model;
            Key = key;
            List = list;
            Rows = new List<List<string>>();
            FieldLengths = new Dictionary<string, int>();
        }

        internal string Model { get; }
        internal string Key { get; }
        internal bool List { get; }
        internal List<List<string>> Rows { get; }
        internal Dictionary<string, int> FieldLengths { get; }
    }

    private readonly List<FragmentGroup> _fragmentGroups = new();
    /// <summary>
    /// Groups already used in the current entry, so a second fragment for the same header in one
    /// entry opens or reuses a different group.
    /// </summary>
    private readonly HashSet<FragmentGroup> _entryGroups = new();
    private FragmentGroup? _entryGroup;
    private bool _mergeFragments;
    /// <summary>
    /// For each model and identity, the row first written for it and the headers that have received
    /// non-null values.
    /// </summary>
    private readonly Dictionary<(string Model, string Identity), (List<string> Row, HashSet<string> Headers)>
        _recordRows = new();

    /// <summary>
    /// First row of the current list block, or null when the last write was not a list.
    /// </summary>
    private int? _listIndex;

    public PartialReport(bool saveModelName, bool allowDuplicateRows, params string[] rowHeaderHeaders)
    {
        _saveModelName = saveModelName;
        _allowDuplicateRows = allowDuplicateRows;
        _rowHeaderHeaders = rowHeaderHeaders;
    }

    public IFormatProvider NumberFormatProvider { get; set; } = CultureInfo.InvariantCulture;

    /// <summary>
    /// Switches AddCell into fragment mode and forgets which groups the previous entry used.
    /// </summary>
    internal void BeginEntry()
    {
        _mergeFragments = true;
        _entryGroups.Clear();
        _entryGroup = null;
    }

    private void AddFragment(string header, string modelName, string[] values, bool list, string[] rowHeaders)
    {
        // Serialising to JSON gives the row-key array a value-based string key, so equal arrays
        // match the same group.
        var key = JsonSerializer.Serialize(rowHeaders);
        if (_entryGroup is null || _entryGroup.Model != modelName || _entryGroup.Key != key ||
            _entryGroup.List != list)
        {
            // Prefers an unused matching group that already holds this header, so repeated headers
            // line up across entries. Otherwise it takes any unused match, and if there is none it
            // creates a new group.
            _entryGroup = _fragmentGroups.FirstOrDefault(g =>
                              g.Model == modelName && g.Key == key && g.List == list && !_entryGroups.Contains(g) &&
                              g.FieldLengths.ContainsKey(header)) ??
                          _fragmentGroups.FirstOrDefault(g =>
                              g.Model == modelName && g.Key == key && g.List == list && !_entryGroups.Contains(g));
            if (_entryGroup is null)
            {
                _entryGroup = new FragmentGroup(modelName, key, list);
                _fragmentGroups.Add(_entryGroup);
            }

            _entryGroups.Add(_entryGroup);
        }

        _entryGroup.FieldLengths[header] = values.Length;
        for (var i = 0; i < values.Length; i++)
        {
            // Grows the group one row at a time, adding each row to _data as well and writing its
            // row keys into it, since it is now the last row.
            if (_entryGroup.Rows.Count <= i)
            {
                var emptyRow = new List<string>();
                _data.Add(emptyRow);
                _entryGroup.Rows.Add(emptyRow);
                WriteRowHeaders(modelName, rowHeaders);
            }

            var row = _entryGroup.Rows[i];
            var index = GetHeaderIndex(header);
            while (row.Count <= index)
                row.Add("");
            row[index] = values[i];
        }

        // Clears this header in rows past the new value count. Example: A was written with 3
        // values and is now written with 1, so rows 1 and 2 lose their A cell.
        if (_headers.TryGetValue(header, out var oldHeaderIndex))
        {
            for (var i = values.Length; i < _entryGroup.Rows.Count; i++)
            {
                var row = _entryGroup.Rows[i];
                if (row.Count > oldHeaderIndex)
                    row[oldHeaderIndex] = "";
            }
        }

        // FieldLengths always holds at least the current header. Rows beyond the longest field are
        // removed from both _data and the group. Example: with {A:1, B:2}, a third row is dropped.
        var maxFieldLength = _entryGroup.FieldLengths.Values.Max();
        while (_entryGroup.Rows.Count > maxFieldLength)
        {
            _data.Remove(_entryGroup.Rows[^1]);
            _entryGroup.Rows.RemoveAt(_entryGroup.Rows.Count - 1);
        }
    }

    internal void AddRecordRow(string modelName, string? identity,
        params (string Header, string? Value)[] cells)
    {
        if (identity is null)
        {
            AddRow(modelName, cells);
            return;
        }

        var recordKey = (modelName, identity);
        var cellValues = cells.Where(c => c.Value is not null).ToArray();
        // Starts a new row if the identity is new or if the non-null cells exactly repeat the
        // recorded headers and values; that row then becomes the tracked one. Any other set is
        // merged into the existing row.
        if (!_recordRows.TryGetValue(recordKey, out var record) || cellValues.Length == record.Headers.Count &&
            cellValues.All(c => _headers.TryGetValue(c.Header, out var index) && index < record.Row.Count &&
                                record.Row[index] == c.Value))
        {
            AddRow(modelName, cells);
            _recordRows[recordKey] = (_data[^1],
                cellValues.Select(c => c.Header).ToHashSet(StringComparer.Ordinal));
            return;
        }

        // Null values are skipped, so merging never erases a cell.
        var row = record.Row;
        foreach (var (header, value) in cells)
        {
            if (value is null)
                continue
                    ;
            record.Headers.Add(header);
            var index = GetHeaderIndex(header);
            while (row.Count <= index)
                row.Add("");
            row[index] = value;
        }
    }

    private int CalcWidth()
    {
        // DefaultIfEmpty makes the width 0 when there are no rows.
        return _data.Select(row => row.Count).DefaultIfEmpty().Max();
    }

    /// <summary>
    /// Assigns the next free column to an unseen header, so indices run 0, 1, 2 in first-use order.
    /// </summary>
    private int GetHeaderIndex(string header)
    {
        if (_headers.TryGetValue(header, out var index))
            return index;

        _headers[header] = _headers.Count;
        _headerOrder.Add(header);
        return _headers[header];
    }

    /// <summary>
    /// Writes into the last row, padding with empty strings up to the column.
    /// </summary>
    private void PushCell(string header, string value)
    {
        var index = GetHeaderIndex(header);

        while (_data[^1].Count <= index)
            _data[^1].Add("");

        _data[^1][index] = value;
    }

    public void AddCell(string header, string modelName, string cellValue, params string[] rowHeaders)
    {
        if (_mergeFragments)
        {
            AddFragment(header, modelName, new[] { cellValue }, false, rowHeaders);
            return;
        }

        // A scalar after a list always starts a new row, so it does not land inside the list
        // block.
        if (_listIndex is not null || ShouldStartNewLine(modelName, rowHeaders))
        {
            if (!_allowDuplicateRows && _data.Count > 0)
            {
                // If the finished last row duplicates an earlier one, it is replaced by a fresh
                // empty row in place. Otherwise a new row is appended.
                if (!_uniqueLines.Add(_data[^1]))
                    _data[^1] = new List<string>();
                else
                    _data.Add(new List<string>());
            }
            else
            {
                _data.Add(new List<string>());
            }
        }

        _listIndex = null;

        // With no model-name or row-key columns, nothing separates records, so writing a header
        // that the last row already has starts a new row.
        if (_data.Count > 0 && !_saveModelName && _rowHeaderHeaders.Length == 0 &&
            _data[^1].Count > GetHeaderIndex(header) &&
            !string.IsNullOrEmpty(_data[^1][GetHeaderIndex(header)]))
            _data.Add(new List<string>());

        // A fresh row gets its model name and row keys before any data cell.
        if (_data[^1].Count == 0)
            WriteRowHeaders(modelName, rowHeaders);

        PushCell(header, cellValue);
    }

    /// <summary>
    /// Always appends a row, with the model name but no row-key values. Null values leave their
    /// cells empty.
    /// </summary>
    internal void AddRow(string modelName, params (string Header, string? Value)[] cells)
    {
        _listIndex = null;
        _data.Add(new());
        WriteRowHeaders(modelName, []);
        foreach (var (header, value) in cells)
        {
            if (value is not null)
                PushCell(header, value);
        }
    }

    /// <summary>
    /// Zip pairs the configured key columns with the given values and stops at the shorter of the
    /// two.
    /// </summary>
    private void WriteRowHeaders(string modelName, string[] rowHeaders)
    {
        if (_saveModelName)
            PushCell(MODEL_NAME_HEADER, modelName);

        foreach (var (header, value) in _rowHeaderHeaders.Zip(rowHeaders))
            PushCell(header, value);
    }

    /// <summary>
    /// Booleans are written as TRUE or FALSE.
    /// </summary>
    public void AddCell(string header, string modelName, bool cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue ? "TRUE" : "FALSE", rowHeaders);
    }

    public void AddCell(string header, string modelName, double cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue.ToString(NumberFormatProvider), rowHeaders);
    }

    public void AddCell(string header, string modelName, long cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue.ToString(NumberFormatProvider), rowHeaders);
    }

    public void AddCell(string header, string modelName, uint cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue.ToString(NumberFormatProvider), rowHeaders);
    }

    /// <summary>
    /// Items are formatted by string interpolation, not through NumberFormatProvider, so list
    /// values use bool's own text and the current culture.
    /// </summary>
    public void AddCell(string header, string modelName, IEnumerable<bool> cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue.Select(b => $"{b}"), rowHeaders);
    }

    public void AddCell(string header, string modelName, IEnumerable<uint> cellValue, params string[] rowHeaders)
    {
        AddCell(header, modelName, cellValue.Select(b => $"{b}"), rowHeaders);
    }

    public void AddCell(string header, string modelName, IEnumerable<string> cellValue, params string[] rowHeaders)
    {
        if (_mergeFragments)
        {
            AddFragment(header, modelName, cellValue.ToArray(), true, rowHeaders);
            return;
        }

        // A list continues from the row where the previous list began, unless the row keys change;
        // then the new row begins the block. This lets several list-valued headers fill the same
        // block of rows side by side.
        if (_listIndex is null || ShouldStartNewLine(modelName, rowHeaders))
        {
            // Opens a new block, and its first row is where each following list starts.
            _data.Add(new());
            _listIndex = _data.Count - 1;
        }

        var listIndex = 0;
        foreach (var cell in cellValue)
        {
            // A list longer than the block appends rows at the end of _data.
            if (_listIndex.Value + listIndex >= _data.Count)
            {
                _data.Add(new());
            }

            // Row keys go only into the last row, and only while it is still empty.
            if (_data[^1].Count == 0)
                WriteRowHeaders(modelName, rowHeaders);

            while (_data[_listIndex.Value + listIndex].Count <= GetHeaderIndex(header))
                _data[_listIndex.Value + listIndex].Add("");
            _data[_listIndex.Value + listIndex][GetHeaderIndex(header)] = cell;
            listIndex += 1;
        }
    }

    /// <summary>
    /// Returns true when the last row's model name or any paired row-key value differs by ordinal
    /// comparison.
    /// </summary>
    private bool ShouldStartNewLine(string modelName, params string[] rowHeaders)
    {
        if (_data.Count == 0)
            return true;

        // An empty last row is reused rather than followed by another.
        if (_data[^1].Count == 0)
            return false;

        if (!_saveModelName && rowHeaders.Length == 0)
            return false;

        if (_saveModelName)
        {
            var fileName = _data[^1][GetHeaderIndex(MODEL_NAME_HEADER)];
            if (!fileName.Equals(modelName, StringComparison.Ordinal))
                return true;
        }

        // Zip stops at the shorter sequence, so extra or missing labels are ignored in both
        // directions. A row written without labels, as AddRow writes it, counts as empty there.
        foreach (var (name, value) in _rowHeaderHeaders.Zip(rowHeaders))
        {
            var fieldValue = _data[^1].ElementAtOrDefault(GetHeaderIndex(name)) ?? "";
            if (!fieldValue.Equals(value, StringComparison.Ordinal))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Registers the model-name and row-key columns first, so they exist even if no row used them.
    /// </summary>
    public IList<List<string>> GetTable()
    {
        if (_saveModelName)
            GetHeaderIndex(MODEL_NAME_HEADER);
        foreach (var header in _rowHeaderHeaders)
            GetHeaderIndex(header);

        // The width is at least the header count, so columns created only by GetHeaderIndex still
        // get cells.
        var width = Math.Max(CalcWidth(), _headerOrder.Count);

        var table = new List<List<string>>();
        table.Add(_headerOrder.ToList());

        foreach (var row in _data)
        {
            var newRow = new List<string>(row);
            while (newRow.Count < width)
                newRow.Add("");
            table.Add(newRow);
        }

        // Acc counts columns already removed, because each removal shifts every later index left
        // by one.
        var acc = 0;
        foreach (var header in _rowHeaderHeaders)
        {
            var index = GetHeaderIndex(header);
            if (table.Count > 0 &&
                table.Skip(1).All(row => row.Count > index - acc && string.IsNullOrEmpty(row[index - acc])))
            {
                foreach (var row in table)
                    row.RemoveAt(index - acc);
                acc += 1;
            }
        }

        return table;
    }
}
