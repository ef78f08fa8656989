/*
 * Shows the outcome of a diagnosis as a page hosted in MainWindow, in one of two modes chosen by
 * the result object passed in. With an InputResolutionUtil, OnPageLoaded fills the page's
 * ResolutionListViewModel resource with one row per supported resolution. ChangeResolutionList
 * then restyles those rows as the scaler check box toggles, and the choice is relayed to the
 * parent through RunCommand. With a PlatformInfoUtil, ReportPlatformDiagnosisResult writes the
 * PC's specs, a conclusion keyed to the compare result, and a host-controller report with a
 * support link. SetPageViewModel sets the title, content and panel visibility on the
 * ResultInfoViewModel that serves as DataContext.
 */
namespace UsbDiagnosisTool {
    public partial class ResultPage : System.Windows.Controls.UserControl {
        private MainWindow m_wndParent;
        private InputResolutionUtil m_oUtil;
        private ViewModel.ResultInfoViewModel m_vmInfo;
        private PlatformInfoUtil m_oInfoUtil;

        /// <summary>
        /// Resolution-list mode only. m_oInfoUtil stays null, so page must not be a RESULT_PC_*
        /// value, because those cases read m_oInfoUtil.Device.
        /// </summary>
        public ResultPage(PAGE_RESULT page, MainWindow wndParent, InputResolutionUtil oUtil) {
            this.InitializeComponent();
            this.m_wndParent = wndParent;
            this.m_oUtil = oUtil;
            this.m_vmInfo = new ViewModel.ResultInfoViewModel();
            if (this.m_vmInfo != null) {
                this.DataContext = this.m_vmInfo;
                this.SetPageViewModel(page);
            }
        }

        public ResultPage(PAGE_RESULT page, MainWindow wndParent, object objResult) {
            this.InitializeComponent();
            this.m_wndParent = wndParent;
            // Each as-cast yields null unless objResult is of that type. When neither matches,
            // OnPageLoaded only applies the scaler view to an empty list.
            this.m_oUtil = (objResult as InputResolutionUtil);
            this.m_oInfoUtil = (objResult as PlatformInfoUtil);
            this.m_vmInfo = new ViewModel.ResultInfoViewModel();
            if (this.m_vmInfo != null) {
                this.DataContext = this.m_vmInfo;
                // SetPageViewModel runs here, before OnPageLoaded. The RESULT_PART_ALLOW case has
                // therefore already read bEnableScaler from the parent by the time the list is
                // first styled.
                this.SetPageViewModel(page);
            }
        }
        internal ViewModel.ResolutionListViewModel ResolutionListViewModel {
            get {
                // The instance is declared in the page's resources rather than created in code, so
                // rows added to it reach whatever in the XAML binds to that resource.
                return this.Resources["ResolutionListViewModelDataSource"] as ViewModel.ResolutionListViewModel;
            }
        }
        private void OnPageLoaded(object sender, System.Windows.RoutedEventArgs e) {
            if (this.m_oUtil != null) {
                System.Collections.Generic.List<InputResolutionItem> supportResolutionList = this.m_oUtil.GetSupportResolutionList();

                foreach (InputResolutionItem inputResolutionItem in supportResolutionList) {
                    ViewModel.ResolutionInfoViewModel resolutionInfoViewModel = new ViewModel.ResolutionInfoViewModel();

                    // The initial status uses the scaler-off rule: native support gives SUPPORT,
                    // scaled-only support gives PART_SUPPORT, and anything else gives NOT_SUPPORT.
                    // ChangeResolutionList below recomputes it.
                    if (inputResolutionItem.bSupportOriginSource) {
                        resolutionInfoViewModel.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    }
                    else if (inputResolutionItem.bSupportScaleredSource) {
                        resolutionInfoViewModel.eSupportStatus = ViewModel.SUPPORT_STATUS.PART_SUPPORT;
                    }
                    else {
                        resolutionInfoViewModel.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    }
                    resolutionInfoViewModel.bSupportOriginSource = inputResolutionItem.bSupportOriginSource;
                    resolutionInfoViewModel.bSupportScaleredSource = inputResolutionItem.bSupportScaleredSource;
                    resolutionInfoViewModel.strResolution = inputResolutionItem.strResolution;
                    resolutionInfoViewModel.strDownScale = inputResolutionItem.strScaleredFrame;

                    // The list must be filled before the ChangeResolutionList call below, because
                    // that method only walks rows already present.
                    this.ResolutionListViewModel.listResolution.Add(resolutionInfoViewModel);
                }
            }

            if (this.m_vmInfo != null) {
                // A PlatformInfoUtil result takes the platform report path and skips the scaler
                // pass entirely.
                if (this.m_oInfoUtil != null) {
                    this.ReportPlatformDiagnosisResult(this.m_oInfoUtil);
                } else {
                    // bEnableScaler stays false unless the RESULT_PART_ALLOW case fetched true
                    // from the parent, so every other page shows the scaler-off view.
                    this.ChangeResolutionList(this.m_vmInfo.bEnableScaler);
                }
            }
        }

