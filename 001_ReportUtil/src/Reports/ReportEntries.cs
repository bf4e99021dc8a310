/*
 * Loads arrays of report records from JSON streams or files and keeps the resulting typed entries
 * grouped by the file name that each entry reports. ReadFromJsons checks each path and calls the
 * FileInfo overload, which opens a stream and passes it to the Stream overload. That overload
 * checks the shape, picks an entry class from the Kind text and files the entry. State builds up
 * across calls and is never cleared, so reading the same file twice stores its entries twice.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

using FilesReports = Dictionary<string /* FileName */, LinkedList<ReportEntry>>;

public class ReportEntries
{
    /// <summary>
    /// Each list holds its newest entry first, since entries are added at the front.
    /// </summary>
    private readonly FilesReports _reportEntries= new();

    public Dictionary<string, LinkedList<ReportEntry>>.KeyCollection AllFileNames => _reportEntries.Keys;
    
    /// <summary>
    /// When the file name is absent, a new empty list is returned and not stored, so adding to it
    /// does not change this collection.
    /// </summary>
    public LinkedList<ReportEntry> GetReportEntriesFor(string fileName) => _reportEntries.GetValueOrDefault(fileName, new LinkedList<ReportEntry>());

    public void ReadFromJson(Stream jsonFile)
    {
        // The document is disposed when the method ends, so entries must read their values from
        // its elements before then; the entry classes here do so in their property initializers.
        using var rootJsonDoc = JsonDocument.Parse(jsonFile);

        var rootElement = rootJsonDoc.RootElement;
        if (rootElement.ValueKind != JsonValueKind.Array)
        {
            throw new InvalidJsonException(
                $"Expected a JSON Array as Root Element, got a {rootElement.ValueKind}");
        }

        foreach (var reportEntryJson in rootElement.EnumerateArray())
        {
            if (reportEntryJson.ValueKind != JsonValueKind.Object)
            {
                throw new InvalidJsonException(
                    $"Expected a JSON Object as child of the root array, got a {reportEntryJson.ValueKind}");
            }

            JsonElement kindJson;
            try
            {
                // GetProperty throws KeyNotFoundException for a missing key; it is rewrapped as
                // InvalidJsonException like the other shape errors below.
                kindJson = reportEntryJson.GetProperty("Kind");
            }
            catch (KeyNotFoundException e)
            {
                throw new InvalidJsonException("Missing Key: Kind", e);
            }

            if (kindJson.ValueKind != JsonValueKind.String)
            {
                throw new InvalidJsonException(
                    $"Expected the Kind to be a valid string, got a {kindJson.ValueKind}");
            }

            // The match is on exact, case-sensitive text, so an unlisted or differently cased Kind
            // throws; entries already added from earlier elements of the same array stay stored.
            ReportEntry reportEntry = kindJson.GetString() switch
            {
                "ParameterReport" => new ParameterReportEntry(reportEntryJson),
                "ModelDataReport" => new ModelDataReportEntry(reportEntryJson),
                "DrawingDataReport" => new DrawingDataReportEntry(reportEntryJson),
                "RelationsReport" => new RelationsReportEntry(reportEntryJson),
                "UniversalReport" => new UniversalReportEntry(reportEntryJson),
                "MockReport" => new ReportEntry.MockReportEntry(reportEntryJson),
                "MaterialsReport" => new MaterialsReportEntry(reportEntryJson),
                "DependenciesReport" => new DependenciesReportEntry(reportEntryJson),
                "FeaturesReport" => new FeaturesReportEntry(reportEntryJson),
                "LayersReport" => new LayersReportEntry(reportEntryJson),
                "GeometryPropertiesReport" => new GeometryPropertiesEntry(reportEntryJson),
                "FamilyTableReport" => new FamilyTableReportEntry(reportEntryJson),
                "CombinedStatesReport" => new CombinedStatesReportEntry(reportEntryJson),
                "BomBalloonsReport" => new ReportBomBalloonsEntry(reportEntryJson),
                "ProProgramReport" => new ProProgramReportEntry(reportEntryJson),
                "DimensionsReport" => new DimensionsReportEntry(reportEntryJson),
                "FeaturePositionsReport" => new FeaturePositionsReportEntry(reportEntryJson),
                "DrawingTablesReport" => new DrawingTablesReportEntry(reportEntryJson),
                "AnnotationsReport" => new AnnotationsReportEntry(reportEntryJson),
                "DrawingFormatsReport" => new DrawingFormatsReportEntry(reportEntryJson),
                _ => throw new InvalidJsonException("Unknown Report Kind: " + kindJson.GetString()),
            };

            // Grouping uses the FileName that the base entry provides; with records A then B for
            // one file, the list ends up as B, A.
            if (!_reportEntries.TryGetValue(reportEntry.FileName, out var reportEntriesForFile))
            {
                _reportEntries.Add(reportEntry.FileName, new());
                _reportEntries[reportEntry.FileName].AddFirst(reportEntry);
            }
            else
            {
                reportEntriesForFile.AddFirst(reportEntry);
            }
        }
    }

    public void ReadFromJson(FileInfo jsonFilePath)
    {
        using var fs = File.OpenRead(jsonFilePath.FullName);
        ReadFromJson(fs);
    }

    public void ReadFromJsons(IList<string> files)
    {
        foreach (var file in files)
        {
            // Files are read in list order; an exception on one file leaves the files before it
            // loaded.
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Internal Error - The report file was downloaded, but did not exist!", file);
            }

            ReadFromJson(new FileInfo(file));
        }
    }
}
