/*
 * Gathers facts about the running process and assembly for the console program, and on Windows it
 * also sets the console window's icon. SetConsoleIcon loads an embedded icon resource and passes
 * it to SetWindowIcon. SetWindowIcon sends WM_SETICON twice through user32, once for the small
 * icon slot and once for the big one. GetExecutablePath asks kernel32 for the module path on
 * Windows and reads the process main module elsewhere. GetAssemblyVersion reads the product
 * version from that file. The other getters read attributes of the executing assembly and return a
 * placeholder string when a value is missing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ReportUtil
{
    /// <summary>
    /// ConsoleApplicationHelper provides utilities for icon setting and more for console applications
    /// See: https://social.msdn.microsoft.com/Forums/vstudio/en-US/c4a8575d-f3bf-4b30-b4cc-36d276016af5/how-to-set-an-icon-on-a-console-application-with-c?forum=csharpgeneral
    /// See: https://stackoverflow.com/a/7466897
    /// </summary>
    internal static class ConsoleApplicationHelper
    {
        #region Windows API definitions

        /// <summary>
        /// Define set icon request
        /// </summary>
        private const int WM_SETICON = 0x0080;
        /// <summary>
        /// Define const for ICON_BIG
        /// </summary>
        private const int ICON_BIG = 1;
        /// <summary>
        /// Define const for ICON_SMALL
        /// </summary> 
        private const int ICON_SMALL = 0;

        /// <summary>
        /// Set the console icon
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="msg">Message to send</param>
        /// <param name="wParam">Param of the message (e.g. ICON_BIG)</param>
        /// <param name="lParam">Windows Icon</param>
        /// <returns>API result (0 if successful)</returns>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
                        IntPtr hWnd, 
                        int msg, 
                        int wParam, 
                        IntPtr lParam);

        /// <summary>
        /// Maximum length for paths
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// Gets the path of a given windows module
        /// </summary>
        /// <param name="hModule">Module to get the path from</param>
        /// <param name="lpFilename">String buffer to receive the string to</param>
        /// <param name="nSize">Size of the buffer / maximum size of the string</param>
        /// <returns>API result (0 if unsuccessful)</returns>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName")]
        private static extern uint GetModuleFileName(
                        IntPtr hModule,
                        StringBuilder lpFilename, 
                        int nSize);

        #endregion

        /// <summary>
        /// The icon set on the console window; it is kept for the process lifetime, since the
        /// window goes on using its native handle
        /// </summary>
        private static Icon? _consoleIcon;

        /// <summary>
        /// Sets an icon to a window (used for setting console (=Windows) icon)
        /// </summary>
        /// <param name="icon">Icon to set</param>
        private static void SetWindowIcon(Icon icon)
        {
            // The handle is read once and used for both messages, so the small and big icons are
            // sent to the same window.
            var consoleWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            // WM_SETICON with wParam ICON_SMALL (0) replaces the small icon, and lParam carries
            // the icon's native handle.
            ConsoleApplicationHelper.SendMessage(
                consoleWindowHandle,
                ConsoleApplicationHelper.WM_SETICON,
                ConsoleApplicationHelper.ICON_SMALL,
                icon.Handle
            );
            // The same message again with ICON_BIG (1), so the larger icon slot is set as well as
            // the small one.
            ConsoleApplicationHelper.SendMessage(
                consoleWindowHandle,
                ConsoleApplicationHelper.WM_SETICON,
                ConsoleApplicationHelper.ICON_BIG,
                icon.Handle
            );                
        }

        /// <summary>
        /// Sets the console icon (only works under Windows)
        /// </summary>
        /// <param name="resourceKey">Resource key of the icon to be set as a console icon</param>
        public static void SetConsoleIcon(string resourceKey)
        {
            // Only Windows NT-family platforms get an icon; on any other platform the method does
            // nothing, so callers need no platform check of their own.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The key must match the embedded resource's manifest name exactly, which is the
                // namespace-qualified file name. A missing resource gives a null stream and the
                // NotSupportedException below, which the caller has to handle. The stream is
                // disposed when the call returns; the Icon is kept in _consoleIcon.
                using (Stream? iconStream = assembly.GetManifestResourceStream(resourceKey))
                    if (iconStream == null)
                        throw new NotSupportedException("Resource not found: " + resourceKey + " - Please build the project in ReleaseStandalone mode");
                    else
                        SetWindowIcon(_consoleIcon = new Icon(iconStream));
            }
        }

        /// <summary>
        /// Gets the path to the executable of this process
        /// </summary>
        /// <returns>Executable path</returns>
        public static string GetExecutablePath()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // The buffer capacity and the nSize argument use the same constant, because the
                // API writes at most nSize characters into the buffer.
                var sb = new StringBuilder(MAX_PATH);
                // Passing IntPtr.Zero as the module handle asks for the path of the executable
                // that started the process, not the path of a loaded DLL.
                GetModuleFileName(IntPtr.Zero, sb, MAX_PATH);
                return sb.ToString();
            }
            else
            {
                // MainModule can be null; in that case the method returns the placeholder "NULL"
                // instead of throwing.
                return System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName??"NULL";
            }
        }

        /// <summary>
        /// Gets the file version of the executed assembly
        /// </summary>
        /// <returns>File version of executed assembly</returns>
        public static string GetAssemblyVersion()
        {
            // The version comes from the version resource of the running executable file found by
            // GetExecutablePath; if that file has no product version, the result is "?".
            return FileVersionInfo.GetVersionInfo(GetExecutablePath()).ProductVersion??"?";
        }

        /// <summary>
        /// Gets the assembly copyright as defined in the .csproj
        /// </summary>
        /// <returns>Assembly copyright taken from the assembly info</returns>
        public static string GetAssemblyCopyright()
        {
            // Returns "?" when the executing assembly carries no AssemblyCopyrightAttribute, and
            // the description getter below does the same for its attribute.
            return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright??"?";
        }


        /// <summary>
        /// Gets the assembly description as defined in the .csproj
        /// </summary>
        /// <returns>Assembly description taken from the assembly info</returns>
        public static string GetAssemblyDescription()
        { 
            return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description??"?";
        }

        /// <summary>
        /// Gets the assembly short name as defined in the .csproj
        /// </summary>
        /// <returns>Assembly name taken from the assembly info</returns>
        public static string GetAssemblyName()
        {
            // GetName().Name is the simple assembly name, without version, culture or key.
            return Assembly.GetExecutingAssembly().GetName().Name??"NULL";
        }
    }
}
