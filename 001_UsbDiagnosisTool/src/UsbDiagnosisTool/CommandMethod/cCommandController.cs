/*
 * Runs the tool's command-line mode. IsCommandAnalyticSuccess ends other processes with the tool's
 * name and parses the arguments into oCommandMode. ExecuteCommandAction then needs that result to
 * run the actions in silent or interactive form. Each mode starts an STA worker that walks the
 * action list one step at a time, posts the UI work to the dispatcher and blocks on WaitFinisihed.
 * IsNeedPresentResult receives each test result, maps it to a rating, stores it through
 * CommandTool, decides whether the sequence continues, and then releases the worker.
 * m_bIsNeedContinue and m_bIsLastObjectExecute carry that decision between the two threads.
 */
namespace UsbDiagnosisTool.CommandMethod
{
    using static UsbDiagnosisTool.Controllayer;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    public class cCommandController
    {
        /// <summary>
        /// Per-step handshake: the worker resets it before each step and waits on it, and
        /// IsNeedPresentResult sets it once the result is handled.
        /// </summary>
        private ManualResetEventSlim WaitFinisihed = new ManualResetEventSlim(false);
        /// <summary>
        /// Collects results across steps. Both start unknown, so WriteRegistry writes nothing for a
        /// test until it reports.
        /// </summary>
        private DetectResult oDetectResult = new DetectResult { eInfoTestResult = TestResult.UNKNOW_OR_FAIL, eSpeedTestResult = TestResult.UNKNOW_OR_FAIL, strHostAndPort = "" };
        private CommandTool m_Tool = new CommandTool();
        private CommandMode m_oCommandMode;
        private bool m_bIsCommandMode;
        private MainWindow m_oMaindow;
        /// <summary>
        /// Read by the worker after each wait. Only UIControll's middle branch sets it to true.
        /// </summary>
        private bool m_bIsNeedContinue;
        /// <summary>
        /// Only ever set to true in this class, so it stays true once the final step has begun.
        /// </summary>
        private bool m_bIsLastObjectExecute;
        /// <summary>
        /// A new worker blocks here until an earlier one leaves its finally block.
        /// </summary>
        private object m_oLock = new object();
        public Thread tCommandModeThread;

        public bool bIsCommandMode =>
            this.m_bIsCommandMode;

        public CommandMode oCommandMode =>
            this.m_oCommandMode;

        /// <summary>
        /// Returns false without parsing when only the program path is present, leaving
        /// m_oCommandMode unset. Failures to end a process are ignored one by one, and the current
        /// process is skipped by Id.
        /// </summary>
        public bool IsCommandAnalyticSuccess()
        {
            this.m_bIsCommandMode = false;
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processesByName = Process.GetProcessesByName("DorteRo USB3.0 Diagnosis Tool");
            if (processesByName.Length > 0)
            {
                foreach (Process process in processesByName)
                {
                    try
                    {
                        if (process.Id != currentProcess.Id)
                        {
                            process.Kill();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs.Length <= 1)
            {
                return this.m_bIsCommandMode;
            }
            this.m_bIsCommandMode = this.m_Tool.AnalyticsCommand(commandLineArgs, out this.m_oCommandMode);
            return this.m_bIsCommandMode;
        }

        /// <summary>
        /// Reuses an existing window and makes it the application's main window before either mode
        /// runs.
        /// </summary>
        public void ExecuteCommandAction()
        {
            if (this.m_oMaindow == null)
            {
                this.m_oMaindow = new MainWindow();
            }
            Application.Current.MainWindow = this.m_oMaindow;
            if (this.oCommandMode.bIsSilence)
            {
                this.SilenceMode();
            }
            else
            {
                this.NonSilenceMode();
            }
        }

        /// <summary>
        /// Shows the window with its UI disabled and drives each action through the same posted
        /// click, so the window's own test flow runs visibly.
        /// </summary>
        private void NonSilenceMode()
        {
            string strPnpID = "";
            uint unPort = 0;
            string strHostAndPort = "";
            // The detection result is not checked here. Only the host-and-port is kept, for the
            // registry speed subkey.
            this.m_oMaindow.DetectDevice(ref strPnpID, ref unPort, ref strHostAndPort);
            this.oDetectResult.strHostAndPort = strHostAndPort;
            this.m_oMaindow.Show();
            this.m_oMaindow.m_vmInfo.bEnableUI = false;
            // Replaces any running worker before starting a new one.
            if ((this.tCommandModeThread != null) && this.tCommandModeThread.IsAlive)
            {
                this.tCommandModeThread.Abort();
            }
            this.tCommandModeThread = new Thread(delegate () {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.m_oLock, ref lockTaken);
                    int nStep = 0;
                    foreach (CommandAction action in this.oCommandMode.ActionList)
                    {
                        this.WaitFinisihed.Reset();
                        // Cleared before the step is posted. Only UIControll sets it back to true,
                        // so any other outcome ends the sequence after this step.
                        this.m_bIsNeedContinue = false;
                        // The flag goes by position, so in "Info|Speed|Info" only the second Info
                        // is the last step.
                        if (++nStep == this.oCommandMode.ActionList.Count)
                        {
                            this.m_bIsLastObjectExecute = true;
                        }
                        switch (action)
                        {
                            // Only the window's page state and diagnosis mode differ between the
                            // two actions. The same posted click follows for both.
                            case CommandAction.INFO_TEST:
                                this.m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.TOOL_SELECTION_PAGE;
                                this.m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;
                                break;

                            case CommandAction.SPEED_TEST:
                                this.m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.DIRECTION_PAGE;
                                this.m_oMaindow.m_structPageInfo.eResult = PAGE_RESULT.PAGE_WELLCOME;
                                this.m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.NONE;
                                break;
                        }
                        try
                        {
                            // Posted asynchronously, so the worker goes straight to the wait
                            // below. A failure to post is ignored, and the wait then holds until a
                            // result arrives.
                            Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                                this.m_oMaindow.RunAnimation(MainWindow.ANIMATION_TYPE.CIRCLE_DOWN);
                                this.m_oMaindow.SetShowCircleButton(this.m_oMaindow.btnDiagnosisAgain);
                                this.m_oMaindow.OnClickDiagnosisAgain(null, null);
                            }), new object[0]);
                        }
                        catch
                        {
                        }
                        // A step ends only when IsNeedPresentResult sets the event. UIControll has
                        // already updated m_bIsNeedContinue by then.
                        this.WaitFinisihed.Wait();
                        if (!this.m_bIsNeedContinue)
                        {
                            // Aborting its own thread raises ThreadAbortException, which skips the
                            // remaining actions. The finally block still releases the lock.
                            this.tCommandModeThread.Abort();
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.m_oLock);
                    }
                }
            });
            // The apartment state must be set before Start, or the call throws.
            this.tCommandModeThread.SetApartmentState(ApartmentState.STA);
            this.tCommandModeThread.Start();
        }

        /// <summary>
        /// Runs each action without showing the window. INFO_TEST goes straight to the result page,
        /// and SPEED_TEST uses the click flow; the application shuts down after the last step.
        /// </summary>
        private void SilenceMode()
        {
            string strPnpID = "";
            uint unPort = 0;
            string strHostAndPort = "";
            // bRet, whether a device was found, decides below whether a step waits for its result.
            bool bRet = this.m_oMaindow.DetectDevice(ref strPnpID, ref unPort, ref strHostAndPort);
            this.oDetectResult.strHostAndPort = strHostAndPort;
            if ((this.tCommandModeThread != null) && this.tCommandModeThread.IsAlive)
            {
                this.tCommandModeThread.Abort();
            }
            this.tCommandModeThread = new Thread(delegate () {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.m_oLock, ref lockTaken);
                    try
                    {
                        int nStep = 0;
                        foreach (CommandAction action in this.oCommandMode.ActionList)
                        {
                            this.WaitFinisihed.Reset();
                            if (++nStep == this.oCommandMode.ActionList.Count)
                            {
                                this.m_bIsLastObjectExecute = true;
                            }
                            switch (action)
                            {
                                case CommandAction.INFO_TEST:
                                    // No click is simulated: the platform check runs on the
                                    // dispatcher, and its result is handed straight to the result
                                    // page.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                                        this.m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;
                                        PlatformInfoUtil pInfoUtil = this.m_oMaindow.DiagnosisPlatform(this.m_oMaindow.strDiagnosisDevice);
                                        this.m_oMaindow.SwitchPage(MainWindow.PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, pInfoUtil);
                                    }), new object[0]);
                                    break;

                                case CommandAction.SPEED_TEST:
                                    Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                                        this.m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.DIRECTION_PAGE;
                                        this.m_oMaindow.m_structPageInfo.eResult = PAGE_RESULT.PAGE_WELLCOME;
                                        this.m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.NONE;
                                        // The window's stop handler is subscribed before the
                                        // click, once for every SPEED_TEST step.
                                        Api.OnDiagnosisStopEvent += new OnDiagnosisStop(this.m_oMaindow.Controllayer_OnDiagnosisStopEvent);
                                        this.m_oMaindow.OnClickDiagnosisAgain(null, null);
                                    }), new object[0]);
                                    break;
                            }
                            // With a device found, every action waits for its result, and after
                            // the last one the application shuts down. With no device, a
                            // SPEED_TEST step, which then reports no result, does not wait and
                            // shuts down at once if it is last, while an INFO_TEST step still waits.
                            if (bRet && this.m_bIsLastObjectExecute)
                            {
                                this.WaitFinisihed.Wait();
                                Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                                    Application.Current.Shutdown();
                                }), new object[0]);
                                continue;
                            }
                            if (bRet || (action != CommandAction.SPEED_TEST))
                            {
                                this.WaitFinisihed.Wait();
                                continue;
                            }
                            // A SPEED_TEST step that is not last and has no device neither waits
                            // nor shuts down. The loop moves straight on to the next action.
                            if ((((action == CommandAction.SPEED_TEST) && !bRet) && this.m_bIsLastObjectExecute))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                                    Application.Current.Shutdown();
                                }), new object[0]);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.m_oLock);
                    }
                }
            });
            this.tCommandModeThread.SetApartmentState(ApartmentState.STA);
            this.tCommandModeThread.Start();
        }

        /// <summary>
        /// Each item counts once, with origin support checked before scaled support. Example:
        /// [origin, origin] gives All_SUPPORT, [none, none] gives NOT_SUPPORT, and [origin, scaled]
        /// gives PART_SUPPORT.
        /// </summary>
        private void SetSpeedTestResult(InputResolutionUtil oSpeedTestResult, ref bool refbIsNeedPresentResult)
        {
            this.oDetectResult.eSpeedTestResult = TestResult.UNKNOW_OR_FAIL;
            List<InputResolutionItem> supportResolutionList = oSpeedTestResult.GetSupportResolutionList();
            bool bIsScaleredSupported = false;
            bool bIsNOTSupported = false;
            bool bIsOriginSupported = false;
            foreach (InputResolutionItem item in supportResolutionList)
            {
                if (item.bSupportOriginSource)
                {
                    bIsOriginSupported = true;
                    continue;
                }
                if (item.bSupportScaleredSource)
                {
                    bIsScaleredSupported = true;
                    continue;
                }
                bIsNOTSupported = true;
            }
            // An empty list leaves all three flags false and so falls to PART_SUPPORT.
            if ((bIsOriginSupported && !bIsNOTSupported) && !bIsScaleredSupported)
            {
                this.oDetectResult.eSpeedTestResult = TestResult.All_SUPPORT;
            }
            else if ((!bIsOriginSupported && !bIsScaleredSupported) && bIsNOTSupported)
            {
                this.oDetectResult.eSpeedTestResult = TestResult.NOT_SUPPORT;
            }
            else
            {
                this.oDetectResult.eSpeedTestResult = TestResult.PART_SUPPORT;
            }
            // The speed level is stored only when strHostAndPort is non-empty.
            this.m_Tool.WriteRegistry(this.oDetectResult);
        }

        /// <summary>
        /// Any PC result other than ALL_ALLOW asks for the result page. That stops an interactive
        /// sequence in UIControll: with "Info|Speed", a PART_A_ALLOW info result means Speed never
        /// runs.
        /// </summary>
        private void SetInfoTestResult(PlatformInfoUtil oInfoUtil, ref bool refbIsNeedPresentResult)
        {
            this.oDetectResult.eInfoTestResult = TestResult.UNKNOW_OR_FAIL;
            if (oInfoUtil.PCResult != COMPARE_RESULT.ALL_ALLOW)
            {
                refbIsNeedPresentResult = true;
            }
            if (oInfoUtil.PCResult == COMPARE_RESULT.ALL_ALLOW)
            {
                this.oDetectResult.eInfoTestResult = TestResult.All_SUPPORT;
            }
            else if (oInfoUtil.PCResult == COMPARE_RESULT.PART_A_ALLOW)
            {
                this.oDetectResult.eInfoTestResult = TestResult.PART_SUPPORT;
            }
            else
            {
                this.oDetectResult.eInfoTestResult = TestResult.NOT_SUPPORT;
            }
            this.m_Tool.WriteRegistry(this.oDetectResult);
        }

        /// <summary>
        /// There are three outcomes. On the last step with nothing to show, the window either stays
        /// open ("last" option, result shown) or the application shuts down. On an earlier step
        /// with nothing to show, the sequence continues. When a result must be shown, the sequence
        /// stops with the UI enabled.
        /// </summary>
        private void UIControll(ref bool refbIsNeedPresentResult)
        {
            if (this.m_bIsLastObjectExecute && !refbIsNeedPresentResult)
            {
                if (this.oCommandMode.bIsNeedToStopAtLastResultPage)
                {
                    this.m_bIsNeedContinue = false;
                    refbIsNeedPresentResult = true;
                    this.m_oMaindow.m_vmInfo.bEnableUI = true;
                }
                else
                {
                    this.m_bIsNeedContinue = false;
                    this.m_oMaindow.m_vmInfo.bEnableUI = true;
                    Application.Current.Shutdown();
                }
            }
            else if (!refbIsNeedPresentResult)
            {
                // If the worker has already ended, the sequence cannot continue, so the result is
                // shown and the UI re-enabled.
                if ((this.tCommandModeThread != null) && !this.tCommandModeThread.IsAlive)
                {
                    refbIsNeedPresentResult = true;
                    this.m_oMaindow.m_vmInfo.bEnableUI = true;
                }
                this.m_bIsNeedContinue = true;
            }
            else
            {
                this.m_bIsNeedContinue = false;
                this.m_oMaindow.m_vmInfo.bEnableUI = true;
            }
        }

        /// <summary>
        /// Accepts either result type. Any other object changes no result, writes no rating, and
        /// only moves the sequence on. Returns true when the window should show the result page.
        /// </summary>
        public bool IsNeedPresentResult(object objResult)
        {
            this.m_oMaindow.m_vmInfo.bEnableUI = false;
            bool refbIsNeedPresentResult = false;
            InputResolutionUtil oSpeedTestResult = objResult as InputResolutionUtil;
            PlatformInfoUtil oInfoUtil = objResult as PlatformInfoUtil;
            if (oSpeedTestResult != null)
            {
                this.SetSpeedTestResult(oSpeedTestResult, ref refbIsNeedPresentResult);
            }
            if (oInfoUtil != null)
            {
                this.SetInfoTestResult(oInfoUtil, ref refbIsNeedPresentResult);
            }
            // Silent runs skip UIControll on earlier steps. They only release the worker and
            // return false.
            if (this.oCommandMode.bIsSilence)
            {
                try
                {
                    // On the last step, shutdown is requested and execution still falls through to
                    // UIControll and the Set below.
                    if (this.m_bIsLastObjectExecute)
                    {
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        this.WaitFinisihed.Set();
                        return false;
                    }
                }
                catch
                {
                }
            }
            // UIControll must run before the Set. Otherwise the worker could wake, read
            // m_bIsNeedContinue still false from its reset and abort the sequence.
            this.UIControll(ref refbIsNeedPresentResult);
            this.WaitFinisihed.Set();
            return refbIsNeedPresentResult;
        }
    }
}
