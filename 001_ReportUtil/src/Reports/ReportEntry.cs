/*
 * Turns JSON report records into typed entries and names the SQL objects for each report kind. A
 * subclass passes its JsonElement to the base constructor, which reads the shared Output,
 * ReportName, ModelFile, ID and Timestamp keys. The subclass then reads its own keys with the
 * protected Expect and MaybeExpect helpers. Every helper goes through AssertKeyTypeOrThrow, so a
 * missing key or a value of the wrong JSON kind ends in InvalidJsonException. The Kind enum
 * identifies the subclass, and KindExtensions derives table and view names from one snake_case
 * base name per kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace ReportUtil.Reports;

public static class KindExtensions {
  /// <summary>
  /// Gives the base name that every other SQL name here is built from. Each Kind member needs an
  /// arm, since a value with no arm, such as an integer cast outside the enum, throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  public static string SqlTypeName(this ReportEntry.Kind kind) {
    return kind switch {
      ReportEntry.Kind.ParameterReport => "parameter_report",
      ReportEntry.Kind.ModelDataReport => "model_data_report",
      ReportEntry.Kind.CombinedStatesReport => "combined_states_report",
      ReportEntry.Kind.DrawingDataReport => "drawing_data_report",
      ReportEntry.Kind.RelationsReport => "relations_report",
      ReportEntry.Kind.UniversalReport => "universal_report",
      ReportEntry.Kind.MaterialsReport => "materials_report",
      ReportEntry.Kind.DependenciesReport => "dependencies_report",
      ReportEntry.Kind.FeaturesReport => "features_report",
      ReportEntry.Kind.LayersReport => "layers_report",
      ReportEntry.Kind.FamilyTableReport => "family_table_report",
      ReportEntry.Kind.ProProgramReport => "pro_program_report",
      ReportEntry.Kind.MockReport => "mock_report",
      ReportEntry.Kind.BomBalloonReport => "bom_balloon_report",
      ReportEntry.Kind.GeometryPropertiesReport => "geometry_properties_report",
      ReportEntry.Kind.DimensionsReport => "dimensions_report",
      ReportEntry.Kind.FeaturePositionsReport => "feature_positions_report",
      ReportEntry.Kind.DrawingTablesReport => "drawing_tables_report",
      ReportEntry.Kind.AnnotationsReport => "annotations_report",
      ReportEntry.Kind.DrawingFormatsReport => "drawing_formats_report",
      _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null)
    };
  }

  /// <summary>
  /// Pluralizes the base name, so DimensionsReport gives "dimensions_reports".
  /// </summary>
  public static string SqlTableName(this ReportEntry.Kind kind) {
    return kind.SqlTypeName() + "s";
  }

  /// <summary>
  /// Appends a suffix to the base name, so LayersReport gives "layers_report_entries".
  /// </summary>
  public static string SqlReportEntriesViewName(this ReportEntry.Kind kind) {
    return kind.SqlTypeName() + "_entries";
  }
  
  /// <summary>
  /// Prefixes rather than suffixes the base name, so MaterialsReport gives
  /// "model_latest_materials_report".
  /// </summary>
  public static string SqlModelItemsViewName(this ReportEntry.Kind kind) {
    return "model_latest_" + kind.SqlTypeName();
  }
}

/// <summary>
/// Base of all report records; each subclass fixes ReportKind and reads its own JSON keys after the
/// base constructor has read the shared ones.
/// </summary>
public abstract class ReportEntry {
  public abstract Kind ReportKind { get; }

  /// <summary>
  /// Builds an entry from values already in hand, with no JSON checks.
  /// </summary>
  protected ReportEntry(string fileName, DateTime timestamp, string reportDefinition, string modelFile,
    string actionID) {
    this.FileName = fileName;
    this.Timestamp = timestamp;
    this.ReportDefinition = reportDefinition;
    this.ModelFile = modelFile;
    this.ActionID = actionID;
  }

  /// <summary>
  /// A missing shared key or a wrong type throws InvalidJsonException before the subclass
  /// constructor body runs, so no half-built entry is returned.
  /// </summary>
  protected ReportEntry(JsonElement fromJson) {
    this.FileName = ExpectStringValue(fromJson, "Output");
    this.ReportDefinition = ExpectStringValue(fromJson, "ReportName");
    this.ModelFile = ExpectStringValue(fromJson, "ModelFile");
    this.ActionID = ExpectStringValue(fromJson, "ID");
    this.Timestamp = ExpectTimestampValue(fromJson, "Timestamp");
  }

  protected static string ExpectStringValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.String).GetString()!;
  }

  /// <summary>
  /// Accepts a bare string as a one-element list, so "a" and ["a"] both give ["a"]. An empty array
  /// gives an empty list, and a single non-string item rejects the whole value.
  /// </summary>
  protected static IList<string> ExpectStringListValue(JsonElement jsonObject, string jsonKey) {
    JsonElement element = AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Array,
      JsonValueKind.String);
    if (element.ValueKind == JsonValueKind.String) {
      return [element.GetString()!];
    }
    var ret = new List<string>(element.GetArrayLength());
    foreach (JsonElement it in element.EnumerateArray()) {
      if (it.ValueKind != JsonValueKind.String) {
        throw new InvalidJsonException(
          $"Expected \"{jsonKey}\" to be a list of {JsonValueKind.String} values, got a {it.ValueKind}");
      }

      ret.Add(it.GetString()!);
    }

    return ret;
  }

  /// <summary>
  /// Follows the same scalar-or-array rule as ExpectStringListValue: 2.5 gives [2.5], while [1,
  /// "x"] throws at the second item.
  /// </summary>
  protected static IList<double> ExpectDoubleListValue(JsonElement jsonObject, string jsonKey) {
    JsonElement element = AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Array, JsonValueKind.Number);
    if (element.ValueKind == JsonValueKind.Number) {
      return [element.GetDouble()];
    }
    var ret = new List<double>(element.GetArrayLength());
    foreach (JsonElement it in element.EnumerateArray()) {
      if (it.ValueKind != JsonValueKind.Number) {
        throw new InvalidJsonException(
          $"Expected \"{jsonKey}\" to be a list of {JsonValueKind.Number} values, got a {it.ValueKind}");
      }

      ret.Add(it.GetDouble());
    }

    return ret;
  }

  /// <summary>
  /// Unlike the list readers, this does not promote a bare number; the value must be an array of
  /// arrays. Rows are not checked for equal length, so [[1,2],[3]] reads as a row of two values and
  /// a row of one, and [] gives an empty matrix.
  /// </summary>
  protected static IList<IList<double>> ExpectMatrixValue(JsonElement jsonObject, string jsonKey) {
    JsonElement element = AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Array);
    var ret = new List<IList<double>>(element.GetArrayLength());
    foreach (JsonElement row in element.EnumerateArray()) {
      if (row.ValueKind != JsonValueKind.Array) {
        throw new InvalidJsonException(
          $"Expected \"{jsonKey}\" to be a list of {JsonValueKind.Array} values, got a {row.ValueKind}");
      }

      ret.Add(new List<double>(row.GetArrayLength()));
      foreach (JsonElement it in row.EnumerateArray()) {
        // Strings, nulls and nested arrays inside a row, on which TryGetDouble would throw, end
        // in the exception below, as do numbers that fit no double.
        if (it.ValueKind == JsonValueKind.Number && it.TryGetDouble(out var val)) {
          // ret[^1] is the row added just before this inner loop.
          ret[^1].Add(val);
        } else {
          throw new InvalidJsonException(
            $"Expected Matrix to be a list of {JsonValueKind.Number} values, got a {it.ValueKind}");
        }
      }
    }

    return ret;
  }

  /// <summary>
  /// A bare true or false becomes a one-element list; a null or string item throws.
  /// </summary>
  protected static IList<bool> ExpectBoolListValue(JsonElement jsonObject, string jsonKey) {
    JsonElement element = AssertKeyTypeOrThrow(jsonObject, jsonKey,
      JsonValueKind.Array,
      JsonValueKind.True,
      JsonValueKind.False);
    if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False) {
      return [element.GetBoolean()];
    }
    
    var ret = new List<bool>(element.GetArrayLength());
    foreach (JsonElement it in element.EnumerateArray()) {
      if (it.ValueKind != JsonValueKind.True && it.ValueKind != JsonValueKind.False) {
        throw new InvalidJsonException(
          $"Expected \"{jsonKey}\" to be a list of {JsonValueKind.True}/{JsonValueKind.False} values, got a {it.ValueKind}");
      }

      ret.Add(it.GetBoolean());
    }

    return ret;
  }

  /// <summary>
  /// Items are checked only for kind, so -1 or 1.5 pass the kind check and then make GetUInt32
  /// throw FormatException, not InvalidJsonException.
  /// </summary>
  protected static IList<uint> ExpectUIntListValue(JsonElement jsonObject, string jsonKey) {
    JsonElement element = AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Array, JsonValueKind.Number);
    if (element.ValueKind == JsonValueKind.Number) {
      return [element.GetUInt32()];
    }
    var ret = new List<uint>(element.GetArrayLength());
    foreach (JsonElement it in element.EnumerateArray()) {
      if (it.ValueKind != JsonValueKind.Number) {
        throw new InvalidJsonException(
          $"Expected \"{jsonKey}\" to be a list of {JsonValueKind.Number} values, got a {it.ValueKind}");
      }

      ret.Add(it.GetUInt32());
    }

    return ret;
  }
  
  protected static bool ExpectBoolValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.True, JsonValueKind.False).GetBoolean();
  }
  
  /// <summary>
  /// The scalar readers share one rule: the kind check passes any number, and a value that does not
  /// fit the target type, such as 3.5 for an int, throws FormatException from the getter.
  /// </summary>
  protected static int ExpectIntValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Number).GetInt32();
  }

  protected static uint ExpectUIntValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Number).GetUInt32();
  }

  protected static long ExpectLongValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Number).GetInt64();
  }
  
  protected static double ExpectDoubleValue(JsonElement jsonObject, string jsonKey) {
    return AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Number).GetDouble();
  }

  /// <summary>
  /// Only an absent key gives null. A key present with a JSON null still goes to ExpectIntValue and
  /// throws, and the same holds for every MaybeExpect method below.
  /// </summary>
  protected static int? MaybeExpectIntValue(JsonElement jsonObject, string jsonKey) {
    // The property scan decides presence; the typed read then looks the key up again through
    // AssertKeyTypeOrThrow.
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectIntValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static uint? MaybeExpectUIntValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectUIntValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static double? MaybeExpectDoubleValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectDoubleValue(jsonObject, jsonKey);
    }

    return null;
  }
  
  protected static long? MaybeExpectLongValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectLongValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static string? MaybeExpectStringValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectStringValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static IList<string>? MaybeExpectStringListValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectStringListValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static IList<double>? MaybeExpectDoubleListValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectDoubleListValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static IList<IList<double>>? MaybeExpectMatrixValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectMatrixValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static IList<bool>? MaybeExpectBoolListValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectBoolListValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static IList<uint>? MaybeExpectUIntListValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectUIntListValue(jsonObject, jsonKey);
    }

    return null;
  }

  protected static bool? MaybeExpectBoolValue(JsonElement jsonObject, string jsonKey) {
    if (jsonObject.EnumerateObject().Any(v => v.NameEquals(jsonKey))) {
      return ExpectBoolValue(jsonObject, jsonKey);
    }

    return null;
  }


  /// <summary>
  /// Reads the number as milliseconds since the Unix epoch, so 1500 gives 1.5 seconds past it. The
  /// DateTime comes from a zero offset, so it holds UTC time with Kind Unspecified, and a
  /// fractional number makes GetInt64 throw FormatException.
  /// </summary>
  protected static DateTime ExpectTimestampValue(JsonElement jsonObject, string jsonKey) {
    JsonElement timestampElement = AssertKeyTypeOrThrow(jsonObject, jsonKey, JsonValueKind.Number);
    var timestamp = timestampElement.GetInt64();
    return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).DateTime;
  }

  /// <summary>
  /// Serves as the common gate for every reader: it looks the key up and accepts the value only if
  /// its kind is one of those listed, for example Array or String for string lists.
  /// </summary>
  private static JsonElement AssertKeyTypeOrThrow(JsonElement jsonObject, string jsonKey,
    params JsonValueKind[] kind) {
    JsonElement ret;
    try {
      ret = jsonObject.GetProperty(jsonKey);
    } catch (KeyNotFoundException ex) {
      throw new InvalidJsonException($"Could not find expected key \"{jsonKey}\" in JSON Object!\n{ex}");
    }

    // True when the value's kind matches none of the allowed kinds; the message joins them, for
    // example "Array/Number".
    if (kind.All(k => k != ret.ValueKind)) {
      throw new InvalidJsonException(
        $"Expected \"{jsonKey}\" to be a {string.Join("/", kind)} value, got a {ret.ValueKind}");
    }

    return ret;
  }

  public string FileName { get; }

  /// <summary>
  /// The private init lets the nested MockReportEntry replace this after the base constructor has
  /// run; outside code can only read it.
  /// </summary>
  public DateTime Timestamp { get; private init; }

  public string ReportDefinition { get; }

  /// <summary>
  /// Like Timestamp, MockReportEntry sets this once more when its JSON has the key.
  /// </summary>
  public string ModelFile { get; private init; }

  public string ActionID { get; }

  /// <summary>
  /// Test entry whose fixed constructor values are partly replaced from JSON: MockID and Timestamp
  /// are required, ModelFile is optional, and the other base fields keep their fixed values.
  /// </summary>
  public sealed class MockReportEntry : ReportEntry {
    public const string FILENAME = @"C:\Users\jdoe\Documents\mock.csv";

    /// <summary>
    /// The DateTime.Now passed here is always overwritten by the Timestamp read below.
    /// </summary>
    public MockReportEntry(JsonElement fromJson) : base(FILENAME, DateTime.Now, "MockDefinition", "mock.asm",
      "xyz") {
      MockId = ExpectIntValue(fromJson, "MockID");
      Timestamp = ExpectTimestampValue(fromJson, "Timestamp");
      // Without a ModelFile key, the fixed "mock.asm" stays.
      if (MaybeExpectStringValue(fromJson, "ModelFile") is string val) {
        ModelFile = val;
      }
    }

    public override Kind ReportKind => Kind.MockReport;
    public int MockId { get; }
  }

  /// <summary>
  /// Each member needs a matching arm in SqlTypeName, or every SQL name for it throws.
  /// </summary>
  public enum Kind {
    ParameterReport,
    ModelDataReport,
    CombinedStatesReport,
    DrawingDataReport,
    RelationsReport,
    UniversalReport,
    MaterialsReport,
    DependenciesReport,
    FeaturesReport,
    LayersReport,
    FamilyTableReport,
    ProProgramReport,
    MockReport,
    BomBalloonReport,
    GeometryPropertiesReport,
    DimensionsReport,
    FeaturePositionsReport,
    DrawingTablesReport,
    AnnotationsReport,
    DrawingFormatsReport
  }
}