		private void OnPageUnloaded(object sender, System.Windows.RoutedEventArgs e) {
        }

		private void SetPageViewModel(PAGE_RESULT page) {
			if (this.m_vmInfo != null) {
				// Each case fills title and content from localized resources. It shows either the
				// speed panel (resolution pages) or the host-controller panel (RESULT_PC_* pages).
				// A value not listed here changes nothing.
				switch (page) {
				case PAGE_RESULT.RESULT_ALL_ALLOW:
					this.m_vmInfo.strTitle = (this.TryFindResource("LAB_ALL_ALLOW_TITLE") as string);
					this.m_vmInfo.strContent = (this.TryFindResource("LAB_ALL_ALLOW_CONTENT") as string);
					this.m_vmInfo.bCanUseScaler = false;
					this.m_vmInfo.bIsSupport = true;
					this.spHostCtrlResult.Visibility = System.Windows.Visibility.Collapsed;
					this.spSpeedResult.Visibility = System.Windows.Visibility.Visible;
					break;
				case PAGE_RESULT.RESULT_PART_ALLOW:
					this.m_vmInfo.strTitle = (this.TryFindResource("LAB_PART_ALLOW_TITLE") as string);
					this.m_vmInfo.strContent = (this.TryFindResource("LAB_PART_ALLOW_CONTENT") as string);
					this.m_vmInfo.bCanUseScaler = true;
					this.m_vmInfo.bIsSupport = true;
					object objEnableScaler = null;
					bool bResult = false;
					// objEnableScaler is unboxed as bool only when GetCommand reports success. A
					// non-bool value would throw InvalidCastException.
					bResult = this.m_wndParent.GetCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, ref objEnableScaler);
					// When GetCommand fails, bEnableScaler keeps its previous value, which is
					// false on a fresh view model.
					if (bResult) {
						this.m_vmInfo.bEnableScaler = (bool)objEnableScaler;
					}
					this.spHostCtrlResult.Visibility = System.Windows.Visibility.Collapsed;
					this.spSpeedResult.Visibility = System.Windows.Visibility.Visible;
					break;
				case PAGE_RESULT.RESULT_NOT_SUPPORT:
					this.m_vmInfo.strTitle = (this.TryFindResource("LAB_NOT_SUPPORT_TITLE") as string);
					this.m_vmInfo.strContent = (this.TryFindResource("LAB_NOT_SUPPORT_CONTENT") as string);
					this.m_vmInfo.bCanUseScaler = false;
					this.m_vmInfo.bIsSupport = false;
					this.spHostCtrlResult.Visibility = System.Windows.Visibility.Collapsed;
					this.spSpeedResult.Visibility = System.Windows.Visibility.Visible;
					break;
				case PAGE_RESULT.RESULT_PC_SUPPORT:
					// LAB_PASS_TITLE is a format string whose {0} receives the device name.
					// m_oInfoUtil must be set, or this line throws NullReferenceException.
					this.m_vmInfo.strTitle = string.Format(this.TryFindResource("LAB_PASS_TITLE") as string, this.m_oInfoUtil.Device);
					this.m_vmInfo.strContent = string.Empty;
					this.m_vmInfo.bCanUseScaler = false;
					this.m_vmInfo.bIsSupport = true;
					this.spSpeedResult.Visibility = System.Windows.Visibility.Collapsed;
					this.spHostCtrlResult.Visibility = System.Windows.Visibility.Visible;
					break;
				case PAGE_RESULT.RESULT_PC_NOT_SUPPORT:
					this.m_vmInfo.strTitle = string.Format(this.TryFindResource("LAB_FAIL_TITLE") as string, this.m_oInfoUtil.Device);
					this.m_vmInfo.strContent = string.Empty;
					this.m_vmInfo.bCanUseScaler = false;
					this.m_vmInfo.bIsSupport = false;
					this.spSpeedResult.Visibility = System.Windows.Visibility.Collapsed;
					this.spHostCtrlResult.Visibility = System.Windows.Visibility.Visible;
					break;
				}
			}
		}

