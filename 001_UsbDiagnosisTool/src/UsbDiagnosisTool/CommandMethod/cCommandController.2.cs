/*
 * Runs the tool from the command line. cCommandController ends other copies of the tool, has
 * CommandTool parse the arguments into a CommandMode, and then drives MainWindow through the
 * listed Info and Speed tests on a dedicated STA worker thread. For each action, the worker queues
 * UI work on the application dispatcher and then blocks on WaitFinisihed. IsNeedPresentResult
 * later receives the test result, records it in the registry through CommandTool, decides whether
 * to continue, stop on the result page or shut down, and sets the event. IsCommandAnalyticSuccess
 * must run before ExecuteCommandAction, because only it fills oCommandMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using System.Security.Principal;
using System.Windows;
using System.Windows.Shapes;
using System.Diagnostics;


namespace UsbDiagnosisTool.CommandMethod
{
    public class cCommandController
    {
	    /// <summary>
	    /// Handshake between the worker thread and IsNeedPresentResult. The worker resets it before
	    /// each action and waits on it afterwards, so the actions advance one result at a time.
	    /// </summary>
	    ManualResetEventSlim WaitFinisihed = new ManualResetEventSlim(false);
        

        
        /// <summary>
        /// Collects the info and speed results across calls. Both start at UNKNOW_OR_FAIL, which
        /// WriteRegistry skips, so a test that has not reported leaves its registry value as it
        /// was.
        /// </summary>
        DetectResult oDetectResult = new DetectResult()
        {
            eInfoTestResult = TestResult.UNKNOW_OR_FAIL,
            eSpeedTestResult = TestResult.UNKNOW_OR_FAIL,
            strHostAndPort = ""
        };


        CommandTool m_Tool = new CommandTool();

        private CommandMode m_oCommandMode;
        public  bool bIsCommandMode { get { return m_bIsCommandMode; }}
        private bool m_bIsCommandMode;

        private MainWindow m_oMaindow;
        /// <summary>
        /// Held by each worker for its whole action list, so a second worker waits until the first
        /// releases the lock.
        /// </summary>
        private object m_oLock = new object();

        /// <summary>
        /// Written by UIControll and read by the non-silent worker after each wait; false ends that
        /// worker.
        /// </summary>
        private bool m_bIsNeedContinue = false;
        /// <summary>
        /// Becomes true when the worker reaches the final action. Nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool m_bIsLastObjectExecute = false;

        public CommandMode oCommandMode { get { return m_oCommandMode; } }

	    public Thread tCommandModeThread;

        /// <summary>
        /// 判讀指令是否為指定模式
        /// </summary>
        /// <returns></returns>
        public bool IsCommandAnalyticSuccess()
        {
            // Cleared first, so the normal-start path below reports false.
            m_bIsCommandMode = false;

            // Every other process with the tool's fixed name is killed and the current one is
            // spared; an exception from Kill is swallowed and the loop moves on.
            Process current = Process.GetCurrentProcess();
            Process[] process = Process.GetProcessesByName("DorteRo USB3.0 Diagnosis Tool");

            if (process.Length > 0)
            {
                foreach (Process p in process)
                {
                    try
                    {
                        if (p.Id != current.Id)
                        {
                            p.Kill();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Index 0 holds the program path, so a length of 1 or less means no arguments were
            // given.
            string[] commandLineArray = Environment.GetCommandLineArgs();

            
            if (commandLineArray.Length <= 1)
            {
                HCDebug.Log("[IsCommandExecute]: Normal execute.");
                return m_bIsCommandMode;
            }

            // True only when at least one Info or Speed action was parsed; arguments such as "s"
            // alone give false.
            m_bIsCommandMode = m_Tool.AnalyticsCommand(commandLineArray, out m_oCommandMode);

            return m_bIsCommandMode;
        }

        /// <summary>
        /// Reads oCommandMode, which only IsCommandAnalyticSuccess fills, and reuses an existing
        /// window if there is one.
        /// </summary>
        public void ExecuteCommandAction()
        {
            if (m_oMaindow == null)
            {
                m_oMaindow = new MainWindow();
            }

            // Registers the window as the application's main window before either mode runs.
            App.Current.MainWindow = m_oMaindow;

            if (oCommandMode.bIsSilence)
            {
                SilenceMode();
            }
            else
            {
                NonSilenceMode();
            }
        }

        /// <summary>
        /// Shows the window with input disabled and restarts the diagnosis once per action. The
        /// next action begins only after IsNeedPresentResult has run UIControll and set
        /// WaitFinisihed.
        /// </summary>
        private void NonSilenceMode()
        {
            string strDevice = "";
            UInt32 nAspeedSN = 0;
	        string strHostAndPort = "";

            // Only the host-and-port string is kept. WriteRegistry uses it to name the speed
            // subkey, and an empty string means no speed level is written.
            m_oMaindow.DetectDevice(ref strDevice, ref nAspeedSN , ref strHostAndPort);
            
            oDetectResult.strHostAndPort = strHostAndPort;

            m_oMaindow.Show();
            // Input stays disabled while the script drives the window; UIControll enables it again
            // when the run stops.
            m_oMaindow.m_vmInfo.bEnableUI = false;

	        // A previous worker that is still running is aborted before the field is pointed at a
	        // new one.
	        if(  tCommandModeThread != null && tCommandModeThread.IsAlive)
            {
                tCommandModeThread.Abort();
	        }

            tCommandModeThread = new Thread(() =>
            {
                lock (m_oLock)
                {
                    int nStep = 0;
                    foreach (var action in oCommandMode.ActionList)
                    {
                        WaitFinisihed.Reset();

                        // Cleared before the action is dispatched, because UIControll sets it to
                        // true only when the next action should run. If it is still false after
                        // the wait, the thread ends itself.
                        m_bIsNeedContinue = false;

                        // The check goes by position, so with Speed|Info|Speed only the second
                        // Speed is the last action.
                        if (++nStep == oCommandMode.ActionList.Count)
                        {
                            m_bIsLastObjectExecute = true;
                        }

                        // The page and mode written here are all that differs between the two
                        // actions; both are then started by the same OnClickDiagnosisAgain call
                        // below.
                        switch (action)
                        {
                            case CommandAction.INFO_TEST:
                                {
                                    m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.TOOL_SELECTION_PAGE;
                                    m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;
                                }
                                break;
                            case CommandAction.SPEED_TEST:
                                {
                                    m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.DIRECTION_PAGE;
                                    m_oMaindow.m_structPageInfo.eResult = PAGE_RESULT.PAGE_WELLCOME;
                                    m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.NONE;
                                }
                                break;
                        }

                        try
                        {
                            // Window calls must run on the dispatcher thread, so they are queued
                            // with BeginInvoke. The worker does not wait for them to run; it waits
                            // on WaitFinisihed instead.
                            Dispatcher oDisPatcher = System.Windows.Application.Current.Dispatcher;
                            oDisPatcher.BeginInvoke(new Action(() =>
                            {
                                m_oMaindow.RunAnimation(MainWindow.ANIMATION_TYPE.CIRCLE_DOWN);
                                m_oMaindow.SetShowCircleButton(m_oMaindow.btnDiagnosisAgain);
                                m_oMaindow.OnClickDiagnosisAgain(null, null);
                            }));
                        }
                        catch
                        {
                        }

                        // No timeout applies: if no result arrives, the worker stays here.
                        WaitFinisihed.Wait();
                        if (!m_bIsNeedContinue)
                        {
                            // Aborting the current thread ends it with ThreadAbortException, which
                            // skips the remaining actions. UIControll checks IsAlive to detect
                            // this state.
                            tCommandModeThread.Abort();
                        }
                    }
                }
            });

            // The apartment state can only be set before Start.
            tCommandModeThread.SetApartmentState(ApartmentState.STA);
            tCommandModeThread.Start();

        }

        /// <summary>
        /// Runs the actions without showing the window. Info computes the platform info and
        /// switches straight to the result page; Speed starts the diagnosis. The application shuts
        /// down after the last action. Whether DetectDevice found a device (bRet) decides whether a
        /// speed action is waited for.
        /// </summary>
        private void SilenceMode()
        {
            string strDevice = "";
            UInt32 nAspeedSN = 0;
            string strHostAndPort = "";

            bool bRet = m_oMaindow.DetectDevice(ref strDevice, ref nAspeedSN, ref strHostAndPort);

            oDetectResult.strHostAndPort = strHostAndPort;

	        if(  tCommandModeThread != null && tCommandModeThread.IsAlive)
            {
                tCommandModeThread.Abort();
	        }
            tCommandModeThread = new Thread(() =>
            {
                lock (m_oLock)
                {
                    try
                    {
                        int nStep = 0;
                        foreach (var action in oCommandMode.ActionList)
                        {
                            WaitFinisihed.Reset();

                            if (++nStep == oCommandMode.ActionList.Count)
                            {
                                m_bIsLastObjectExecute = true;
                            }

                            switch (action)
                            {
                                case CommandAction.INFO_TEST:
                                    {
                                        Dispatcher oDisPatcher = System.Windows.Application.Current.Dispatcher;
                                        oDisPatcher.BeginInvoke(new Action(() =>
                                        {
                                            m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;

                                            PlatformInfoUtil oInfoUtil = m_oMaindow.DiagnosisPlatform(m_oMaindow.strDiagnosisDevice);
                                            m_oMaindow.SwitchPage(MainWindow.PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, oInfoUtil);
                                        }));
                                    }
                                    break;
                                case CommandAction.SPEED_TEST:
                                    {
                                        Dispatcher oDisPatcher = System.Windows.Application.Current.Dispatcher;
                                        oDisPatcher.BeginInvoke(new Action(() =>
                                        {
                                            m_oMaindow.m_structPageInfo.eType = MainWindow.PAGE_TYPE.DIRECTION_PAGE;
                                            m_oMaindow.m_structPageInfo.eResult = PAGE_RESULT.PAGE_WELLCOME;
                                            m_oMaindow.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.NONE;

                                            // The window's stop handler is attached to the
                                            // control-layer event before the diagnosis starts.
                                            Controllayer.Api.OnDiagnosisStopEvent += m_oMaindow.Controllayer_OnDiagnosisStopEvent;

                                            m_oMaindow.OnClickDiagnosisAgain(null, null);
                                        }));

                                    }
                                    break;
                            }

                            // Decision per action. With a device and the last action, wait for the
                            // result, then queue Shutdown. Otherwise wait when there is a device
                            // or the action is Info. A speed action without a device never waits:
                            // if it is last, Shutdown is queued, else the loop moves on. Example:
                            // "Info|Speed" with no device waits for Info, then queues Shutdown at
                            // Speed without waiting.
                            if (bRet && m_bIsLastObjectExecute)
                            {
                                WaitFinisihed.Wait();

                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    System.Windows.Application.Current.Shutdown();
                                }));
                            }
                            else
                            {
                                if (bRet || action != CommandAction.SPEED_TEST)
                                {
                                    WaitFinisihed.Wait();
                                }
                                else if (action == CommandAction.SPEED_TEST && !bRet && m_bIsLastObjectExecute)
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        System.Windows.Application.Current.Shutdown();
                                    }));
                                }
                            }

                        }
                    }
                    catch
                    {

                    }
                }
            });

            tCommandModeThread.SetApartmentState(ApartmentState.STA);
            tCommandModeThread.Start();

        }

        /// <summary>
        /// Puts each resolution item into one group, with origin taking precedence over scaled.
        /// All_SUPPORT requires every item to be origin, and NOT_SUPPORT requires every item to be
        /// unsupported; anything else is PART_SUPPORT. Example: one origin item and one scaled item
        /// give PART. An empty list sets no flag and also gives PART. The ref flag is not touched
        /// here.
        /// </summary>
        private void SetSpeedTestResult(InputResolutionUtil oSpeedTestResult, ref bool refbIsNeedPresentResult)
        {
            oDetectResult.eSpeedTestResult = TestResult.UNKNOW_OR_FAIL;
            List<InputResolutionItem> listSupportedResolution = oSpeedTestResult.GetSupportResolutionList();

            bool bIsNOTSupported = false;
            bool bIsScaleredSupported = false;
            bool bIsOriginSupported = false;

            foreach (var oIRItem in listSupportedResolution)
            {
                if (oIRItem.bSupportOriginSource)
                {
                    bIsOriginSupported = true;
                }
                else if (oIRItem.bSupportScaleredSource)
                {
                    bIsScaleredSupported = true;
                }
                else
                {
                    bIsNOTSupported = true;
                }
            }

            if (bIsOriginSupported && !bIsNOTSupported && !bIsScaleredSupported)
            {
                oDetectResult.eSpeedTestResult = TestResult.All_SUPPORT;
            }
            else if (!bIsOriginSupported && !bIsScaleredSupported && bIsNOTSupported)
            {
                oDetectResult.eSpeedTestResult = TestResult.NOT_SUPPORT;
            }
            else
            {
                oDetectResult.eSpeedTestResult = TestResult.PART_SUPPORT;
            }

            // Writes the whole result object, so an info level recorded earlier is written again
            // together with the speed level.
            m_Tool.WriteRegistry(oDetectResult);

        }

        /// <summary>
        /// Any PCResult other than ALL_ALLOW requests the result page. PART_ALLOW maps to
        /// PART_SUPPORT, and every other non-ALL_ALLOW value maps to NOT_SUPPORT.
        /// </summary>
        private void SetInfoTestResult(PlatformInfoUtil oInfoUtil, ref bool refbIsNeedPresentResult)
        {
            oDetectResult.eInfoTestResult = TestResult.UNKNOW_OR_FAIL;

            if (oInfoUtil.PCResult != COMPARE_RESULT.ALL_ALLOW)
            {
                refbIsNeedPresentResult = true;
            }

            if (oInfoUtil.PCResult == COMPARE_RESULT.ALL_ALLOW)
            {
                oDetectResult.eInfoTestResult = TestResult.All_SUPPORT;
            }
            else if (oInfoUtil.PCResult == COMPARE_RESULT.PART_ALLOW)
            {
                oDetectResult.eInfoTestResult = TestResult.PART_SUPPORT;
            }
            else
            {
                oDetectResult.eInfoTestResult = TestResult.NOT_SUPPORT;
            }

            m_Tool.WriteRegistry(oDetectResult);
        }

        /// <summary>
        /// Decides what follows a result and sets m_bIsNeedContinue for the worker. After the last
        /// action with no result page requested, the run either stays on the result page (the
        /// "last" option) or shuts down. Before the last action, the run continues unless a result
        /// page was requested, in which case it stops with input enabled.
        /// </summary>
        private void UIControll(ref bool refbIsNeedPresentResult)
    	{
		    if (m_bIsLastObjectExecute && !refbIsNeedPresentResult)
    		{
			    if (oCommandMode.bIsNeedToStopAtLastResultPage)
			    {
				    m_bIsNeedContinue = false;
                    refbIsNeedPresentResult = true;
                    m_oMaindow.m_vmInfo.bEnableUI = true;
			    }
			    else
			    {
				    m_bIsNeedContinue = false;
                    m_oMaindow.m_vmInfo.bEnableUI = true;
				    App.Current.Shutdown();
			    }
    		}
    		else
    		{
			    if (!refbIsNeedPresentResult)
			    {
				    // If the worker has already ended, no one will read the continue flag, so the
				    // result is presented and input is enabled instead.
				    if( tCommandModeThread != null && !tCommandModeThread.IsAlive)
                    {
					    refbIsNeedPresentResult = true;
                        m_oMaindow.m_vmInfo.bEnableUI = true;
				    }

				    m_bIsNeedContinue = true;
			    }
			    else//和不停留當前結果頁是一樣的.
			    {
				    m_bIsNeedContinue = false;
                    m_oMaindow.m_vmInfo.bEnableUI = true;
			    }
    		}
        }

        /// <summary>
        /// Entry point for each test result. The object's type selects which result is recorded; an
        /// object of another type records nothing but still goes through the decision. In silent
        /// mode before the last action, it releases the worker and returns false without calling
        /// UIControll. The return value tells the caller whether to present the result page.
        /// </summary>
        public bool IsNeedPresentResult(object objResult)
        {
	        m_oMaindow.m_vmInfo.bEnableUI = false;
            bool bIsNeedPresent = false;
            InputResolutionUtil SpeedResult = objResult as InputResolutionUtil;
            PlatformInfoUtil oInfoResult = objResult as PlatformInfoUtil;

            if (SpeedResult != null)
            {
                SetSpeedTestResult(SpeedResult, ref bIsNeedPresent);
            }

            if (oInfoResult != null)
            {
                SetInfoTestResult(oInfoResult, ref bIsNeedPresent);
            }

	        if(oCommandMode.bIsSilence)
            {
		        try
		        {
			        if (m_bIsLastObjectExecute)
			        {
                        // Shutdown is requested here, but execution still falls through to
                        // UIControll and the Set below.
                        App.Current.Shutdown();
			        }
			        else
			        {
				        WaitFinisihed.Set();
				        return false;
			        }

		        }
		        catch
		        {
		        }
	        }

	        UIControll(ref bIsNeedPresent);

            // Set only after UIControll, so the worker reads m_bIsNeedContinue after it has been
            // decided.
            WaitFinisihed.Set();
            return bIsNeedPresent;
        }

    }

    /// <summary>
    /// Parses the command-line tokens and writes the result levels under HKCU.
    /// </summary>
    public class CommandTool
    {
	    /// <summary> 分析指令列絃陣列.  </summary>
	    /// <param Name="strCommandLineArray"> List of command Line arrays.  </param>
	    /// <param Name="oCommandMode">        [out] oCommandMode return.  </param>
	    /// <returns> true if it succeeds, false if it fails. </returns>
	    public bool AnalyticsCommand(string[] strCommandLineArray,  out CommandMode oCommandMode)
	    {
		    bool bRet = false;

		    // Defaults are set here; the ref overload below fills the fields and creates
		    // ActionList if it is null.
		    oCommandMode = new CommandMode()
		    {
			    bIsSilence = false ,
			    strDeviceName = "" ,
			    bIsNeedToStopAtLastResultPage = false
		    };

		    bRet = AnalyticsCommand(strCommandLineArray, ref oCommandMode.bIsSilence, ref oCommandMode.bIsNeedToStopAtLastResultPage,ref oCommandMode.strDeviceName, ref oCommandMode.ActionList);

		    return bRet;
	    }

	    /// <summary> 分析指令列絃陣列.  </summary>
	    /// <param Name="listCommandLineArray">        List of command Line arrays.  </param>
	    /// <param Name="bIsSilence">                  [out] true if silence. </param>
	    /// <param Name="bIsNeedToStopAtLastResultPage">   [out] true if need to stop at last result page. </param>
	    /// <param Name="strDeviceName">               [out] device name. </param>
	    /// <param Name="ActionList">                  [out] List of actions. </param>
	    /// <returns> true if it succeeds, false if it fails. </returns>
	    public bool AnalyticsCommand( string[] strCommandLineArray,  ref bool bIsSilence ,  ref bool bIsNeedToStopAtLastResultPage ,ref string strDeviceName , ref List<CommandAction> ActionList )
	    {
		    try
		    {
			    // A list passed in is cleared and reused; a null list is replaced with a new one.
			    if (ActionList != null)
			    {
				    ActionList.Clear();
			    }

			    if (ActionList == null)
			    {
				    ActionList = new List<CommandAction>();
			    }

			    // Starts at 1 to skip the program path. "s" turns on silent mode and "last" keeps
			    // the final result page. A token containing '|' is split into actions; any other
			    // token is tried as one action. Matching ignores case, and unknown words are
			    // dropped. Example: s Info|Speed last gives silent mode, stop at the last page,
			    // and [INFO_TEST, SPEED_TEST]. Order and duplicates are kept.
			    for (int i = 1; i < strCommandLineArray.Length; i++)
			    {
				    string strCommand = strCommandLineArray[i];

				    if (!String.IsNullOrWhiteSpace(strCommand))
				    {
					    if ("s".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
					    {
						    bIsSilence = true;
					    }
					    else if ("last".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
					    {
						    bIsNeedToStopAtLastResultPage = true;
					    }
					    else if (strCommand.Contains("|"))
					    {
						    string[] strActionList = strCommand.Split('|');

						    foreach (string strAction in strActionList)
						    {
							    AddActionToList(strAction, ref ActionList);
						    }

					    }
					    else
					    {
						    AddActionToList(strCommand, ref ActionList);
					    }
				    }
			    }

			    // Returns false when no action was found, even if the "s" or "last" flags were
			    // set.
			    if (ActionList.Count > 0)
			    {
				    return true;
			    }
		    }
		    catch (Exception e)
		    {
			    HCDebug.Log("[AnalyticsCommand]: Command Error:" + e.Message);
		    }

		    return false;
	    }

	    /// <summary> Adds an action to list to 'strCommand'. </summary>
	    /// <param Name="strCommand">  The command. </param>
	    /// <param Name="ActionList">`[out] List of actions.</param>
	    private void AddActionToList(string strCommand, ref List<CommandAction> ActionList)
	    {
		    // Whole-token match ignoring case. Surrounding spaces are not trimmed, so " Info" is
		    // ignored, as are the empty parts of "Info||Speed".
		    if ("Info".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
		    {
			    ActionList.Add(CommandAction.INFO_TEST);
		    }
		    else if ("Speed".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
		    {
			    ActionList.Add(CommandAction.SPEED_TEST);
		    }
	    }

#region Registry

	    /// <summary>
	    /// Writes PC Level under HKCU\Software\DorteRo\RECentral 3\U3, and Speed Level under a
	    /// subkey of that key named by the host and port. A result still at UNKNOW_OR_FAIL is not
	    /// written, and neither is a speed level without a host and port. Failures are logged and
	    /// return false.
	    /// </summary>
	    public bool WriteRegistry(DetectResult oDetectResult)
	    {
		    try
		    {
			    // Software is opened writable; if it cannot be found, nothing is written.
			    using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software",true))
			    {
				    if (key == null)
					    return false;

				    Microsoft.Win32.RegistryKey oFirstKey = null;
				    // Each level below is opened, or created if missing, in turn. A failure at any
				    // level stops the write and returns false.
				    if (!CreateAndCreateRegistry(key, "DorteRo", ref oFirstKey))
				    {
					    return false;
				    }


				    Microsoft.Win32.RegistryKey oSecondKey = null;
				    if (!CreateAndCreateRegistry(oFirstKey, "RECentral 3", ref oSecondKey))
				    {
					    return false;
				    }

				    Microsoft.Win32.RegistryKey oThirdKey = null;
				    if (!CreateAndCreateRegistry(oSecondKey, "U3", ref oThirdKey))
				    {
					    return false;
				    }

                    if (oDetectResult.eInfoTestResult != TestResult.UNKNOW_OR_FAIL)
                    {
                        // The enum's integer value is written as a DWORD.
                        oThirdKey.SetValue("PC Level", (int)oDetectResult.eInfoTestResult);
                    }

                    if (oDetectResult.eSpeedTestResult != TestResult.UNKNOW_OR_FAIL && !String.IsNullOrEmpty(oDetectResult.strHostAndPort))
				    {
					    Microsoft.Win32.RegistryKey oFourthKey = null;
					    // The host-and-port string itself becomes the subkey name.
					    if (!CreateAndCreateRegistry(oThirdKey, oDetectResult.strHostAndPort, ref oFourthKey))
					    {
						    return false;
					    }

					    int nSpeedValue = (int)oDetectResult.eSpeedTestResult;
					    oFourthKey.SetValue("Speed Level", nSpeedValue);
					    oFourthKey.Close();
				    }
				    oThirdKey.Close();
				    oSecondKey.Close();
				    oFirstKey.Close();
			    }

			    
			    return true;
		    }
		    catch (Exception e)
		    {
			    HCDebug.Log("[AnalyticsCommand]: Command Error:" + e.Message);
		    }
		    return false;
	    }

	    /// <summary>
	    /// Opens the subkey for writing. If it is missing, it is created, the handle CreateSubKey
	    /// returns is closed, and the key is opened again writable. A second null throws, which is
	    /// logged and returns false. On success the caller owns refTargetKey and must close it.
	    /// </summary>
	    public bool CreateAndCreateRegistry(Microsoft.Win32.RegistryKey MainKey, String strKeyName , ref Microsoft.Win32.RegistryKey refTargetKey)
	    {
		    try
		    {
			    refTargetKey = MainKey.OpenSubKey(strKeyName, true);
			    if (refTargetKey == null)
			    {
				    MainKey.CreateSubKey(strKeyName).Close();
				    refTargetKey = MainKey.OpenSubKey(strKeyName, true);
				    if (refTargetKey == null)
				    {
					    throw new Exception("Create " + strKeyName +" key fail");
				    }
			    }

			    return true;
		    }
		    catch (Exception e)
		    {
			    HCDebug.Log("[AnalyticsCommand]: Command Error:" + e.Message);
		    }

		    return false;
	    }
#endregion

	

    }
}
