using nietras.SeparatedValues;
using ReportUtil.Reports;
using System.Collections.Generic;
using System.CommandLine;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace ReportUtil.Formats;

#pragma warning disable IDE0270 // Use coalesce expression - I think the ternary if expression here is more readable...

/// <summary>
/// Abstract CSV Report Format. This can be used to write the information to a CSV file.
/// </summary>
public abstract class AbsCSVReportFormat
    : AbsReportFormat
{
    /// <summary>
    /// An empty or null list gives an empty cell, and items are joined with the configured line
    /// break inside one cell.
    /// </summary>
    protected string FlattenStringList(IList<string> l)
    {
        if (l is null || l.Count == 0)
            return "";
        return String.Join(LineBreak, l);
    }

    protected string FlattenMatrix(IList<IList<double>> m)
    {
        if (m is null || m.Count == 0)
            return "";
        // Each matrix row becomes one line, with its numbers separated by ", ", the same delimiter
        // FormatNumericValue splits on.
        return string.Join(LineBreak, m.Select(line => string.Join(", ", line.Select(FormatNumber))));
    }

    protected string FlattenBoolList(IList<bool> l)
    {
        if (l is null || l.Count == 0)
            return "";
        return String.Join(LineBreak, l.Select(b => $"{b}"));
    }

    protected string FlattenUIntList(IList<uint> l)
    {
        if (l is null || l.Count == 0)
            return "";
        return String.Join(LineBreak, l.Select(b => $"{b}"));
    }

    /// <summary>
    /// The header contained in the currently loaded CSV file.
    /// </summary>
    private protected CsvHeaderFile? PreviousHeader { get; set; }

    /// <summary>
    /// Read the header of the previous report file and collect any meta data present in it.
    /// </summary>
    private protected void LoadHeader(string filename)
    {
        // The concrete format's class name is passed in, so a header saved by one report type is
        // checked against that same type.
        PreviousHeader = CsvHeaderFile.Load(filename, this.GetType().Name, MetadataWarning);
    }

    /// <summary>
    /// Write the header (and any meta data) to the given report file.
    /// </summary>
    private protected void SaveHeader(string filename)
    {
        Columns.GetHeader(this.GetType().Name).Save(filename, MetadataWarning);
    }

    public string LineBreak { get; set; } = "\r\n";

    public string Separator { get; set; } = ",";

    public Encoding FileEncoding { get; set; } = Encoding.UTF8;

    /// <summary>
    /// If set, an additional empty line should be written between two different models.
    /// </summary>
    public bool SeparateModelsByEmptyLine { get; set; } = false;

    public bool ReplaceDecimalDotByComma { get; set; } = false;

    /// <summary>
    /// Sink for non-fatal metadata issues. Defaults to writing to standard error.
    /// </summary>
    public Action<string> MetadataWarning { get; set; } = message => Console.Error.WriteLine(message);

    /// <summary>
    /// The column mapping, mapping the built-in column keys to the columns present
    /// in the currently loaded CSV file.
    /// </summary>
    private protected CsvColumnMapping Columns { get; } = new CsvColumnMapping();

    /// <summary>
    /// The gaps (number of empty lines) preceding each record of the previously
    /// loaded CSV file.
    /// </summary>
    private protected List<int> PreviousRecordGaps { get; } = new List<int>();

    protected static readonly Option<string> LineBreakOption
        = new Option<string>("--line-break")
        {
            Description = "Specify the line break used in the CSV file, should be either \"Windows\"/\"CRLF\" (\\r\\n) or \"Linux\"/\"LF\" (\\n). Defaults to Windows.",
            DefaultValueFactory = _ => "Windows"
        };

    protected static readonly Option<string> SeparatorOption
        = new Option<string>("--separator")
        {
            Description = "Specify the separator for the CSV file. Can be one of \"Comma\"/\",\" or \"Semicolon\"/\";\". Defaults to Comma.",
            DefaultValueFactory = _ => "Comma"
        };

    protected static readonly Option<string> EncodingOption
        = new Option<string>("--encoding")
        {
            Description = "Specify the file encoding for the CSV file. Can be one of \"UTF-8\"/\"UTF8\", \"ISO88591\"/\"ISO-8859-1\" or \"Unicode\"/\"UTF-16\"/\"UTF16\". Defaults to UTF-8.",
            DefaultValueFactory = _ => "UTF-8"
        };

    protected static readonly Option<bool> SeparateModelsOption
        = new Option<bool>("--separate-models")
        {
            Description = "If given, separate each model in the CSV file by an empty line."
        };

    protected static readonly Option<bool> ReplaceDotOption
        = new Option<bool>("--replace-decimal-dot")
        {
            Description = "If given, replace all found decimal dots by commas."
        };

    protected AbsCSVReportFormat()
    {
    }

    protected AbsCSVReportFormat(ParseResult context)
    {
        // An unknown value throws here, so a mistyped option stops the run before any file is
        // touched.
        LineBreak = context.GetValue(LineBreakOption)!.ToUpperInvariant() switch
        {
            "WINDOWS" => "\r\n",
            "CRLF" => "\r\n",
            "LINUX" => "\n",
            "LF" => "\n",
            "LFCR" => "\n\r",
            _ => throw new ArgumentOutOfRangeException(LineBreakOption.Name, context.GetValue(LineBreakOption)),
        };
        Separator = context.GetValue(SeparatorOption)!.ToUpperInvariant() switch
        {
            "COMMA" => ",",
            "," => ",",
            "SEMICOLON" => ";",
            ";" => ";",
            _ => throw new ArgumentOutOfRangeException(SeparatorOption.Name, context.GetValue(SeparatorOption)),
        };
        FileEncoding = context.GetValue(EncodingOption)!.ToUpperInvariant() switch
        {
            "UTF8" => Encoding.UTF8,
            "UTF-8" => Encoding.UTF8,
            "ISO88591" => Encoding.GetEncoding("ISO-8859-1"),
            "ISO8859_1" => Encoding.GetEncoding("ISO-8859-1"),
            "ISO-8859-1" => Encoding.GetEncoding("ISO-8859-1"),
            "ISO 8859-1" => Encoding.GetEncoding("ISO-8859-1"),
            "UNICODE" => Encoding.Unicode,
            "UTF16" => Encoding.Unicode,
            "UTF-16" => Encoding.Unicode,
            _ => Encoding.GetEncoding(context.GetValue(EncodingOption)!)
        };
        SeparateModelsByEmptyLine = context.GetValue(SeparateModelsOption);
        ReplaceDecimalDotByComma = context.GetValue(ReplaceDotOption);
    }

    protected CultureInfo NumberCulture
    {
        // With the comma option on, numbers are written with the de-DE culture, for example 1.5
        // becomes "1,5".
        get => ReplaceDecimalDotByComma
            ? CultureInfo.GetCultureInfo("de-DE")
            : CultureInfo.InvariantCulture;
    }

    protected string FormatNumber(double value) => value.ToString(NumberCulture);

    protected string FormatNumericValue(string value)
    {
        // A value counts as numeric if it parses with either a dot or a comma decimal separator,
        // so values already written with either convention can be converted again.
        static bool CanParse(string str)
        {
            if ((!double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out double _))
                && (!double.TryParse(str, NumberStyles.Float, CultureInfo.GetCultureInfo("de-DE"), out double _)))
                return false;
            return true;

        }

        // The capturing group keeps the ", " and line-break delimiters in the result, so even
        // indices hold the values and odd indices the delimiters; concatenating the array
        // afterwards rebuilds the original layout. For example "1.5, 2\n3" splits into ["1.5", ",
        // ", "2", "\n", "3"].
        var split = Regex.Split(value, @"(, |\r\n|\r|\n)");

        // All values are checked before any of them is changed, so a text cell containing a single
        // non-numeric part is returned unchanged as a whole rather than half converted.
        for (int i = 0; i < split.Length; i += 2)
        {
            if (!string.IsNullOrWhiteSpace(split[i]) && !CanParse(split[i]))
                return value;
        }

        for (int i = 0; i < split.Length; i += 2)
        {
            // With the comma option on, every dot becomes a comma; otherwise every comma becomes a
            // dot. Thousands separators are not handled, so "1,234.5" would become "1.234.5".
            split[i] = ReplaceDecimalDotByComma ? split[i].Replace('.', ',') : split[i].Replace(',', '.');
        }

        return String.Concat(split);
    }

    public class InvalidCsvheaderException
        : IOException
    {
        public InvalidCsvheaderException(string message, Exception? innerException)
            : base(message, innerException)
        {
        }

        public InvalidCsvheaderException()
            : this("", null)
        {
        }

        public InvalidCsvheaderException(string message)
            : this(message, null)
        {
        }
    }

    /// <summary>
    /// The given stream was not a valid CSV report file.
    /// </summary>
    public class InvalidCsvFileException
        : IOException
    {
        public InvalidCsvFileException(string message, Exception? innerException)
            : base(message, innerException)
        {
        }

        public InvalidCsvFileException()
            : this("", null)
        {
        }

        public InvalidCsvFileException(string message)
            : this(message, null)
        {
        }
    }

    /// <summary>
    /// Read the records of the given report stream. The header itself is not provided
    /// as a record. The separation between models is tracked separately and can be
    /// retrieved using <see cref="PreviousRecordGaps"/>.
    /// </summary>
    /// <exception cref="InvalidCsvFileException">
    /// When a record does not match the width of the first record.
    /// </exception>
    private protected List<string[]> ReadPreviousRecords(Stream stream)
    {
        // The file has to be decoded with the same encoding it was written with, or non-ASCII
        // characters will be misread.
        using var reader = new StreamReader(stream, FileEncoding);

        // Only the first character of Separator is used as the delimiter, which works because the
        // constructor only produces "," or ";".
        var tempReader = Sep.Reader(o => o with
        {
            HasHeader = false,
            Unescape = true,
            Sep = Sep.New(Separator[0]),
            DisableColCountCheck = true,
        }).From(reader);

        var records = new List<string[]>();
        var gaps = new List<int>();
        int gap = 0;

        foreach (var row in tempReader)
        {
            // Empty lines are not returned as records; they are counted and stored as the gap in
            // front of the next record. Empty lines after the last record are dropped.
            if (row.Span.Length == 0) // Empty line (separator between models)
            {
                gap++;
                continue;
            }

            var record = new string[row.ColCount];
            for (int i = 0; i < record.Length; i++)
                record[i] = row[i].ToString();

            // The first record (the header row) sets the width that every later record must match.
            // Column-count checking is turned off in the reader so that this exception is thrown
            // instead.
            if (records.Count > 0 && record.Length != records[0].Length)
                throw new InvalidCsvFileException("The CSV record width does not match its header.");

            records.Add(record);
            gaps.Add(gap);
            gap = 0;
        }

        // An empty file initializes the mapping with no columns, and the file-name column is only
        // expected when at least one record was read.
        Columns.Initialize(records.Count == 0 ? [] : records[0], PreviousHeader, IncludeFileNameInReport && records.Count > 0, MetadataWarning);

        PreviousRecordGaps.Clear();
        PreviousRecordGaps.AddRange(gaps);

        return records;
    }

    protected static string StripQuotes(string quoted)
    {
        // Quotes are removed only when both ends have one; a single '"' is left unchanged.
        if (quoted.Length >= 2 && quoted.StartsWith('\"') && quoted.EndsWith('\"'))
            quoted = quoted.Substring(1, quoted.Length - 2);
        return quoted;
    }

    protected static string SanitizeCsvValue(bool? value)
    {
        // A null value is written as "false", so it cannot be told apart from an explicit false.
        return value is null ? "false" : SanitizeCsvValue(value.Value);
    }

    protected static string SanitizeCsvValue(bool value)
    {
        return value ? "true" : "false";
    }

    protected static string SanitizeCsvValue(string value)
    {
        // Doubles any embedded quotes. The value itself is not wrapped in quotes here.
        value = value.Replace("\"", "\"\"", StringComparison.Ordinal);
        
        return value;
    }

    /// <summary>
    /// A header, containing the column title and the column ID for a report field.
    /// </summary>
    public readonly struct Header : System.IEquatable<Header>
    {
        /// <summary>
        /// The title of the column as it will be displayed inside the CSV file.
        /// </summary>
        public string Title { get; init; }

        /// <summary>
        /// The ID of the column, used to look up the column by its key.
        /// </summary>
        public string ID { get; init; }

        public bool Equals(Header other)
        {
            return Title == other.Title && ID == other.ID;
        }

        public override bool Equals(object? obj)
        {
            return obj is Header other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Title, ID);
        }

        public static bool operator ==(Header left, Header right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Header left, Header right)
        {
            return !left.Equals(right);
        }
    }
}
