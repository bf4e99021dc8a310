/*
 * Runs a WiX Burn bundle's plan-and-apply sequence from one wizard page and turns the engine's
 * callbacks into status text, debug text and progress values. The constructor subscribes handlers
 * to the engine's plan, apply, execute, cache, error and restore-point events. Pressing Next calls
 * NextPageFunction, which asks the engine to Plan. The PlanComplete handler then calls Apply, and
 * the execute and cache events report progress until ApplyComplete stores the result and either
 * moves to the finish page or shuts the UI down. Handlers write view-bound properties through the
 * dispatcher. SetupNotStarted and SetupRunning decide the button states, while CacheProgress,
 * ExecuteProgress and ProgressPhaseCount combine into InstallProgress.
 */
using ZaldeLix.Controller;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// A status page whose Next button starts the engine run. Its state moves from not started, to
    /// running, to finished, and the button properties below are derived from that state.
    /// </summary>
    public class StartInstallationPage : AbsStatusPage
    {
        // See https://docs.microsoft.com/en-us/windows/win32/msi/error-codes
        private const int ERROR_SUCCESS = 0;
        /// <summary>
        /// These are plain Windows Installer return codes, compared directly with a package's
        /// HResult when a package completes. Of them, only the already-running code is copied into
        /// the bundle result.
        /// </summary>
        private const int ERROR_INSTALL_ALREADY_RUNNING = 1618;
        private const int ERROR_SUCCESS_REBOOT_INITIATED = 1641;
        private const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;
        /// <summary>
        /// Every engine handler is attached here, once. The page therefore receives engine events
        /// from construction onward, whether or not it is the page currently shown.
        /// </summary>
        public StartInstallationPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            // Planning handlers. PlanComplete is the step that starts Apply, so the plan and apply
            // phases chain without further user input.
            bootstrapper.Model.BootstrapperApplication.PlanBegin += BootstrapperApplicationOnPlanBegin;
            bootstrapper.Model.BootstrapperApplication.PlanComplete += BootstrapperApplicationOnPlanComplete;
            bootstrapper.Model.BootstrapperApplication.PlanMsiFeature += BootstrapperApplicationOnPlanMsiFeature;
            bootstrapper.Model.BootstrapperApplication.PlanMsiPackage += BootstrapperApplicationOnPlanMsiPackage;

            bootstrapper.Model.BootstrapperApplication.ApplyBegin += BootstrapperApplicationOnApplyBegin;
            bootstrapper.Model.BootstrapperApplication.ApplyComplete += BootstrapperApplicationOnApplyComplete;
            bootstrapper.Model.BootstrapperApplication.ApplyDowngrade += BootstrapperApplicationOnApplyDowngrade;

            bootstrapper.Model.BootstrapperApplication.ExecuteBegin += BootstrapperApplicationOnExecuteBegin;
            bootstrapper.Model.BootstrapperApplication.ExecuteComplete += BootstrapperApplicationOnExecuteComplete;
            bootstrapper.Model.BootstrapperApplication.ExecuteFilesInUse += BootstrapperApplicationOnExecuteFilesInUse;
            bootstrapper.Model.BootstrapperApplication.ExecuteMsiMessage += BootstrapperApplicationOnExecuteMsiMessage;
            bootstrapper.Model.BootstrapperApplication.ExecutePackageBegin += BootstrapperApplicationOnExecutePackageBegin;
            bootstrapper.Model.BootstrapperApplication.ExecutePackageComplete += BootstrapperApplicationOnExecutePackageComplete;
            bootstrapper.Model.BootstrapperApplication.ExecutePatchTarget += BootstrapperApplicationOnExecutePatchTarget;
            bootstrapper.Model.BootstrapperApplication.ExecuteProcessCancel += BootstrapperApplicationOnExecuteProcessCancel;
            bootstrapper.Model.BootstrapperApplication.ExecuteProgress += BootstrapperApplicationOnExecuteProgress;

            // Error can change the engine's Result through a message box, and Progress is
            // subscribed but empty.
            bootstrapper.Model.BootstrapperApplication.Error += BootstrapperApplicationOnError;
            bootstrapper.Model.BootstrapperApplication.Progress += BootstrapperApplicationOnProgress;

            bootstrapper.Model.BootstrapperApplication.SystemRestorePointBegin += BootstrapperApplicationOnSystemRestorePointBegin;
            bootstrapper.Model.BootstrapperApplication.SystemRestorePointComplete += BootstrapperApplicationOnSystemRestorePointComplete;


            // The cache handlers mostly log. Their progress events all feed CacheProgress, which
            // is one half of the combined InstallProgress with the default two phases.
            bootstrapper.Model.BootstrapperApplication.CacheAcquireBegin += BootstrapperApplicationOnCacheAcquireBegin;
            bootstrapper.Model.BootstrapperApplication.CacheAcquireComplete += BootstrapperApplicationOnCacheAcquireComplete;
            bootstrapper.Model.BootstrapperApplication.CacheAcquireProgress += BootstrapperApplicationOnCacheAcquireProgress;
            bootstrapper.Model.BootstrapperApplication.CacheAcquireResolving += BootstrapperApplicationOnCacheAcquireResolving;
            bootstrapper.Model.BootstrapperApplication.CacheContainerOrPayloadVerifyProgress += BootstrapperApplicationOnCacheContainerOrPayloadVerifyProgress;
            bootstrapper.Model.BootstrapperApplication.CacheContainerOrPayloadVerifyBegin += BootstrapperApplicationOnCacheContainerOrPayloadVerifyBegin;
            bootstrapper.Model.BootstrapperApplication.CacheContainerOrPayloadVerifyComplete += BootstrapperApplicationOnCacheContainerOrPayloadVerifyComplete;
            bootstrapper.Model.BootstrapperApplication.CachePayloadExtractProgress += BootstrapperApplicationOnCachePayloadExtractProgress;
            bootstrapper.Model.BootstrapperApplication.CacheVerifyProgress += BootstrapperApplicationOnCacheVerifyProgress;
            bootstrapper.Model.BootstrapperApplication.CacheVerifyBegin += BootstrapperApplicationOnCacheVerifyBegin;
            bootstrapper.Model.BootstrapperApplication.CacheVerifyComplete += BootstrapperApplicationOnCacheVerifyComplete;
            bootstrapper.Model.BootstrapperApplication.CacheComplete += BootstrapperApplicationOnCacheComplete;
            bootstrapper.Model.BootstrapperApplication.CacheBegin += BootstrapperApplicationOnCacheBegin;
            bootstrapper.Model.BootstrapperApplication.CachePackageBegin += BootstrapperApplicationOnCachePackageBegin;
            bootstrapper.Model.BootstrapperApplication.CachePackageComplete += BootstrapperApplicationOnCachePackageComplete;
        }
        /// <summary>
        /// Runs once per MSI package during planning. It may adjust how a minor upgrade replaces
        /// files, logs every planned value, and then reports a translated status line chosen by the
        /// planned action. Actions other than the six listed leave CurrentStatus unchanged.
        /// </summary>
        private void BootstrapperApplicationOnPlanMsiPackage(object sender, PlanMsiPackageEventArgs e)
        {
            // read requested ReinstallMode from the environment/command line
            // [S] Suppresses repair based on file versions. File timestamps are still used. [F] Forces repair regardless of file versions.
            // [M] Repairs only missing files. [U] Repairs files missing or having an incorrect checksum.
            // [O] Overwrites files even if the file on the disk is newer than the version in this installation.
            // [E] Overwrites files if the file on the disk is the same version or newer than the version in this installation.
            // [D] Verifies file versions but does not replace existing files.
            // [V] Verifies file versions and replaces older versions of files.
            var requestedReinstallMode = Bootstrapper.Model.Engine.ContainsVariable("REINSTALLMODE") ? Bootstrapper.Model.Engine.GetVariableString("REINSTALLMODE").ToLower():""; 
            // Only a planned minor upgrade with a non-blank REINSTALLMODE is adjusted, and every
            // other package keeps the engine's recommended versioning. The value was lowercased
            // above, so 'E' and 'e' match alike.
            if (!string.IsNullOrWhiteSpace(requestedReinstallMode) && (e.Action == ActionState.MinorUpgrade))
            {
                // The letters are checked in a fixed order and the first match wins: 'e' gives
                // Equal, otherwise 'a' gives All, otherwise 'o' gives Older. For example, "omus"
                // sets Older, while "emus" and "eo" both set Equal. A mode with none of the three
                // letters keeps the recommended versioning.
                if (requestedReinstallMode.Contains('e')) e.FileVersioning = BOOTSTRAPPER_MSI_FILE_VERSIONING.Equal;
                else if (requestedReinstallMode.Contains('a')) e.FileVersioning = BOOTSTRAPPER_MSI_FILE_VERSIONING.All;
                else if (requestedReinstallMode.Contains('o')) e.FileVersioning = BOOTSTRAPPER_MSI_FILE_VERSIONING.Older;

                // The install property is set for every adjusted minor upgrade, even when no
                // letter matched and FileVersioning stayed as recommended.
                e.ActionMsiProperty = BURN_MSI_PROPERTY.Install;
                CurrentDebugStatus = $"Detected a minor upgrade of package {e.PackageId} - Set {nameof(e.FileVersioning)} to {e.FileVersioning} according to {nameof(requestedReinstallMode)} of \"{requestedReinstallMode}\"";
            }
            // The format arguments are positional, so the translated format string must use
            // placeholders 0 to 7 in this order.
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnOnPlanMsiPackage", Bootstrapper),
                                    e.PackageId, 
                                    e.Action, 
                                    e.ActionMsiProperty, 
                                    e.DisableExternalUiHandler,
                                    e.FileVersioning,
                                    e.RecommendedFileVersioning,
                                    e.ShouldExecute, 
                                    e.UiLevel);
            switch (e.Action)
            {
                case ActionState.None:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedNone", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Uninstall:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedUninstall", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Install:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedInstall", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Modify:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedModify", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Repair:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedRepair", Bootstrapper), e.PackageId);
                    break;
                case ActionState.MinorUpgrade:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnPlannedMinorUpgrade", Bootstrapper), e.PackageId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Logging only: the feature's planned state is left as the engine recommended.
        /// </summary>
        private void BootstrapperApplicationOnPlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnOnPlanMsiFeature", Bootstrapper),
                                    e.PackageId,
                                    e.FeatureId,
                                    e.RecommendedState,
                                    e.State);
        }

        /// <summary>
        /// Shows engine errors to the user only in Full and Passive display. In every other display
        /// mode the handler only logs the error, and e.Result stays as the engine set it.
        /// </summary>
        private void BootstrapperApplicationOnError(object sender, ErrorEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnError", Bootstrapper),
                                    e.ErrorMessage,
                                    e.ErrorCode,
                                    e.ErrorType,
                                    e.PackageId);
            switch (Bootstrapper.Model.Command.Display)
            {
                case Display.Full:
                case Display.Passive:
                    MessageBoxButton msgBoxButton;
                    // The low four bits of UIHint select the buttons. Hints 0, 1, 3 and 4 map to
                    // OK, OKCancel, YesNoCancel and YesNo, whose WPF enum values are those same
                    // numbers. Any other hint, such as 2, falls back to a plain OK box.
                    switch (e.UIHint & 0xF)
                    {
                        case 0:
                            msgBoxButton = MessageBoxButton.OK;
                            break;
                        case 1:
                            msgBoxButton = MessageBoxButton.OKCancel;
                            break;
                        case 3:
                            msgBoxButton = MessageBoxButton.YesNoCancel;
                            break;
                        case 4:
                            msgBoxButton = MessageBoxButton.YesNo;
                            break;
                        default:
                            msgBoxButton = MessageBoxButton.OK;
                            break;
                    }

                    MessageBoxResult result = MessageBoxResult.None;
                    // Invoke blocks this callback until the modal box is closed, so result holds
                    // the user's choice before it is read below.
                    Bootstrapper.View.Dispatcher.Invoke(() =>
                    {
                        // The box is owned by the view window, so it stays in front of the wizard,
                        // and it always uses the error icon.
                        result = MessageBox.Show(Bootstrapper.View, e.ErrorMessage, Translator.Convert("error_dialog_header", Bootstrapper), msgBoxButton, MessageBoxImage.Error);
                    }); // invoke on main thread!
                    // The answer is passed back only when the hint matched a mapped button set.
                    // For hint 4 the box is YesNo (value 4), so the choice is returned. For hint 2
                    // the fallback OK box has value 0, the comparison fails, and e.Result is not
                    // touched.
                    if ((e.UIHint & 0xF) == (int)msgBoxButton)
                    {
                        // The numeric value of MessageBoxResult is cast straight to the engine's
                        // Result type.
                        e.Result = (Result)result;
                    }
                    break;
                default:
                    break;
            }



        }

        /// <summary>
        /// Bridges planning to applying: a successful plan starts Apply at once with the view's
        /// window handle, so the user never presses a second button between the two phases.
        /// </summary>
        private void BootstrapperApplicationOnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnOnPlanComplete", Bootstrapper),
                                    e.Status,
                                    Bootstrapper.WindowHandle);
            // A negative status is a failed HRESULT. It is stored as the bundle result and Apply
            // is skipped. Full and Passive keep the window open so the error can be read, while
            // other display modes shut the dispatcher down.
            if (e.Status < 0)
            {
                CurrentDebugStatus = string.Format(Translator.Convert("error_unrecoverable_in_planning_phase", Bootstrapper), e.Status);
                Bootstrapper.Model.Result = e.Status;
                switch (Bootstrapper.Model.Command.Display)
                {
                    case Display.Full:
                    case Display.Passive:
                        break;
                    default:
                        Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.InvokeShutdown();
                        break;
                }
                return;
            }
            Bootstrapper.Model.Engine.Apply(Bootstrapper.WindowHandle);
        }

        /// <summary>
        /// Logs how many packages the engine is about to plan; planning itself needs no input from
        /// this handler.
        /// </summary>
        private void BootstrapperApplicationOnPlanBegin(object sender, PlanBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnOnPlanBegin", Bootstrapper),                                    
                                    e.PackageCount);
        }

        private void BootstrapperApplicationOnCachePackageComplete(object sender, CachePackageCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCachePackageComplete", Bootstrapper),
                                    e.PackageId);
        }

        private void BootstrapperApplicationOnCachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            // Logs the package's cache details, including whether it is vital, before its payloads
            // are acquired.
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCachePackageBegin", Bootstrapper),
                                    e.CachePayloads,
                                    e.PackageCacheSize,
                                    e.PackageId,
                                    e.Vital);
        }

        private void BootstrapperApplicationOnCacheBegin(object sender, CacheBeginEventArgs e)
        {
            // With no format arguments, string.Format returns the translated text with only its
            // brace escapes processed.
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheBegin", Bootstrapper));
        }

        private void BootstrapperApplicationOnCacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheVerifyComplete", Bootstrapper),
                                    e.PackageOrContainerId,
                                    e.PayloadId,
                                    e.Status);
        }

        private void BootstrapperApplicationOnCacheVerifyBegin(object sender, CacheVerifyBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheVerifyBegin", Bootstrapper),
                                    e.PackageOrContainerId,
                                    e.PayloadId);
        }

        private void BootstrapperApplicationOnCacheContainerOrPayloadVerifyComplete(object sender, CacheContainerOrPayloadVerifyCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheContainerOrPayloadVerifyComplete", Bootstrapper),
                                    e.PackageOrContainerId,
                                    e.PayloadId,
                                    e.Status);
        }

        private void BootstrapperApplicationOnCacheContainerOrPayloadVerifyBegin(object sender, CacheContainerOrPayloadVerifyBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheContainerOrPayloadVerifyBegin", Bootstrapper),
                                    e.PackageOrContainerId,
                                    e.PayloadId);
        }

        /// <summary>
        /// Subscribed but empty, so the resolving event's arguments are left untouched and the
        /// engine proceeds with its own choice of source.
        /// </summary>
        private void BootstrapperApplicationOnCacheAcquireResolving(object sender, CacheAcquireResolvingEventArgs e)
        {
        }

        private void BootstrapperApplicationOnCacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            // A null PayloadId is formatted as empty text so the log line still renders.
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheAcquireComplete", Bootstrapper),
                                    e.PackageOrContainerId,
                                    e.PayloadId ?? "");
        }

        private void BootstrapperApplicationOnCacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheAcquireBegin", Bootstrapper),
                                    e.Source);
        }

        /// <summary>
        /// Pins CacheProgress to 100 when caching ends, so the cache share of InstallProgress is
        /// full even if the last cache progress event reported less.
        /// </summary>
        private void BootstrapperApplicationOnCacheComplete(object sender, CacheCompleteEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                CacheProgress = 100;
            }); // invoke on main thread!
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnCacheComplete", Bootstrapper),
                                    e.Status);
        }



        /// <summary>
        /// Four cache progress events have the same effect. Each writes the engine's overall
        /// percentage into CacheProgress on the dispatcher, and that setter recomputes
        /// InstallProgress. The lambda's return value is not used.
        /// </summary>
        private void BootstrapperApplicationOnCacheVerifyProgress(object sender, CacheVerifyProgressEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                return CacheProgress = e.OverallPercentage;
            }); // invoke on main thread!
        }

        private void BootstrapperApplicationOnCachePayloadExtractProgress(object sender, CachePayloadExtractProgressEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                return CacheProgress = e.OverallPercentage;
            }); // invoke on main thread!
        }

        private void BootstrapperApplicationOnCacheContainerOrPayloadVerifyProgress(object sender, CacheContainerOrPayloadVerifyProgressEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                return CacheProgress = e.OverallPercentage;
            }); // invoke on main thread!
        }

        private void BootstrapperApplicationOnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                return CacheProgress = e.OverallPercentage;
            }); // invoke on main thread!
        }

        private void BootstrapperApplicationOnSystemRestorePointComplete(object sender, SystemRestorePointCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnSystemRestorePointComplete", Bootstrapper),
                                    e.Status);
        }

        private void BootstrapperApplicationOnSystemRestorePointBegin(object sender, SystemRestorePointBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnSystemRestorePointBegin", Bootstrapper));
        }

        /// <summary>
        /// Left empty, because the shown progress is derived from the cache and execute events
        /// instead.
        /// </summary>
        private void BootstrapperApplicationOnProgress(object sender, ProgressEventArgs e)
        {
        }

        /// <summary>
        /// Execute progress is written on the dispatcher, and its setter recomputes the total. For
        /// example, with two phases, cache at 100 and execute at 40, InstallProgress becomes (100 +
        /// 40) / 2 = 70.
        /// </summary>
        private void BootstrapperApplicationOnExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            Bootstrapper.Model.BootstrapperApplication.Dispatcher?.Invoke(() =>
            {
                ExecuteProgress = e.OverallPercentage;
            }); // invoke on main thread!

            // When running embedded, the package percentage and the combined InstallProgress are
            // forwarded to the embedding engine. InstallProgress is read here after the dispatcher
            // call above has already updated it.
            if (Bootstrapper.Model.Command.Display == Display.Embedded)
            {
                Bootstrapper.Model.Engine.SendEmbeddedProgress(e.ProgressPercentage, InstallProgress);
            }
        }


        /// <summary>
        /// Logging only: the recommendation on the event is left as the engine set it.
        /// </summary>
        private void BootstrapperApplicationOnExecuteProcessCancel(object sender, ExecuteProcessCancelEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecuteProcessCancel", Bootstrapper),
                                e.PackageId,
                                e.Action,
                                e.ProcessId,
                                e.Recommendation);
        }

        private void BootstrapperApplicationOnExecutePatchTarget(object sender, ExecutePatchTargetEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecutePatchTarget", Bootstrapper),
                e.PackageId,
                e.TargetProductCode);
        }

        /// <summary>
        /// Turns the package's return code into a status line. Success and the two reboot codes are
        /// reported as success variants. Only the already-running code is copied into the bundle
        /// result here.
        /// </summary>
        private void BootstrapperApplicationOnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecutePackageComplete", Bootstrapper),
                                    e.PackageId,
                                    e.Action,
                                    e.Restart,
                                    e.Recommendation);
            switch (e.HResult)
            {
                case ERROR_SUCCESS:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageComplete_success", Bootstrapper), e.PackageId);
                    break;
                case ERROR_SUCCESS_REBOOT_INITIATED:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageComplete_success_reboot_initiated", Bootstrapper), e.PackageId);
                    break;
                case ERROR_SUCCESS_REBOOT_REQUIRED:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageComplete_success_reboot_required", Bootstrapper), e.PackageId);
                    break;
                case ERROR_INSTALL_ALREADY_RUNNING:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageComplete_already_running", Bootstrapper), e.PackageId);
                    Bootstrapper.Model.Result = e.HResult;
                    break;
                default:
                    // Any other code is shown with its number and, where the runtime can build an
                    // exception for it, that exception's message. When GetExceptionForHR yields
                    // null, the text names the raw value instead.
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageComplete_failure", Bootstrapper),
                                                                              e.PackageId,
                                                                              e.HResult,
                                                                              Marshal.GetExceptionForHR(e.HResult)?.Message ?? $"Invalid HResult: {e.HResult}");
                    break;
            }

        }

        /// <summary>
        /// Mirrors the planning status lines with separate translation keys, so the user sees what
        /// each package is doing as it starts. Actions outside the six listed leave CurrentStatus
        /// unchanged.
        /// </summary>
        private void BootstrapperApplicationOnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecutePackageBegin", Bootstrapper),
                                    e.PackageId,
                                    e.Action,
                                    e.DisableExternalUiHandler,
                                    e.ShouldExecute,
                                    e.UiLevel);
            switch (e.Action)
            {
                case ActionState.None:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_None", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Uninstall:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_Uninstall", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Install:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_Install", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Modify:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_Modify", Bootstrapper), e.PackageId);
                    break;
                case ActionState.Repair:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_Repair", Bootstrapper), e.PackageId);
                    break;
                case ActionState.MinorUpgrade:
                    CurrentStatus = string.Format(Translator.Convert("info_fmt_OnExecutePackageBegin_MinorUpgrade", Bootstrapper), e.PackageId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ActionStart messages are shown verbatim, ActionData lines go through ParseMsiMessage,
        /// and every other message type only reaches the debug text. A null Data array is joined as
        /// empty text, because string.Join would throw on null.
        /// </summary>
        private void BootstrapperApplicationOnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            var data = string.Join("\n", e.Data ?? Enumerable.Empty<string>());
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecuteMsiMessage", Bootstrapper),
                                    e.MessageType,
                                    e.Message,
                                    e.PackageId,
                                    e.UIHint,
                                    data);
            switch (e.MessageType)
            {
                case InstallMessage.ActionStart:
                    CurrentStatus = e.Message;
                    break;
                case InstallMessage.ActionData:
                    CurrentStatus = ParseMsiMessage(e.Message);
                    break;
                default:
                    break;                    
            }
        }

        /// <summary>
        /// Parse out the parts between knows parts, so you can have a prefix and a suffix:
        /// `Installiere: image.png, [1]`
        ///               ^ start   ^ end   
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strStart"></param>
        /// <param name="strEnd"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool ParseBetween(string strSource, string strStart, string strEnd, out string result)
        {
            // Both markers must occur somewhere in the source. The end marker is then searched for
            // only after the first start marker, and the text between them is returned trimmed.
            // For "File: image.png, Directory: 2: , Size: 168682" with the markers "File: " and ",
            // Directory: ", the result is "image.png".
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start = strSource.IndexOf(strStart, 0, StringComparison.InvariantCulture) + strStart.Length;
                int End = strSource.IndexOf(strEnd, Start, StringComparison.InvariantCulture);
                result = strSource.Substring(Start, End - Start).Trim();
                return true;
            }
            else
            {
                // On failure the result is empty text, not null, so callers can use it without a
                // null check.
                result = "";
                return false;
            }
        }

        /// <summary>
        /// Turns an ActionData file line into a path-like string. For "File: image.png, Directory:
        /// 2: , Size: 168682", the file part is "image.png" and the directory part "2: " trims to
        /// "2:", giving "2:image.png". Lines without these markers are returned unchanged.
        /// </summary>
        private string ParseMsiMessage(string msiMessage)
        {
            string file;

            //Windows Installer: Installiere: image.png, 1
            // File: image.png, Directory: 2: , Size: 168682
    
            if (!ParseBetween(msiMessage, "File: ", ", Directory: ", out file))
            {
                // A line with the File prefix but no Directory marker still yields its remainder,
                // so "File: image.png" becomes "image.png".
                if(msiMessage.StartsWith("File: "))
                {
                    return msiMessage["File: ".Length..].Trim();
                }
                // return unmodified message
                return msiMessage;
            }
            // The directory is taken from between the Directory and Size markers. Without a Size
            // marker, the whole message is returned and the parsed file name is dropped.
            if (!ParseBetween(msiMessage, ", Directory: ", ", Size: ", out string directory)
                )
            {
                return msiMessage;
            }
            // Directory and file are joined without a separator, so any separator must already end
            // the directory text.
            return directory+file;
        }

        /// <summary>
        /// Logs the locked files, one per tab-indented line, and a null list is logged as empty
        /// text. Nothing on the event is changed, so the engine's own handling of files in use
        /// applies.
        /// </summary>
        private void BootstrapperApplicationOnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            var files = string.Join("\n", e.Files?.Select(f => "\t"+f) ?? Enumerable.Empty<string>());
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecuteFilesInUse", Bootstrapper),
                                    e.PackageId,
                                    e.Source,
                                    files);
        }

        private void BootstrapperApplicationOnExecuteComplete(object sender, ExecuteCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecuteComplete", Bootstrapper),
                                    e.Status);
        }

        /// <summary>
        /// Marks the run as started on the dispatcher; through the SetupRunning setter this also
        /// clears SetupNotStarted and disables Back and Cancel. A package count of zero means
        /// nothing will execute, so the user gets the up-to-date message.
        /// </summary>
        private void BootstrapperApplicationOnExecuteBegin(object sender, ExecuteBeginEventArgs e)
        {
            Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.Invoke(() =>
            {
                return SetupRunning = true;
            });
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnExecuteBegin", Bootstrapper),
                                    e.PackageCount);
            if (e.PackageCount == 0 )
            {
                CurrentStatus = string.Format(Translator.Convert("info_fmt_OnAlreadyUpToDate", Bootstrapper));
            }
        }

        private void BootstrapperApplicationOnApplyDowngrade(object sender, ApplyDowngradeEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnApplyDowngrade", Bootstrapper),
                                e.Recommendation);
        }

        /// <summary>
        /// Finishes the run. On the dispatcher it stores the status as the bundle result, fills the
        /// progress bar and leaves the page finished, neither running nor not started. In that
        /// state Next is re-enabled and acts as ordinary navigation.
        /// </summary>
        private void BootstrapperApplicationOnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnApplyComplete", Bootstrapper),                                    
                                    e.Restart,
                                    e.Status);
            try
            {
                Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.Invoke(() =>
                {
                    Bootstrapper.Model.Result = e.Status;
                    InstallProgress = 100;
                    SetupRunning = false;
                    SetupNotStarted = false;
                });
                // Passive mode has no user to press Next. It therefore jumps to the first
                // FinishPage and, on success, runs that page's own next step at once. A failed
                // status stays on the finish page, and a bundle without a FinishPage raises an
                // exception here.
                if (Bootstrapper.Model?.Command.Display == Display.Passive)
                {
                    /**
                     * Go to Finish Page
                     */
                    Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.Invoke(delegate
                    {
                        Bootstrapper.CurrentPage = Bootstrapper.BootstrapperPages.FirstOrDefault(page => page is FinishPage) 
                                                            ?? throw new Exception("The passive bootstrapper needs one FinishPage");
                        if (e.Status >= 0)
                        {
                            ((FinishPage)Bootstrapper.CurrentPage).NextPageFunction();
                        }
                    });
                }
                else if (Bootstrapper.Model?.Command.Display != Display.Full)
                {
                    /**
                     * Close the UI, because there is no information to display
                     */
                    Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.InvokeShutdown();
                }

            }
            catch (Exception ex)
            {
                // Any exception from the UI hand-off is written to the engine log before being
                // rethrown to the caller.
                Bootstrapper.Model?.Engine.Log(LogLevel.Error, ex.Message);
                throw;
            }
            // Asks the engine for no further apply-complete action; e.Restart is only logged
            // above. This line is reached only when the block above did not throw.
            e.Action = BOOTSTRAPPER_APPLYCOMPLETE_ACTION.None;
        }

        /// <summary>
        /// Clamps the phase count to at least 1 so the progress divisions never divide by zero.
        /// With two phases, cache and execute each contribute half of InstallProgress.
        /// </summary>
        private void BootstrapperApplicationOnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.Invoke(() =>
            {
                SetupRunning = true;
                ProgressPhaseCount = Math.Max(e.PhaseCount, 1);
            });
            CurrentDebugStatus = string.Format(Translator.Convert("event_fmt_OnApplyBegin", Bootstrapper),
                                    e.PhaseCount);
        }

        /// <summary>
        /// Next is disabled only while the engine is applying. It is enabled before the run, when
        /// it starts planning, and after the run, when it navigates.
        /// </summary>
        public override bool NextButtonEnabled
        {
            get => !SetupRunning;
        }

        /// <summary>
        /// Cancel is only available before the run starts. Once SetupRunning changes, it stays
        /// disabled until SetupNotStarted is set back to true.
        /// </summary>
        public override bool CancelButtonEnabled
        {
            get => SetupNotStarted;
        }

        public override string NextButtonTextKey
        {
            // Before the run, the button reads install or uninstall according to SetupMode, and an
            // unsupported mode produces a literal message used as the key. After the run has
            // started, the base page's key is used.
            get => SetupNotStarted ? Bootstrapper?.SetupMode switch {
                LaunchAction.Uninstall => "button_uninstall",
                LaunchAction.Install => "button_install",
                _ => $"Unsupported Mode {Bootstrapper?.SetupMode}"
            } : base.NextButtonTextKey;
        }

        public override string NameKey
        {
            // The page title key follows SetupMode, and any mode other than install or uninstall
            // yields a literal message string as the key.
            get => Bootstrapper?.SetupMode switch {
                LaunchAction.Uninstall => "page_uninstall",
                LaunchAction.Install => "page_startinstallation",
                _ => $"Invalid LaunchAction {Bootstrapper?.SetupMode}"            
            };
        }

        public override bool BackButtonEnabled
        {
            get => SetupNotStarted;
        }
        /// <summary>
        /// Starts true so a freshly built page offers Back, Cancel and the install or uninstall
        /// button.
        /// </summary>
        private bool _setupNotStarted = true;
        /// <summary>
        /// Reset Page state to initial value, so that the user can start the installation
        /// </summary>
        public bool SetupNotStarted {
            get => _setupNotStarted;
            set {
                // Returns early on an unchanged value, so SetupRunning can write false here on
                // every change without raising these notifications again.
                if (_setupNotStarted == value) return;
                SetField(ref _setupNotStarted, value);
                // SetupRunningOrFinished is true once the page has left its not-started state or
                // the engine is running. Resetting SetupNotStarted to true while not running makes
                // it false again.
                SetupRunningOrFinished = !value || SetupRunning;
                // The computed button properties have no fields of their own, so each one is
                // announced so the view re-reads it.
                OnPropertyChanged(nameof(OverridesNextPageFunction));
                OnPropertyChanged(nameof(NextButtonEnabled));
                OnPropertyChanged(nameof(BackButtonEnabled));
                OnPropertyChanged(nameof(CancelButtonEnabled));
                OnPropertyChanged(nameof(NextButtonTextKey));
            } 
        }
        private bool _setupRunning;
        public bool SetupRunning {
            get => _setupRunning;
            set {
                if( _setupRunning == value) return;
                // Any change, including back to false at the end, first forces SetupNotStarted to
                // false. That setter still sees the old SetupRunning, and the recomputation below
                // corrects SetupRunningOrFinished with the new value.
                SetupNotStarted = false;
                SetField(ref _setupRunning, value);
                // For these booleans, the non-short-circuit | gives the same result as ||.
                SetupRunningOrFinished = !SetupNotStarted | value;
                OnPropertyChanged(nameof(OverridesNextPageFunction));
                OnPropertyChanged(nameof(NextButtonEnabled));
                OnPropertyChanged(nameof(CancelButtonEnabled));
                OnPropertyChanged(nameof(NextButtonTextKey));
            } 
        }

        private bool _setupRunningOrFinished = false;
        /// <summary>
        /// Becomes true from the start of a run onward, and only this page's setters can change it.
        /// </summary>
        public bool SetupRunningOrFinished {
            get => _setupRunningOrFinished;
            private set => SetField(ref _setupRunningOrFinished, value);
        }
        /// <summary>
        /// Before the run, Next starts planning, and while running it is intercepted. After the run
        /// it falls through to normal navigation, and NextPageFunction rejects calls in that state.
        /// </summary>
        public override bool OverridesNextPageFunction => SetupNotStarted || SetupRunning;

        private int _installProgress = 0;
        /// <summary>
        /// The combined percentage shown on the page and forwarded to an embedding engine. It is
        /// recomputed by the three setters below and set to 100 by ApplyComplete.
        /// </summary>
        public int InstallProgress {
            get => _installProgress;
            private set =>SetField(ref _installProgress, value);
        }

        private int _cacheProgress = 0;
        public int CacheProgress {
            get => _cacheProgress;
            set
            {
                if (value == _cacheProgress) return;
                SetField(ref _cacheProgress, value);
                // The total uses integer division. For example, cache 55 and execute 0 with two
                // phases gives 27.
                InstallProgress = (value + ExecuteProgress) / ProgressPhaseCount;
            }
        }

        private int _executeProgress = 0;
        public int ExecuteProgress {
            get => _executeProgress;
            set
            {
                if (value == _executeProgress) return;
                SetField(ref _executeProgress, value);
                // For example, execute 30 after cache 100 with two phases gives (100 + 30) / 2 =
                // 65.
                InstallProgress = (CacheProgress + value) / ProgressPhaseCount;
            }
        }

        /// <summary>
        /// Defaults to 2 until ApplyBegin supplies the engine's phase count.
        /// </summary>
        private int _progressPhaseCount = 2;
        public int ProgressPhaseCount {
            get => _progressPhaseCount;
            set
            {
                if(value == _progressPhaseCount) return;
                SetField(ref _progressPhaseCount, value);
                // Changing the divisor recomputes the total at once. For example, cache 100 and
                // execute 0 with one phase gives 100.
                InstallProgress = (CacheProgress + ExecuteProgress) / value;
            }

        }

        /// <summary>
        /// Starts the engine's planning for the current SetupMode. The engine then raises
        /// PlanBegin, the per-package plan events and PlanComplete, and PlanComplete calls Apply.
        /// </summary>
        public override void NextPageFunction()
        {
            // After the run has finished, the override flag is false and this call is rejected
            // with NotSupportedException, leaving navigation to the base page.
            if (!OverridesNextPageFunction) throw new NotSupportedException($"NextPageFunction should not be called with {nameof(OverridesNextPageFunction)}={OverridesNextPageFunction}");
            Bootstrapper.Model.Engine.Plan(Bootstrapper.SetupMode);
        }
    }
}
