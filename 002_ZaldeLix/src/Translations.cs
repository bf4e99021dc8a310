/*
 * Holds every user-visible string of the setup UI as a static two-level table that maps a language
 * code to a map of translation key to text. I18NConverter reads it for lookups and falls back to
 * the "en" table. ComboboxLanguageTitleConverter shows each entry by its "language_name".
 */
using System;
using System.Collections.Generic;
using ZaldeLix.Pages;

namespace ZaldeLix
{
    /// <summary>
    /// Serves only as a holder for the static table and has no instance members.
    /// </summary>
    public class Translations
    {
        /// <summary>
        /// Each initializer calls Add, so a duplicate key in any table throws during type
        /// initialization and makes every later access to Translations throw. Each table needs
        /// "language_name". Keys missing from another language fall back to "en", so new keys go
        /// into "en" first. An underscore marks the WPF access key, so "_Next Step" responds to
        /// Alt+N. Texts with {n} are composite format strings, and a translation may reorder
        /// placeholders but must keep their indices. {0:X8} prints eight uppercase hex digits, so 5
        /// becomes 0x00000005.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> I18Ns = new Dictionary<string, Dictionary<string, string>>()
        {
            { "en", new Dictionary<string, string>(/*Language: English*/)
                {
                    { "language_name", "English" },

                    // commmon localization keys
                    { "sidebar_step", "Step" },
                    { "setup_title", "Setup" },
                    { "cancel_title", "Cancel Setup?" },
                    { "cancel_question", "Are you sure you want to cancel the setup program?" },
                    { "page_loading", "Loading" },

                    // Button texts
                    { "button_back", "_Previous Step" },
                    { "button_next", "_Next Step" },
                    { "button_cancel", "_Cancel" },
                    { "button_install", "_Install" },
                    { "button_uninstall", "Un_install" },
                    { "button_finish", "_Finish" },

                    // Loading text in left sidebar
                    { "setup_loadingtitle", "Loading Setup" },
                    { "setup_status", "Status" },

                    { "error_dialog_header", "Error" },
                    { "error_unrecoverable_in_planning_phase", "Unrecoverable Error occurred in Planning Phase (Code 0x{0:X8})" },

                    // Pages
                    { "page_languageselection", "Language" },
                    { "languageselection_title", "Language Selection" },
                    { "languageselection_please", "Please select a language for the setup" },

                    { "page_targetdirectory", "Destination" },
                    { "page_targetdirectory_browse", "Browse..." },
                    { "page_targetdirectory_browseheading", "Please select the directory where you would like {0} to be installed" },
                    { "page_targetdirectory_title", "Choose Destination Directory" },

                    { "page_uninstall", "Uninstall" },
                    { "page_uninstall_title", "Ready to uninstall" },
                    { "page_uninstall_uninstalling_title", "Uninstalling" },
                    { "page_uninstall_uninstalled_title", "Uninstall finished." },
                    { "page_uninstall_query", "Are you sure you want to uninstall {0}?" },

                    { "page_startinstallation", "Installation" },
                    { "page_startinstallation_query", "Would you like to start installing {0}?" },
                    { "page_startinstallation_title", "Ready to Install" },
                    { "page_startinstallation_installing_title", "Installing..." },
                    { "page_startinstallation_installed_title", "Setup Finished." },

                    { "page_startmenufolder", "Start Menu" },
                    { "page_startmenufolder_title", "Start Menu Folder" },
                    { "page_startmenufolder_type", "Please choose a name for the program group that will be created for the start menu shortcut of {0}" },

                    { "page_license", "License Agreement" },
                    { "page_license_acceptbox", "I _accept the license agreement" },

                    { "page_licensing", "Licensing" },
                    { "page_licensing_title", "Licensing options" },
                    { "page_licensing_info", "Please set the licensing options for {0}" },
                    { "page_licensing_server_title", "Licensing Server" },
                    { "page_licensing_server_description", "Please enter a valid FlexNet license server address in the form \"port@server\". You may enter multiple servers by separating them using a comma." },
                    { "page_licensing_license_title", "License" },
                    { "page_licensing_license_description", "Choose a licensing option to license {0}. The chosen license must exist on the license server." },

                    { "page_finish", "Finish Setup" },
                    { "page_finish_title", "Finish Setup" },
                    { "page_finish_text", "Setup has been completed." },

                    // dont translate format specifier {0}, {1}, {2}, {3}, etc.

                    { "event_fmt_OnDetectBegin", "Initializing Setup (Cache: {0}), type {1} including {2} packages" },
                    { "event_fmt_OnDetectRelatedMsiPackage", "Detected MSI Package {0} ({1})" },
                    { "event_fmt_OnDetectRelatedBundle", "Found bootstrapperApplication {0} (cached: {1}), relation: {2}" },
                    { "event_fmt_OnDetectPackageBegin", "Detecting Package {0}..." },
                    { "event_fmt_OnDetectPackageComplete", "Detected Package {0} ({1})" },
                    { "event_fmt_OnDetectComplete", "Initialization completed with status 0x{0:X8} and command Action {1}, Resume {2}, Display {3}." },
                    { "event_fmt_OnDetectUninstallFromArp", "Detected Request to uninstall from Add/Remove Programs Control Panel." },
                    { "event_fmt_OnDetectError", "An unrecoverable error occurred." },

                    { "event_fmt_OnApplyBegin", "Started Apply-Phase ({0} phases)" },
                    { "event_fmt_OnApplyComplete", "Finished Apply-Phase with restart status {0} and status 0x{1:X8}" },
                    { "event_fmt_OnApplyDowngrade", "Error: Downgrade not allowed (Status 0x{0:X8})" },

                    { "event_fmt_OnExecuteBegin", "The installation process of {0} packages has started." },
                    { "event_fmt_OnExecuteComplete", "The installation process has finished (Status 0x{0:X8})" },
                    { "event_fmt_OnExecuteFilesInUse", "The package {0} ({1}) reported the following files already in use:\n{2}" },
                    { "event_fmt_OnExecuteMsiMessage", "The MSI file for package {2} was executed ({0}) with message: {1}. UIHint: {3}. Data:\n{4}" },
                    { "event_fmt_OnExecutePackageBegin", "Beginning to install package {0} (Action {1}). External UI handler disabled: {2}, ShouldExecute: {3}, UI level {4}." },
                    { "event_fmt_OnExecutePackageComplete", "Finished installing packet {0} (Action {1}, Restart {2}). Recommendation {3}." },
                    { "event_fmt_OnExecutePatchTarget", "Patching packet {0} (product code {1})." },
                    { "event_fmt_OnExecuteProcessCancel", "Cancelled process {2} from package {0} (Action {1}, Recommendation {3})." },
                    { "event_fmt_OnSystemRestorePointBegin", "Creating System Restore Point." },
                    { "event_fmt_OnSystemRestorePointComplete", "System restore point created (Status 0x{0:X8})." },

                    { "event_fmt_OnCacheComplete", "Finished caching phase (Status 0x{0:X8})." },
                    { "event_fmt_OnCacheAcquireBegin", "Reading packet from cache path: {0}." },
                    { "event_fmt_OnCacheAcquireComplete", "Packet {0} was read from cache with payload {1}." },
                    { "event_fmt_OnCacheContainerOrPayloadVerifyBegin", "Verifying cached packet {0} (payload {1})." },
                    { "event_fmt_OnCacheContainerOrPayloadVerifyComplete", "Finished verifying packet {0} with status 0x{2:X8} (payload {1})." },
                    { "event_fmt_OnCacheVerifyBegin", "Starting to verify cached package {0} with payload {1}." },
                    { "event_fmt_OnCacheVerifyComplete", "Finished verifying package {0} in cache with payload {1} - status 0x{2:X8}." },
                    { "event_fmt_OnCacheBegin", "Started cache phase." },
                    { "event_fmt_OnCachePackageBegin", "Started caching package {2} with {0} payloads ({1} bytes), Vital: {3}." },
                    { "event_fmt_OnCachePackageComplete", "Finished caching package {0}." },

                    { "event_fmt_OnOnPlanBegin", "Started Planning of {0} packages." },
                    { "event_fmt_OnOnPlanComplete", "Finished Planning with status 0x{0:X8}, Window Handle 0x{1:X8}." },
                    { "event_fmt_OnOnPlanMsiFeature", "MSI feature {1} in package {0} was planned with state {3} (recommended: {2})." },
                    { "event_fmt_OnOnPlanMsiPackage", "Package {0} has been planned with action {1} (MSI: {2}), versioning {4} (recommended {5}), ShouldExecute {6}, UI Level {7}, DisableExternalUIHandler {3}." },

                    { "event_fmt_OnError", "An error ({2}) occurred: {0}, code 0x{1:X8}. Package: {3}" },                                

                    { "info_fmt_OnExecutePackageBegin_None", "Skipping installation of package {0}..." },
                    { "info_fmt_OnExecutePackageBegin_Uninstall", "Uninstalling package {0}. This might take a while..." },
                    { "info_fmt_OnExecutePackageBegin_Install", "Installing package {0}..." },
                    { "info_fmt_OnExecutePackageBegin_Modify", "Reconfiguring package {0}..." },
                    { "info_fmt_OnExecutePackageBegin_Repair", "Repairing package {0}..." },
                    { "info_fmt_OnExecutePackageBegin_MinorUpgrade", "Updating package {0}..." },
                    { "info_fmt_OnExecutePackageComplete_success", "Package {0} has been processed successfully." },
                    { "info_fmt_OnExecutePackageComplete_success_reboot_initiated", "Package {0} has been processed successfully. A system reboot has been initiated." },
                    { "info_fmt_OnExecutePackageComplete_success_reboot_required", "Package {0} has been processed successfully. A system reboot is required to finish the setup." },
                    { "info_fmt_OnExecutePackageComplete_failure", "There was an error processing package {0} (code 0x{1:X8}). Message: {2}" },
                    { "info_fmt_OnExecutePackageComplete_already_running", "Another setup is already running on this machine! Cannot install package {0} before the other setup has been finished. Please finish the other setup or restart your machine in order to run this setup successfully." },
                    { "info_fmt_OnAlreadyUpToDate", "All packages are already up to date, there is nothing to do." },
                    { "info_fmt_OnPlannedNone", "Did not select package {0}." },
                    { "info_fmt_OnPlannedUninstall", "Selected package {0} for uninstalling." },
                    { "info_fmt_OnPlannedInstall", "Selected package {0} for installing." },
                    { "info_fmt_OnPlannedModify", "Selected package {0} for modifying." },
                    { "info_fmt_OnPlannedRepair", "Selected package {0} for repairing." },
                    { "info_fmt_OnPlannedMinorUpgrade", "Selected package {0} for upgrading." },

                }
            },
  { "de", new Dictionary<string,string>(/*Language: German*/)
    {
        { "language_name", "Deutsch" },

        // commmon localization keys
        { "sidebar_step", "Schritt" },
        { "setup_title", "Installationsprogramm" },
        { "cancel_title", "Installationsprogramm abbrechen?" },
        { "cancel_question", "Möchten Sie das Installationsprogramm wirklich abbrechen?" },
        { "page_loading", "Initialisieren" },

        // Button texts
        { "button_back", "_Vorheriger Schritt" },
        { "button_next", "_Nächster Schritt" },
        { "button_cancel", "_Abbrechen" },
        { "button_install", "_Installieren" },
        { "button_uninstall", "De_installieren" },
        { "button_finish", "_Beenden" },

        // Loading text in left sidebar
        { "setup_loadingtitle", "Lade Setup" },
        { "setup_status", "Status" },

        { "error_dialog_header", "Fehler" },
        { "error_unrecoverable_in_planning_phase", "Ein kritischer Fehler ist in der Plan-Phase aufgetreten (Code 0x{0:X8})" },

        // Pages
        { "page_languageselection", "Sprachauswahl" },
        { "languageselection_title", "Sprachauswahl" },
        { "languageselection_please", "Bitte wählen Sie eine Sprache für die Installationsroutine" },

        { "page_targetdirectory", "Zielverzeichnis" },
        { "page_targetdirectory_browse", "Durchsuchen..." },
        { "page_targetdirectory_browseheading", "Bitte wählen Sie das Zielverzeichnis, in das {0} installiert wird" },
        { "page_targetdirectory_title", "Zielverzeichnis wählen" },

        { "page_uninstall", "Deinstallation" },
        { "page_uninstall_title", "Bereit zur Deinstallation" },
        { "page_uninstall_uninstalling_title", "Deinstalliere..." },
        { "page_uninstall_uninstalled_title", "Deinstallation abgeschlossen." },
        { "page_uninstall_query", "Möchten Sie {0} wirklich deinstallieren?" },

        { "page_startinstallation", "Installation" },
        { "page_startinstallation_query", "Möchten Sie die Installation von {0} starten?" },
        { "page_startinstallation_title", "Bereit zur Installation" },
        { "page_startinstallation_installing_title", "Installiere..." },
        { "page_startinstallation_installed_title", "Setup abgeschlossen." },

        { "page_startmenufolder", "Startmenü" },
        { "page_startmenufolder_title", "Startmenü-Verknüpfung" },
        { "page_startmenufolder_type", "Bitte wählen Sie einen Namen für die Programmgruppe, die im Startmenü für\n{0} erzeugt wird" },

        { "page_license", "Lizenzvereinbarung" },
        { "page_license_acceptbox", "Ich _akzeptiere die Lizenzvereinbarung" },

        { "page_licensing", "Lizensierung" },
        { "page_licensing_title", "Lizensierung" },
        { "page_licensing_info", "Bitte wählen Sie die Lizensierungseinstellungen und den Lizenzserver, der für die Lizensierung von {0} verwendet werden soll" },
        { "page_licensing_server_title", "Lizenzserver" },
        { "page_licensing_server_description", "Geben Sie einen gültigen Lizenzserver in der Form \"port@server\" an. Mehrere Server können mit Komma getrennt eingetragen werden." },
        { "page_licensing_license_title", "Lizenz" },
        { "page_licensing_license_description", "Wählen Sie die Lizenzart, unter der {0} lizensiert werden soll. Die gewählte Lizenz muss auf dem eingestellten Lizenzserver existieren und verfügbar sein, damit {0} gestartet werden kann." },
        
        { "page_finish", "Fertigstellen" },
        { "page_finish_title", "Installation Fertigstellen" },
        { "page_finish_text", "Die Installation wurde abgeschlossen." },

        // dont translate format specifier {0}, {1}, {2}, {3}, etc.

        { "event_fmt_OnDetectBegin", "Starte Initialisierung (Cache: {0}), Typ {1} mit {2} Paketen" },
        { "event_fmt_OnDetectRelatedMsiPackage", "MSI-Paket {0} gefunden ({1})" },
        { "event_fmt_OnDetectRelatedBundle", "BootstrapperApplication {0} gefunden (im Cache: {1}), Beziehung {2}" },
        { "event_fmt_OnDetectPackageBegin", "Untersuche Paket {0}..." },
        { "event_fmt_OnDetectPackageComplete", "Paket {0} gefunden ({1})" },
        { "event_fmt_OnDetectComplete", "Initialisierung abgeschlossen mit Status 0x{0:X8} und Command Action: {1}, Resume: {2}, Display: {3}." },
        { "event_fmt_OnDetectUninstallFromArp", "Deinstallationsroutine aus der Systemsteuerung eingeleitet." },
        { "event_fmt_OnDetectError", "Es ist ein fataler Fehler aufgetreten." },

        { "event_fmt_OnApplyBegin", "Apply-Phase gestartet ({0} Phasen)" },
        { "event_fmt_OnApplyComplete", "Apply-Phase abgeschlossen mit Restart-Status {0} und Status 0x{1:X8}" },
        { "event_fmt_OnApplyDowngrade", "Fehler: Downgrade nicht möglich (Status 0x{0:X8})" },

        { "event_fmt_OnExecuteBegin", "Die Installation von {0} Paketen wurde gestartet." },
        { "event_fmt_OnExecuteComplete", "Die Installation wurde abgeschlossen (Status 0x{0:X8})" },
        { "event_fmt_OnExecuteFilesInUse", "Das Paket {0} ({1}) hat die folgenden Dateien als momentan geöffnet markiert:\n{2}" },
        { "event_fmt_OnExecuteMsiMessage", "Die MSI-Datei für Paket {2} wurde ausgeführt ({0}) mit Nachricht: {1}, UIHint: {3}. Daten:\n{4}" },
        { "event_fmt_OnExecutePackageBegin", "Starte Installation des Paketes {0} (Action {1}). Externer UI-Handler deaktiviert: {2}, ShouldExecute: {3}, UI-Level {4}." },
        { "event_fmt_OnExecutePackageComplete", "Installation des Paketes {0} abgeschlossen (Action {1}, Restart {2}). Recommendation {3}." },
        { "event_fmt_OnExecutePatchTarget", "Patche Paket {0} (Produktcode {1})." },
        { "event_fmt_OnExecuteProcessCancel", "Paket {0} hat Prozess {2} abgebrochen (Action {1}, Recommendation {3})." },
        { "event_fmt_OnSystemRestorePointBegin", "Systemwiederherstellungspunkt wird erstellt" },
        { "event_fmt_OnSystemRestorePointComplete", "Systemwiederherstellungspunkt erstellt (Status 0x{0:X8})." },

        { "event_fmt_OnCacheComplete", "Cache-Phase abgeschlossen (Status 0x{0:X8})." },
        { "event_fmt_OnCacheAcquireBegin", "Lese Paket aus Cache: {0}." },
        { "event_fmt_OnCacheAcquireComplete", "Paket {0} aus Cache gelesen, Payload {1}." },
        { "event_fmt_OnCacheContainerOrPayloadVerifyBegin", "Paket {0} wird im Cache verifiziert (Payload {1})." },
        { "event_fmt_OnCacheContainerOrPayloadVerifyComplete", "Paket {0} wurde verifiziert mit Status 0x{2:X8} (Payload {1})." },
        { "event_fmt_OnCacheVerifyBegin", "Starte Verifizierung von Paket {0} im Cache mit Payload {1}." },
        { "event_fmt_OnCacheVerifyComplete", "Verifizierung von Paket {0} im Cache mit Payload {1} abgeschlossen mit Status 0x{2:X8}." },
        { "event_fmt_OnCacheBegin", "Cache-Phase gestartet." },
        { "event_fmt_OnCachePackageBegin", "Caching von Package {2} gestartet mit {0} Payloads ({1} Bytes), Vital: {3}." },
        { "event_fmt_OnCachePackageComplete", "Caching von Package {0} abgeschlossen." },

        { "event_fmt_OnOnPlanBegin", "Planung von {0} Paketen gestartet." },
        { "event_fmt_OnOnPlanComplete", "Planung abgeschlossen mit Status 0x{0:X8}, Window Handle 0x{1:X8}." },
        { "event_fmt_OnOnPlanMsiFeature", "MSI-Feature {1} in Paket {0} wurde geplant mit Zustand {3} (empfohlen: {2})." },
        { "event_fmt_OnOnPlanMsiPackage", "Paket {0} wurde geplant mit Aktion {1} (MSI: {2}), Versionierung {4} (empfohlen {5}), ShouldExecute {6}, UI Level {7}, DisableExternalUIHandler {3}." },

        { "event_fmt_OnError", "Ein Fehler ({2}) ist aufgetreten: {0}, Code 0x{1:X8}. Paket: {3}" },

        { "info_fmt_OnExecutePackageBegin_None", "Überspringe Paket {0}..." },
        { "info_fmt_OnExecutePackageBegin_Uninstall", "Deinstalliere Paket {0}. Dies könnte eine Weile dauern..." },
        { "info_fmt_OnExecutePackageBegin_Install", "Installiere Paket {0}..." },
        { "info_fmt_OnExecutePackageBegin_Modify", "Rekonfiguriere Paket {0}..." },
        { "info_fmt_OnExecutePackageBegin_Repair", "Repariere Paket {0}..." },
        { "info_fmt_OnExecutePackageBegin_MinorUpgrade", "Update Paket {0}..." },
        { "info_fmt_OnExecutePackageComplete_success", "Paket {0} wurde erfolgreich bearbeitet." },
        { "info_fmt_OnExecutePackageComplete_success_reboot_initiated", "Paket {0} wurde erfolgreich bearbeitet. Der Computer wird neu gestartet." },
        { "info_fmt_OnExecutePackageComplete_success_reboot_required", "Paket {0} wurde erfolgreich bearbeitet. Ein Neustart wird benötigt, um die Installation abzuschließen." },
        { "info_fmt_OnExecutePackageComplete_failure", "Beim Bearbeiten von Paket {0} ist ein Fehler aufgetreten (Code 0x{1:X8}). Nachricht: {2}" },
        { "info_fmt_OnExecutePackageComplete_already_running", "Es läuft bereits ein anderer Setup, daher kann Paket {0} nicht installiert werden! Bitte beenden Sie einen anderen bereits laufenden Setup oder starten Sie Ihren PC neu, um das Problem zu beheben." },
        { "info_fmt_OnAlreadyUpToDate", "Alle Pakete sind auf dem neuesten Stand, es gibt nichts zu tun." },
        { "info_fmt_OnPlannedNone", "Paket {0} wurde nicht vorgemerkt." },
        { "info_fmt_OnPlannedUninstall", "Paket {0} wurde zum Deinstallieren vorgemerkt." },
        { "info_fmt_OnPlannedInstall", "Paket {0} wurde zum Installieren vorgemerkt." },
        { "info_fmt_OnPlannedModify", "Paket {0} wurde zum Rekonfigurieren vorgemerkt." },
        { "info_fmt_OnPlannedRepair", "Paket {0} wurde zum Reparieren vorgemerkt." },
        { "info_fmt_OnPlannedMinorUpgrade", "Paket {0} wurde zum Upgrade vorgemerkt." },
          }
  },
        };
    }
}
