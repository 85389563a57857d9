/*
 * Drives a firmware-update page for PMS devices with two slots, left and right, each with its own
 * labels, status text, indicators and update button. DeviceRefresh takes the current device list
 * and either resets both slots to a disconnected look or assigns PMS devices to the slots, after
 * which UpdateButtonSwitch fills in their labels. A slot's button checks the device connection and
 * starts CallTimerThread, whose callback reports progress, success or failure; it drives
 * UpdateState, the slot's flags and a delayed return of the button to its INIT look. TurnOn_Off
 * and DisconnectWork walk a slot's layout tree to enable or disable its controls, skipping
 * elements picked out by StyleId. The isCancelUpdate flag links the failure path and
 * DeviceRefresh, so the next empty refresh after a failed update shows no disconnect popup.
 */
using Plugin.Clipboard;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.ResultCode;
using DeviceApp.Model;
using Newtonsoft.Json;
using System.Threading;
using Rg.Plugins.Popup.Services;
using DeviceApp.Component;
using DeviceApp.OBD2.Elm327;
using DeviceApp.Model.Projo;
using DeviceApp.Model.Unit;
using DeviceApp.Model.Elm327.Base;
using DeviceApp.View.Popup;
using System.Runtime.CompilerServices;
using DeviceApp.Component.DeviceManager;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S004PMSFirmwareUpdate : ControlAppContentPage
    {

        public S004PMSFirmwareUpdate()
        {
            // Builds the XAML-declared controls (leftIndicator, rightUpdateButton, progressBar and
            // the rest) that every other method here reads or writes, so it must run before any of
            // them.
            InitializeComponent();
        }

        /// <summary>
        /// 左側更新按鈕是否可執行
        /// </summary>
        private Boolean isLeftUpdateExecuted = false;

        /// <summary>
        /// 左側更新按鈕啓動中
        /// </summary>
        private Boolean isLeftUpdateEnabled = false;

        /// <summary>
        /// 左側更新物件
        /// </summary>
        private OBD2DeviceUpdateObj leftObject;

        /// <summary>
        /// 右側更新按鈕是否可執行
        /// </summary>
        private Boolean isRightUpdateExecuted = false;

        /// <summary>
        /// 右側更新按鈕啓動中
        /// </summary>
        private Boolean isRightUpdateEnabled = false;

        /// <summary>
        /// 右側更新物件
        /// </summary>
        private OBD2DeviceUpdateObj rightObject;

        /// <summary>
        /// 判斷是否開啓更新按鈕
        /// </summary>
        private void UpdateButtonSwitch()
        {
            // 取得左側物件
            if (leftObject != null && CommValueUtil.IsDevicePMS(leftObject.model))
            {
                // Runs only when a PMS device is assigned to the left slot; when leftObject is
                // null or not a PMS model, the slot's labels stay as they were, which is how the
                // placeholder text from DeviceRefresh survives.
                TurnOn_OffIndicator(leftIndicator, false);
                TurnOn_OffIndicator(leftIcon, true);

                leftDeviceId.Text = leftObject.SerialId;
                
                leftIcon.Source = ImageSource.FromFile(leftObject.icon);
                // The connected message is shown without checking the link here; the real
                // connection check happens only when the update button is pressed, in
                // LeftFirmwareUpdateHandle.
                leftState.Text = CommValueUtil.GetDeviceStateMsg(CommValue.DEVICE_STATE_CONN);
                leftModelNumber.Text = leftObject.model;
            }

            // 取得右側物件
            if (rightObject != null && CommValueUtil.IsDevicePMS(rightObject.model))
            {
                // Same as the left slot: hide the busy indicator, show the icon and fill the
                // labels from rightObject.
                TurnOn_OffIndicator(rightIndicator, false);
                TurnOn_OffIndicator(rightIcon, true);

                rightDeviceId.Text = rightObject.SerialId;
                rightIcon.Source = ImageSource.FromFile(rightObject.icon);
                rightState.Text = CommValueUtil.GetDeviceStateMsg(CommValue.DEVICE_STATE_CONN);
                rightModelNumber.Text = rightObject.model;
            }
        }

        /// <summary>
        /// 取消更新導致顯示錯誤
        /// </summary>
        private bool isCancelUpdate = false;

        /// <summary>
        /// 清除裝置狀態
        /// </summary>
        /// <param name="newDevices"></param>
        public void DeviceRefresh(List<OBD2DeviceUpdateObj> newDevices)
        {
            // The loading overlay is closed before either branch, so the page is usable whether
            // devices were found or not.
            LoadingHelper.CloseLoading();

            // An empty list means no device can be updated: both slots return to placeholder text
            // and disabled controls, and both executed flags are cleared. A null list would throw
            // on Count.
            if (newDevices.Count == 0)
            {
                // Without a device, the model label falls back to the generic name in
                // CommValue.DEVICE_NAME_SSP.
                leftModelNumber.Text = CommValue.DEVICE_NAME_SSP;
                leftDeviceId.Text = "- - - - - - - -";
                // Besides disabling the slot's controls, DisconnectWork resets the state text,
                // indicators and update buttons of both sides each time it runs.
                DisconnectWork(leftDevice);
                rightModelNumber.Text = CommValue.DEVICE_NAME_SSP;
                rightDeviceId.Text = "- - - - - - - -";
                DisconnectWork(rightDevice);
                isLeftUpdateExecuted = false;
                isRightUpdateExecuted = false;
                // isCancelUpdate is set by the failure branch of the update callbacks; when it is
                // set, the failure has already been shown, so no disconnect popup is pushed.
                if (!isCancelUpdate)
                {
                    PopupNavigation.Instance.PushAsync(new ErrorCA600Popup(CommValue.UPDATE_DEVICE_DISCONECT));
                }

                // The flag is consumed here, so only the first empty refresh after a failure stays
                // silent; later ones show the popup again.
                isCancelUpdate = false;
            }
            else
            { // 取得設備列表所有設備
                leftObject = null;
                rightObject = null;
                // Non-PMS devices are skipped; the first PMS device goes left and every later one
                // overwrites right. With PMS devices A, B and C in that order, the result is left
                // = A, right = C.
                foreach (var newDevice in newDevices)
                {
                    if (CommValueUtil.IsDevicePMS(newDevice.model))
                    {
                        // Both sides are cleared before the loop, so each refresh assigns the
                        // sides from the current list only.
                        if (leftObject == null)
                        {
                            leftObject = newDevice;
                        }
                        else
                        {
                            rightObject = newDevice;
                        }
                    }
                }

            }

            // 判斷是否開啓更新按鈕
            UpdateButtonSwitch();
        }

        /// <summary>
        /// 左側更新按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LeftUpdate_Button(object sender, EventArgs e)
        {
            // 取得更新韌體版本
            checkLatestVersion();
            // 判斷是左或右更新
            isLeftUpdateExecuted = true;
            // A fresh attempt clears isCancelUpdate, so a real disconnect during this run will
            // show its popup. checkLatestVersion runs before the connection check.
            isCancelUpdate = false;
            LeftFirmwareUpdateHandle();
        }

        /// <summary>
        /// 右側更新按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightUpdate_Button(object sender, EventArgs e)
        {
            // 取得更新韌體版本
            checkLatestVersion();
            // 判斷是左或右更新
            isRightUpdateExecuted = true;
            isCancelUpdate = false;
            RightFirmwareUpdateHandle();
        }

        /// <summary>
        /// 處理左側韌體更新
        /// </summary>
        private void LeftFirmwareUpdateHandle()
        {
            // Only a connected device starts at once. Otherwise the flags are reset and an error
            // popup gets LeftComFirmwareUpdateHandle as its action, which goes straight to the
            // update without repeating this connection check.
            if (OBD2DeviceManager.Instance.IsDeviceConnected(leftObject))
            {
                // The enabled flag is set before the shared handler starts, which sets it again as
                // its own first step.
                isLeftUpdateEnabled = true;
                LeftComFirmwareUpdateHandle();
            }
            else
            {
                isLeftUpdateExecuted = false;
                isLeftUpdateEnabled = false;
                PopupNavigation.Instance.PushAsync(new ErrorCA600Popup(CommValue.UPDATE_DEVICE_DISCONECT, new Action(LeftComFirmwareUpdateHandle)));
            }
        }

        /// <summary>
        /// 處理右側韌體更新
        /// </summary>
        private void RightFirmwareUpdateHandle()
        {
            // Mirror of the left side: a connected device starts at once; otherwise the flags are
            // reset and the popup gets RightComFirmwareUpdateHandle as its action.
            if (OBD2DeviceManager.Instance.IsDeviceConnected(rightObject))
            {
                isRightUpdateEnabled = true;
                RightComFirmwareUpdateHandle();
            }
            else
            {
                isRightUpdateExecuted = false;
                isRightUpdateEnabled = false;
                PopupNavigation.Instance.PushAsync(new ErrorCA600Popup(CommValue.UPDATE_DEVICE_DISCONECT, new Action(RightComFirmwareUpdateHandle)));

            }
        }

        /// <summary>
        /// 讀取左側進度
        /// </summary>
        double leftProgress =0;

        /// <summary>
        /// 共用處理左側韌體更新
        /// </summary>
        private void LeftComFirmwareUpdateHandle()
        {
            // Order matters: the clipboard is cleared, the slot's controls are enabled, the button
            // is set to INIT and the busy indicator is shown before the update thread starts and
            // can report back.
            resetClipboard();
            isLeftUpdateEnabled = true;
            // Enables the left layout's controls, except the icons and labels that TurnOn_Off
            // skips by StyleId.
            TurnOn_Off(leftDevice, true);

            UpdateState(leftUpdateButton, StreamStateObj.State.INIT);
            TurnOn_OffIndicator(leftIndicator, true);
            TurnOn_OffIndicator(leftStateIcon, false);

            // Every control change inside the callback is posted with
            // Device.BeginInvokeOnMainThread, so it runs on the main thread whatever thread
            // reports back.
            this.CallTimerThread("", leftObject, callBack =>
             {
                 // Each reported Progress value is added into leftProgress; the left callback does
                 // not write progressBar.
                 leftProgress += callBack.Progress;
                 // Three outcomes: Done means success; not done with state UPDATE_DOING means
                 // still running and only the status text changes; any other state is a failure.
                 if (callBack.Done)
                 { // 更新完成
                     double secondTimer =  ((CommValue.UPDATE_RERUN_TIME * updateTimerCount) / 1000);
                     // eventTiming is cleared on completion, the same as in UpdateState's
                     // UPDATE_SUCCCESS and UPDATE_FAILED cases.
                     eventTiming =false;

                     Device.BeginInvokeOnMainThread(() =>
                     {
                         TurnOn_OffIndicator(leftIndicator, false);
                         TurnOn_OffIndicator(leftStateIcon, true);

                         // UPDATE_SUCCCESS hides the button; clearing both flags lets the slot
                         // start another update later.
                         UpdateState(leftUpdateButton, StreamStateObj.State.UPDATE_SUCCCESS);
                         isLeftUpdateExecuted = false;
                         isLeftUpdateEnabled = false;

                         // Success text uses COLOR_TEXT_003 and failure text uses COLOR_TEXT_002,
                         // so the two outcomes look different.
                         leftState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_SUCESS);
                         leftState.TextColor = CommValue.COLOR_TEXT_003;
                     });

                     // A pool task sleeps for MOMENT_RESULT_DURATION and then posts the INIT
                     // reset, so the result stays visible for a moment without blocking the UI
                     // thread.
                     Task.Factory.StartNew(delegate {

                         Thread.Sleep(CommValue.MOMENT_RESULT_DURATION);
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             UpdateState(leftUpdateButton, StreamStateObj.State.INIT);
                         });
                     });
                 }
                 else
                 { // 更新進行中
                     // In-progress reports change only the status text; indicators and the button
                     // stay as they are.
                     if (callBack.State == StreamStateObj.State.UPDATE_DOING)
                     {
                         Device.BeginInvokeOnMainThread(() =>
                         {
                         leftState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_UPDATIN);

                         });

                     }
                     else
                     {
                         // Failure: indicators switch, flags clear, isCancelUpdate is set so the
                         // next empty DeviceRefresh skips its popup, PopupSetupMode runs, and the
                         // device is disconnected last.
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             TurnOn_OffIndicator(leftIndicator, false);
                             TurnOn_OffIndicator(leftStateIcon, true);

                             // UPDATE_FAILED also zeros progressBar and restores the button's
                             // title, colours, style and enabled state.
                             UpdateState(leftUpdateButton, StreamStateObj.State.UPDATE_FAILED);
                             isLeftUpdateExecuted = false;
                             isLeftUpdateEnabled = false;
                             isCancelUpdate = true;

                             leftState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_FAIL);
                             leftState.TextColor = CommValue.COLOR_TEXT_002;
                             this.PopupSetupMode();
                             // The disconnect runs inside the posted action, after the failure
                             // look has been applied on the main thread.
                             OBD2DeviceManager.Instance.Disconnect(leftObject);
                         });

                         // After MOMENT_RESULT_DURATION the delayed reset also zeros progressBar
                         // and empties DownloadMSG, clearing what the failure left on screen.
                         Task.Factory.StartNew(delegate {

                             Thread.Sleep(CommValue.MOMENT_RESULT_DURATION);
                             Device.BeginInvokeOnMainThread(() =>
                             {
                                 UpdateState(leftUpdateButton, StreamStateObj.State.INIT);
                                 progressBar.Progress = 0d;
                                 DownloadMSG.Text = "";

                             });
                         });

                     }

                     // Runs for every callback that is not Done, whether its state is UPDATE_DOING
                     // or a failure.
                     cancellationTokenSource.Cancel();
                 }
             });
        }

        /// <summary>
        /// 共用處理右側韌體更新
        /// </summary>
        private void RightComFirmwareUpdateHandle()
        {
            // Same start sequence as the left side: clear the clipboard, enable the right layout,
            // set the button to INIT and show the busy indicator before the thread starts.
            resetClipboard();
            isRightUpdateEnabled = true;
            TurnOn_Off(rightDevice, true);

            UpdateState(rightUpdateButton, StreamStateObj.State.INIT);
            TurnOn_OffIndicator(rightIndicator, true);
            TurnOn_OffIndicator(rightStateIcon, false);

            // The right side passes the device's ConnectCode, and its callback writes each
            // Progress value straight into the shared progressBar before adding it to
            // rightProgress.
            this.CallTimerThread(rightObject.ConnectCode, rightObject, callBack =>
            {
                  progressBar.Progress = callBack.Progress;
                  rightProgress += callBack.Progress;
                  if (callBack.Done)
                  { // 更新完成
                      // Success path mirrors the left one: indicators switch, the button is hidden
                      // by UPDATE_SUCCCESS, flags clear, and a delayed task restores INIT.
                      double secondTimer =  ((CommValue.UPDATE_RERUN_TIME * updateTimerCount) / 1000);
                      eventTiming =false;

                      Device.BeginInvokeOnMainThread(() =>
                      {
                          TurnOn_OffIndicator(rightIndicator, false);
                          TurnOn_OffIndicator(rightStateIcon, true);

                          UpdateState(rightUpdateButton, StreamStateObj.State.UPDATE_SUCCCESS);
                          isRightUpdateExecuted = false;
                          isRightUpdateEnabled = false;

                          rightState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_SUCESS);
                          rightState.TextColor = CommValue.COLOR_TEXT_003;
                      });

                      Task.Factory.StartNew(delegate {

                          Thread.Sleep(CommValue.MOMENT_RESULT_DURATION);
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              UpdateState(rightUpdateButton, StreamStateObj.State.INIT);
                          });
                      });
                  } else { // 更新進行中
                      // Only UPDATE_DOING counts as still running; every other state not marked
                      // Done is handled as a failure below.
                      if (callBack.State == StreamStateObj.State.UPDATE_DOING)
                      {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              rightState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_UPDATIN);

                          });

                      } else {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              TurnOn_OffIndicator(rightIndicator, false);
                              TurnOn_OffIndicator(rightStateIcon, true);
                              // On the right side the failure reason from the callback is shown in
                              // DownloadMSG until the delayed reset empties it.
                              DownloadMSG.Text = callBack.Reason;
                              DownloadMSG.TextColor = CommValue.COLOR_TEXT_003;
                              UpdateState(rightUpdateButton, StreamStateObj.State.UPDATE_FAILED);
                              isRightUpdateExecuted = false;
                              isRightUpdateEnabled = false;
                              isCancelUpdate = true;

                              rightState.Text = LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_FAIL);
                              rightState.TextColor = CommValue.COLOR_TEXT_002;
                              this.PopupSetupMode();
                              OBD2DeviceManager.Instance.Disconnect(rightObject);
                          });

                          Task.Factory.StartNew(delegate {

                              Thread.Sleep(CommValue.MOMENT_RESULT_DURATION);
                              Device.BeginInvokeOnMainThread(() =>
                              {
                                  UpdateState(rightUpdateButton, StreamStateObj.State.INIT);
                                  progressBar.Progress = 0d;
                                  DownloadMSG.Text = "";

                              });
                          });

                      }

                      // As on the left, this runs for every callback that is not Done, including
                      // in-progress reports.
                      cancellationTokenSource.Cancel();
                  }
              });
        }

        /// <summary>
        /// 更新狀態
        /// EX: 檢測中，準備升級更新以及升級成功、失敗                                                                 
        /// </summary>
        /// <param name="state"></param>
        void UpdateState(Button button, StreamStateObj.State state)
        {
            // Maps an update state onto the given button and the page: INIT and UPDATE_FAILED
            // restyle and enable the button, UPDATE_SUCCCESS hides it, and any state not listed
            // changes nothing.
            switch (state)
            {
                // INIT gives the button its update title, COLOR_BACKGROUND_007 fill and border,
                // white style, and enables it.
                case StreamStateObj.State.INIT:
                    // 啓動更新按鈕
                    button.Text = LanguageLabel.getValue(LanguageKey.UPDATE_BUTTON_TITLE);
                    button.BackgroundColor = CommValue.COLOR_BACKGROUND_007;
                    button.BorderColor = CommValue.COLOR_BACKGROUND_007;
                    button.Style = CommValue.BUTTON_STYLE_WHITE;
                    button.IsEnabled = true;
                    break;
                // DIAGNOSIS starts another timer thread for rightObject, whichever button is
                // passed; its callback re-enters UpdateState with UPDATE_SUCCCESS when Done and
                // UPDATE_FAILED for every other report.
                case StreamStateObj.State.DIAGNOSIS:
                    text(LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_UPDATIN));
                    this.CallTimerThread(rightObject.ConnectCode,  rightObject, callBack =>
                    {
                        if (callBack.Done) { UpdateState(button, StreamStateObj.State.UPDATE_SUCCCESS); } else { UpdateState(button, StreamStateObj.State.UPDATE_FAILED); }
                    });
                    progress(0.0f);
                    break;
                case StreamStateObj.State.UPDATE_DOING:
                    text(LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_UPDATIN));

                    progress(0.0f);
                    break;
                // Success clears eventTiming and hides the button instead of disabling it.
                case StreamStateObj.State.UPDATE_SUCCCESS:
                    double secondTimer = (CommValue.UPDATE_RERUN_TIME * updateTimerCount) / 1000;
                    eventTiming = false;
                    button.IsVisible = false;
                    text(LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_SUCESS));
                    progress(1.0f);

                    break;
                // Failure clears eventTiming, zeros the progress bar, restores the INIT look so
                // the user can retry, and then calls PopupSetupMode.
                case StreamStateObj.State.UPDATE_FAILED:
                    eventTiming = false;
                    text(LanguageLabel.getValue(LanguageKey.DEVICE_UPDATE_FAIL));
                    progress(0.0f);
                    ClearUpdateProgress();

                    button.Text = button.Text = LanguageLabel.getValue(LanguageKey.UPDATE_BUTTON_TITLE);
                    button.BackgroundColor = CommValue.COLOR_BACKGROUND_007;
                    button.BorderColor = CommValue.COLOR_BACKGROUND_007;
                    button.Style = CommValue.BUTTON_STYLE_WHITE;
                    button.IsEnabled = true;
                    this.PopupSetupMode();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 寫入進度 / 更新失敗則為0
        /// </summary>
        /// <param name="progress"></param>
        /// 

        private void progress(double progress)
        {
        }

        /// <summary>
        /// 寫入更新資訊 / 更新失敗則為""
        /// </summary>
        /// <param name="message"></param>
        void text(string message)
        {
        }

        /// <summary>
        /// 更新畫面進度
        /// </summary>
        void ClearUpdateProgress()
        {
            // progressBar is a single bar shared by both slots, so clearing it also clears what
            // the other slot shows.
            progressBar.Progress = 0;

        }

        /// <summary>
        /// 將剪貼簿清空
        /// 確保尚未更新前送出更新訊號後，剪貼簿不會有更新指令觸發
        /// </summary>
        private void resetClipboard()
        {
            // Writes an empty string through Plugin.Clipboard's cross-platform clipboard.
            CrossClipboard.Current.SetText("");
        }

        /// <summary>
        /// 判斷是非開啓開關
        /// </summary>
        /// <param name="component"></param>
        /// <param name="SwitchFlag"></param>
        private void TurnOn_Off(Layout<Xamarin.Forms.View> component, bool SwitchFlag)
        {

            // Walks the layout tree depth first and sets IsEnabled on leaf controls to SwitchFlag;
            // BoxView is left unchanged, and images and labels are skipped when their StyleId is
            // on the excluded list.
            foreach (var view in component.Children)
            {

                if (view is Layout<Xamarin.Forms.View>)
                {
                    // Nested layouts are walked recursively, so controls at any depth under the
                    // slot layout are reached.
                    TurnOn_Off((Layout<Xamarin.Forms.View>)view, SwitchFlag);
                }
                else if (view is VisualElement)
                {
                    if (view is Entry)
                    {
                        ((Entry)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is Picker)
                    {
                        ((Picker)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is DatePicker)
                    {
                        ((DatePicker)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is TimePicker)
                    {
                        ((TimePicker)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is Button)
                    {
                        ((Button)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is Stepper)
                    {
                        ((Stepper)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is Slider)
                    {
                        ((Slider)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is BoxView)
                    {

                    }
                    else if (view is Image)
                    {
                        // The device and state icons keep their current IsEnabled, because
                        // UpdateButtonSwitch and the update callbacks set their visibility on
                        // their own.
                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("leftIcon"))
                            {
                                continue;
                            }
                        }
                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("rightIcon"))
                            {
                                continue;
                            }
                        }
                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("leftStateIcon"))
                            {
                                continue;
                            }
                        }
                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("rightStateIcon"))
                            {
                                continue;
                            }
                        }
                        ((Image)view).IsEnabled = SwitchFlag;
                    }
                    else if (view is Label)
                    {
                        // The version labels and NextLayout are skipped; any other label with a
                        // StyleId gets SwitchFlag, and a label without a StyleId is left
                        // unchanged.
                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("latestVersionNo"))
                            {
                                continue;
                            }
                        }

                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("selectedVersionNo"))
                            {
                                continue;
                            }
                        }

                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("NextLayout"))
                            {
                                continue;
                            }
                            else
                            {
                                ((Label)view).IsEnabled = SwitchFlag;
                            }
                        }
                    }
                    else
                    {
                        view.IsEnabled = true;
                    }
                }

            }
        }

        /// <summary>
        /// 關閉連線處理
        /// </summary>
        /// <param name="component"></param>
        private void DisconnectWork(Layout<Xamarin.Forms.View> component)
        {
            // Same walk as TurnOn_Off with everything set to false, but only the two state icons
            // are skipped (device icons are disabled too), and the DownloadMSG label has its text
            // emptied.
            foreach (var view in component.Children)
            {
                if (view is Layout<Xamarin.Forms.View>)
                {
                    DisconnectWork((Layout<Xamarin.Forms.View>)view);
                }
                else if (view is VisualElement)
                {
                    if (view is Entry)
                    {
                        ((Entry)view).IsEnabled = false;
                    }
                    else if (view is Picker)
                    {
                        ((Picker)view).IsEnabled = false;
                    }
                    else if (view is DatePicker)
                    {
                        ((DatePicker)view).IsEnabled = false;
                    }
                    else if (view is TimePicker)
                    {
                        ((TimePicker)view).IsEnabled = false;
                    }
                    else if (view is Button)
                    {
                        ((Button)view).IsEnabled = false;
                    }
                    else if (view is Stepper)
                    {
                        ((Stepper)view).IsEnabled = false;
                    }
                    else if (view is Slider)
                    {
                        ((Slider)view).IsEnabled = false;
                    }
                    else if (view is BoxView)
                    {

                    }
                    else if (view is Image)
                    {
                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("leftStateIcon"))
                            {
                                continue;
                            }
                        }

                        if (((Image)view).StyleId != null)
                        {
                            if (((Image)view).StyleId.Equals("rightStateIcon"))
                            {
                                continue;
                            }
                        }

                        ((Image)view).IsEnabled = false;
                    }
                    else if (view is Label)
                    {
                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("latestVersionNo"))
                            {
                                continue;
                            }
                        }

                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("selectedVersionNo"))
                            {
                                continue;
                            }
                        }

                        if (((Label)view).StyleId != null)
                        {
                            // DownloadMSG is emptied as well as skipped, so no stale download
                            // message stays after a disconnect.
                            if (((Label)view).StyleId.Equals("DownloadMSG"))
                            {
                                ((Label)view).Text = "";
                                continue;
                            }
                        }

                        if (((Label)view).StyleId != null)
                        {
                            if (((Label)view).StyleId.Equals("NextLayout"))
                            {
                                continue;
                            }
                            else
                            {
                                ((Label)view).IsEnabled = false;
                            }
                        }
                    }
                    else
                    {
                        view.IsEnabled = true;
                    }
                }
            }

            // 寫入連線資訊
            leftState.Text = CommValueUtil.GetDeviceStateMsg(CommValue.DEVICE_STATE_INIT);
            // After the walk, the state text, colour, indicator and state icon of both sides are
            // reset, whichever layout was passed in.
            leftState.TextColor = Color.Silver;
            leftIndicator.IsVisible = false;
            leftStateIcon.IsVisible = false;

            rightState.Text = CommValueUtil.GetDeviceStateMsg(CommValue.DEVICE_STATE_INIT);
            rightState.TextColor = Color.Silver;
            rightIndicator.IsVisible = false;
            rightStateIcon.IsVisible = false;

            // Because this runs after the walk, both update buttons end enabled in their INIT
            // look, even if the walk disabled them as Buttons in the layout.
            UpdateState(leftUpdateButton, StreamStateObj.State.INIT);
            UpdateState(rightUpdateButton, StreamStateObj.State.INIT);

            
        }
        

        
        /// <summary>
        /// 開啓指示器
        /// </summary>
        /// <param name="indicator"></param>
        /// <param name="visible"></param>
        private void TurnOn_OffIndicator(ActivityIndicator indicator, Boolean visible)
        {
            // Changes only visibility; the indicator's running state is not touched.
            indicator.IsVisible = visible;
        }

        /// <summary>
        /// 開啓指示器
        /// </summary>
        /// <param name="image"></param>
        /// <param name="visible"></param>
        private void TurnOn_OffIndicator(Image image, Boolean visible)
        {
            // Overload for images, used for the device icons and state icons, which likewise
            // changes only visibility.
            image.IsVisible = visible;
        }
    }
}
