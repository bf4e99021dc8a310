/*
 * Declares seven SqliteCommand builders that each take a parameter id and a parameter name plus
 * one value. Every value is a string except the designated flag, which is a bool. Each parameter
 * is therefore identified by both its id and its name.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IParameterReportCommands {
        SqliteCommand ReportParameterValueCommand(int paramId, string paramName, string paramValue);
        SqliteCommand ReportParameterTypeCommand(int paramId, string paramName, string paramType);
        /// <summary>
        /// This is the only bool value among the parameter builders.
        /// </summary>
        SqliteCommand ReportParameterDesignatedCommand(int paramId, string paramName, bool designated);
        SqliteCommand ReportParameterDescriptionCommand(int paramId, string paramName, string paramDescr);
        SqliteCommand ReportParameterRelationdrivenCommand(int paramId, string paramName, string paramRelationKind);
        SqliteCommand ReportParameterRestrictedCommand(int paramId, string paramName, string paramRestriction);
        SqliteCommand ReportParameterUnitCommand(int paramId, string paramName, string paramUnit);
    }
}