        private void OnClickDisplayListButton(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;

            if (checkBox != null && this.m_wndParent != null) {
                // IsChecked.Value assumes a two-state check box. A null (indeterminate) state
                // would throw InvalidOperationException. The same holds in
                // OnClickEnableScalerButton.
                if (checkBox.IsChecked.Value) {
                    // Checked sends ANI_WND_LARGE and unchecked sends ANI_WND_SMALL to the parent.
                    // The page itself changes nothing here.
                    this.m_wndParent.RunCommand(MainWindow.UI_COMMAND.ANI_WND_LARGE, null);
                }
                else {
                    this.m_wndParent.RunCommand(MainWindow.UI_COMMAND.ANI_WND_SMALL, null);
                }
            }
        }

        private void OnClickEnableScalerButton(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;

            if (checkBox != null && this.m_wndParent != null) {
                if (checkBox.IsChecked.Value) {
                    // The choice goes to the parent and is mirrored at once in the existing rows,
                    // without rebuilding the list.
                    this.m_wndParent.RunCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, true);
                    this.ChangeResolutionList(true);
                }
                else {
                    this.m_wndParent.RunCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, false);
                    this.ChangeResolutionList(false);
                }
            }
        }

        /// <summary>
        /// Recomputes each row's status in place. The view updates through each row's change
        /// notifications rather than through a new collection.
        /// </summary>
        private void ChangeResolutionList(bool bEnableScaler) {
            // Scaler on: any native or scaled support counts as full SUPPORT. For example, a row
            // with bSupportOriginSource false and bSupportScaleredSource true becomes SUPPORT and
            // shows "→ " followed by its strDownScale value.
            if (bEnableScaler) {
                foreach (ViewModel.ResolutionInfoViewModel item in this.ResolutionListViewModel.listResolution) {
                    if (item.bSupportOriginSource || item.bSupportScaleredSource) {
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    }
                    else {
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    }
                    // Only scaled-only rows get the arrow text. Rows with native support keep
                    // whatever strDownScaleFrameRate they already had.
                    if (!item.bSupportOriginSource && item.bSupportScaleredSource) {
                        item.strDownScaleFrameRate = "→ " + item.strDownScale;
                        item.bIsShowScaledInfo = true;
                    }
                }
            }
            else {
                // Scaler off: uses the same mapping as the initial load, and every row's scaled
                // text is cleared and hidden.
                foreach (ViewModel.ResolutionInfoViewModel item in this.ResolutionListViewModel.listResolution) {
                    if (item.bSupportOriginSource) {
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    }
                    else if (item.bSupportScaleredSource) {
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.PART_SUPPORT;
                    }
                    else {
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    }
                    item.strDownScaleFrameRate = "";
                    item.bIsShowScaledInfo = false;
                }
            }
        }

		private void ReportPlatformDiagnosisResult(PlatformInfoUtil oUtil) {
			string strResult = string.Empty;
			// Clears earlier inlines so that a repeat call does not append a second copy of the
			// specs.
			this.tbContent.Inlines.Clear();
			PlatformInfo info = oUtil.Info;
			// Duplicates are removed using USB_INFO's default equality. The Count of the
			// deduplicated list is the number shown in tbSubTitle2.
			info.USBInfo = System.Linq.Enumerable.ToList<USB_INFO>(System.Linq.Enumerable.Distinct<USB_INFO>(info.USBInfo));
			string strSpecFormat = "{0} {1} GB ({2})\r";
			// Memory below 1 GB is shown in MB. For example, 0.5 becomes (int)(0.5 × 1024) = 512
			// and the format switches to MB. A value of 0 or less stays in GB.
			if (info.PCInfo.dMemory > 0.0 && info.PCInfo.dMemory < 1.0) {
				info.PCInfo.dMemory = (int)(info.PCInfo.dMemory * 1024.0);
				strSpecFormat = "{0} {1} MB ({2})\r";
			}
			this.tbSubTitle.Text = this.TryFindResource("LAB_SYSTEM_INFO") as string;
			this.tbVersion.Text = "ver." + Singleton.CompatiblityList.ListVersion;
			this.tbContent.Inlines.Add(string.Format("{0} {1}\r", this.TryFindResource("LAB_PLATFORM") as string, info.PCInfo.strPlatform));
			this.tbContent.Inlines.Add(string.Format("{0} {1}\r", this.TryFindResource("LAB_PROCESSOR") as string, info.PCInfo.strProcessor));
			this.tbContent.Inlines.Add(string.Format("{0} {1}\r", this.TryFindResource("LAB_GRAPHICS_CARD") as string, info.PCInfo.strGraphicsCard));
			// Placeholder {2} is nSpeedTestTime, turned into text by string.Concat.
			this.tbContent.Inlines.Add(string.Format(strSpecFormat, this.TryFindResource("LAB_MEMORY") as string, info.PCInfo.dMemory, string.Concat(info.PCInfo.nSpeedTestTime)));
			// The OS note appears only when a product name is known and does not contain "10". A
			// null name adds nothing.
			if (info.PCInfo.oSystemInfo.strOsProductName != null && !info.PCInfo.oSystemInfo.strOsProductName.Contains("10")) {
				this.tbContent.Inlines.Add(string.Format("{0}  \r", this.TryFindResource("LAB_HOST_CTRL_NOT_WIN10_ISSUE") as string));
			}
			COMPARE_RESULT ePCResult = oUtil.PCResult;
			// string.Concat writes the enum value's name to the debug log.
			HCDebug.LogToFileWithTime(string.Concat(ePCResult));
			switch (ePCResult) {
			case COMPARE_RESULT.ALL_ALLOW:
				this.SetPageViewModel(PAGE_RESULT.RESULT_PC_SUPPORT);
				// ALL_ALLOW reuses the 1080P conclusion text with every "1080P" and "1080p"
				// replaced by "4K". The processor line is appended only for scores below 7500.
				strResult = (this.TryFindResource("LAB_1080P_CONCLUSTION") as string);
				strResult = strResult.Replace("1080P", "4K").Replace("1080p", "4K");
				if (info.PCInfo.dProcessorPoint < 7500.0) {
					strResult = strResult + "\r" + string.Format(this.TryFindResource("LAB_1080P_NEED_WITH_DISPLAYCARD") as string, oUtil.Device);
				}
				// Format fills {0} with the device name. The appended processor line was already
				// formatted on its own.
				this.tbConclusion.Text = string.Format(strResult, oUtil.Device) + "\r";
				break;
			case COMPARE_RESULT.PART_A_ALLOW:
				this.SetPageViewModel(PAGE_RESULT.RESULT_PC_NOT_SUPPORT);
				strResult = (this.TryFindResource("LAB_720P_CONCLUSTION") as string);
				// Order matters here: 1080P is turned into 4K before 720P is turned into 1080P. So
				// "720P or 1080P" becomes "1080P or 4K". In the reverse order, the 720P would end
				// up as 4K.
				strResult = strResult.Replace("1080P", "4K").Replace("1080P", "4K");
				strResult = strResult.Replace("1080p", "4K").Replace("1080p", "4K");
				strResult = strResult.Replace("720P", "1080P").Replace("720p", "1080p");
				this.tbConclusion.Text = string.Format(strResult, oUtil.Device) + "\r";
				break;
			case COMPARE_RESULT.PART_B_ALLOW:
				this.SetPageViewModel(PAGE_RESULT.RESULT_PC_NOT_SUPPORT);
				// PART_B_ALLOW shows the 720P conclusion unchanged.
				strResult = (this.TryFindResource("LAB_720P_CONCLUSTION") as string);
				this.tbConclusion.Text = string.Format(strResult, oUtil.Device) + "\r";
				break;
			case COMPARE_RESULT.NOT_SUPPORT: {
				this.SetPageViewModel(PAGE_RESULT.RESULT_PC_NOT_SUPPORT);
				strResult = (this.TryFindResource("LAB_OTHER_CONCLUSTION") as string) + "\r";
				// Regex.Split also returns captured groups, so "A{B}C" splits into "", "A", "B",
				// "C", "". strRet[1] is the prefix and strRet[3] the suffix, and the braced part is
				// replaced by the LAB_SPEC_LINK run. The resource must hold a {…} pair on one
				// line; without a match, strRet[1] throws IndexOutOfRangeException. The greedy
				// prefix uses the last '{'.
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?<prefix>.*)\\{(?<web>.*)\\}(?<postfix>.*)");
				string[] strRet = regex.Split(strResult);
				this.tbConclusion.Inlines.Add(new System.Windows.Documents.Run(strRet[1]));
				strResult = (this.TryFindResource("LAB_SPEC_LINK") as string);
				System.Windows.Documents.Hyperlink hyperlink = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(strResult));
				hyperlink.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x22, 0x6F, 0xF6));
				hyperlink.Click += (s, args) => {
					// The link target is chosen at click time by GetSpecificationsLink, from the
					// current culture and the device name.
					System.Diagnostics.Process.Start(this.GetSpecificationsLink(oUtil.Device));
				};
				this.tbConclusion.Inlines.Add(hyperlink);
				this.tbConclusion.Inlines.Add(new System.Windows.Documents.Run(strRet[3]));
				break;
			}
			}
			// The {0} in LAB_HOST_CTRL_INFO receives the controller count after deduplication.
			strResult = (this.TryFindResource("LAB_HOST_CTRL_INFO") as string);
			this.tbSubTitle2.Text = string.Format(strResult, info.USBInfo.Count);
			strResult = (this.TryFindResource("LAB_HOST_CTRL_CONTACT_US") as string);
			// Without a contact label there is nothing to link, so the raw report is shown and the
			// method ends early.
			if (string.IsNullOrWhiteSpace(strResult)) {
				this.tbContent2.Inlines.Add(oUtil.Report);
				return;
			}
			try {
				// Braces are stripped from the report so that the appended {label} is the only
				// brace pair ChangeHyperLinkColor sees. For example, report "A{x}B" and label
				// "Help" give "AxB{Help}".
				string strDataWords = oUtil.Report.Replace("{", "").Replace("}", "") + "{" + strResult + "}";
				string strCultureName = System.Globalization.CultureInfo.CurrentCulture.Name;
				// This is the default link. Only zh-CN, ja-JP and en-US take a URL from the device
				// list, and a blank URL falls back to this default.
				string strLink = "https://www.vendor.example/gaming/technical_support";
				if (strCultureName != null) {
					if (!(strCultureName == "zh-CN")) {
						if (!(strCultureName == "ja-JP")) {
							if (strCultureName == "en-US") {
								strLink = Singleton.CurrentDeviceList.urlInfo.strUrlEnUS;
							}
						}
						else {
							strLink = Singleton.CurrentDeviceList.urlInfo.strUrlJaJP;
						}
					}
					else {
						strLink = Singleton.CurrentDeviceList.urlInfo.strUrlCnCN;
					}
				}
				if (string.IsNullOrWhiteSpace(strLink)) {
					strLink = "https://www.vendor.example/gaming/technical_support";
				}
				// Renders the report as plain text followed by the contact label as a hyperlink to
				// strLink.
				this.ChangeHyperLinkColor(ref this.tbContent2, strDataWords, strLink);
			}
			catch (System.Exception) {
				// Any exception while building the link, such as from a missing device list,
				// resets the block to the plain report.
				this.tbContent2.Text = "";
				this.tbContent2.Inlines.Add(oUtil.Report);
			}
		}

		private string GetSpecificationsLink(string strDevice) {
			// ja-JP takes precedence over the device name: every device gets the same page for
			// that culture. Otherwise the name must equal one of the listed strings under
			// string.Compare, which is case-sensitive, or the general site is returned.
			if (System.Globalization.CultureInfo.CurrentCulture != null && !string.IsNullOrWhiteSpace(System.Globalization.CultureInfo.CurrentCulture.Name) && System.Globalization.CultureInfo.CurrentCulture.Name.Equals("ja-JP")) {
				return "https://www.vendor-jp.example/maintenance/index.html";
			}
			if (string.Compare(strDevice, "CV710") == 0) {
				return "http://gamerzone.vendor.example/game_capture/extremecap_u3/purchasing";
			}
			if (string.Compare(strDevice, "GC550 / GC551") == 0) {
				return "http://gamerzone.vendor.example/products/live_gamer_series/live_gamer_extreme/specification";
			}
			if (string.Compare(strDevice, "GC573") == 0) {
				return "https://www.vendor.example/gaming/support_faq/live_gamer_4k_gc573#faq_part";
			}
			return "http://gamerzone.vendor.example";
		}

        /// <summary>
        /// Splits strDataWords into prefix, link text and postfix around the first {…} pair and
        /// adds them as three inlines, the middle one a hyperlink to strLink. For example, "See
        /// {help} now" gives prefix "See ", link "help" and postfix " now". Without a '{' followed
        /// by a '}', the exceptions thrown below are caught and the whole text is added as one
        /// plain run.
        /// </summary>
        public void ChangeHyperLinkColor(ref System.Windows.Controls.TextBlock refTextBlock, string strDataWords, string strLink) {
            try {
                if (refTextBlock == null)
                {
                    return;
                }
                
                if (string.IsNullOrEmpty(strLink)) {
                    // URL is empty
                    strLink = "http://www.vendor.example";
                }
                // Setting Text to empty clears any existing inlines before the new runs are added.
                refTextBlock.Text = "";
                string strPrefix = "";
                string strPostfix = "";
                string strLinkText = "";
                string[] strOpenSplit = strDataWords.Split('{');

                if (strOpenSplit == null || strOpenSplit.Length < 2) {
                    throw new System.Exception("No char '{'");
                }
                // Only the segment after the first '{' is searched, so text after a second '{' is
                // not shown.
                string[] strCloseSplit = strOpenSplit[1].Split('}');
                if (strCloseSplit == null || strCloseSplit.Length < 2) {
                    throw new System.Exception("No char '}'");
                }
                if (strOpenSplit.Length >= 1) {
                    strPrefix = strOpenSplit[0];
                }
                if (strCloseSplit.Length >= 1) {
                    strLinkText = strCloseSplit[0];
                }
                // The postfix is kept only when that segment has exactly one '}'. With more, the
                // postfix stays empty.
                if (strCloseSplit.Length == 2) {
                    strPostfix = strCloseSplit[1];
                }
                System.Windows.Documents.Run runPrefix = new System.Windows.Documents.Run(strPrefix);
                runPrefix.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFE6E6E6"));
                refTextBlock.Inlines.Add(runPrefix);
                System.Windows.Documents.Hyperlink hyperlink = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(strLinkText) {
                    Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF3297FB"))
                });
                // new Uri throws UriFormatException for a string that is not an absolute URI, and
                // that exception lands in the catch.
                hyperlink.NavigateUri = new System.Uri(strLink);
                // A Hyperlink in a plain TextBlock does not navigate by itself. OpenWebEvent
                // starts the URI when RequestNavigate fires.
                hyperlink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.OpenWebEvent);
                refTextBlock.Inlines.Add(hyperlink);
                System.Windows.Documents.Run runPostfix = new System.Windows.Documents.Run(strPostfix);
                runPostfix.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFE6E6E6"));
                refTextBlock.Inlines.Add(runPostfix);
            } catch (System.Exception) {
                System.Windows.Documents.Run runPlain = new System.Windows.Documents.Run(strDataWords);
                runPlain.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFE6E6E6"));
                refTextBlock.Inlines.Add(runPlain);
            }
            return;
        }

		private void OpenWebEvent(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
			try {
				System.Windows.Documents.Hyperlink hyperlink = sender as System.Windows.Documents.Hyperlink;
				System.Uri navigateUri = hyperlink.NavigateUri;
				// The event is marked handled only after the start succeeds. Any failure is
				// swallowed, so a bad link does not throw out of the click.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(navigateUri.AbsoluteUri));
				e.Handled = true;
			}
			catch (System.Exception) {
			}
		}

    }
}
