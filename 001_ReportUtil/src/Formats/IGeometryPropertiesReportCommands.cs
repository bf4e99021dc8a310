/*
 * Declares seven SqliteCommand builders keyed by an integer id. Only the item index is an int.
 * Mass, volume, gravity centre, boundary box, surface area and inertia are all passed as strings.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IGeometryPropertiesReportCommands {
        SqliteCommand ReportGeometryPropertiesItemIndexCommand(int id, int value);

        /// <summary>
        /// These physical quantities arrive already formatted as text, so an implementer gets no
        /// numeric type to check.
        /// </summary>
        SqliteCommand ReportGeometryPropertiesMassCommand(int id, string value);

        SqliteCommand ReportGeometryPropertiesVolumeCommand(int id, string value);

        SqliteCommand ReportGeometryPropertiesGravityCenterCommand(int id, string value);

        SqliteCommand ReportGeometryPropertiesBoundaryBoxCommand(int id, string value);

        SqliteCommand ReportGeometryPropertiesSurfaceAreaCommand(int id, string value);

        SqliteCommand ReportGeometryPropertiesInertiaCommand(int id, string value);

    }
}
