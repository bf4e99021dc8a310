/*
 * Declares two SqliteCommand builders that each take a material id and a string, one for a
 * material name and one for the current material.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IMaterialReportCommands {
        SqliteCommand ReportMaterialNameCommand(int materialId, string materialName);
        SqliteCommand ReportCurrentMaterialCommand(int materialId, string curmatName);
    }
}
