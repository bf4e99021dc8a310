// Stand-in for the WiX Burn engine's managed bootstrapper-application API: the enums its callers use.
namespace WixToolset.BootstrapperApplicationApi
{
    public enum LaunchAction { Unknown, Uninstall, Install }

    public enum Display { Unknown, Embedded, None, Passive, Full }

    public enum ActionState { None, Uninstall, Install, Modify, Repair, MinorUpgrade }

    public enum BOOTSTRAPPER_MSI_FILE_VERSIONING { Missing, Older, Equal, All }

    public enum BURN_MSI_PROPERTY { None, Install }

    public enum BOOTSTRAPPER_APPLYCOMPLETE_ACTION { None }

    public enum InstallMessage { ActionStart, ActionData }

    public enum Result { None, Ok, Cancel, Abort, Retry, Ignore, Yes, No }

    public enum LogLevel { Standard, Error }
}
