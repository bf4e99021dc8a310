/*
 * Reads earlier report content from a stream, appends ReportEntry items and writes the result to
 * another stream.
 */
using System.Collections.Generic;
using System.IO;

namespace ReportUtil.Formats {
    public interface IMemoryReportFormat {
        void LoadFromPreviousFile(Stream inStream);
        void SaveToFile(Stream outStream);
        void AppendReportEntries(IEnumerable<Reports.ReportEntry> entries);
    }
}
