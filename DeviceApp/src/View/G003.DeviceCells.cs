using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{

    public partial class G003 : ControlAppContentPage
    {

#if G003_4_OTHER_PRODUCT // another product's device list (Controller, DeviceModelRS); only DeviceCellTemplate below is this version's
        public Style test{
            get{
                return (Style)Resources["Border1Style"];
            }
            set{
                return;
            }
        }





        /// <summary>
        /// This hides the base Controller with the page's own type. Both get and set go through the
        /// base property, so the two always refer to the same object.
        /// </summary>
        private new Controller Controller
        {
            get
            {
                return (Controller)base.Controller;
            }
            set
            {
                base.Controller = value;
            }
        }

        /// <summary>
        /// Statuses are updated before reselecting so that the selection is drawn with the new
        /// values.
        /// </summary>
        protected void UpdateDevicesStatus(object sender, EventArgs e)
        {
            ListView.UpdateDevicesStatus();
            ListView.ReSelect();
        }



        //-------------------------------
        protected void SetDefaultDisplay()
        {
            // The list shows the devices of the controller's current device type.
            ListView.ItemsSource = Common.DeviceUtils.GetDeviceList(this.Controller.DeviceType);

            // This is a substring test on the platform name. It is true when "iOS" occurs anywhere
            // in RuntimePlatform.
            if (0 <= Device.RuntimePlatform.IndexOf(Device.iOS))
            {
                ScanDialogLabel.Margin = new Thickness(35, 33, 0, 25);

                ReloadButton.VerticalOptions = LayoutOptions.Center;
                ReloadButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                ReloadButton.Margin = new Thickness(0, 0, 45, 0);
            }
            else
            {
                ReloadButton.VerticalOptions = LayoutOptions.FillAndExpand;
                ReloadButton.HorizontalOptions = LayoutOptions.Start;
                ReloadButton.Margin = new Thickness(6.5, 0, 0, 0);
            }


        }


        /// <summary>
        /// Returns true as soon as one saved device of this type matches the current device id.
        /// Android compares against SaveDeviceId and iOS against SaveDeviceIdIOS. Other platforms
        /// and an empty list give false.
        /// </summary>
        protected bool checkLoadButton()
        {
            bool Update = false;
            //--ロード用ダイアログ処理

            foreach (Model.DeviceModelRS deviceModelRS in Model.ModelUtil.getOtherDeviceModel(this.Controller.DeviceType))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (deviceModelRS.SaveDeviceId == Common.ModelUtil.GetDeviceId())
                    {
                        Update = true;
                        break;
                    }
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    if (deviceModelRS.SaveDeviceIdIOS == Common.ModelUtil.GetDeviceId())
                    {
                        Update = true;
                        break;
                    }
                }
            }

            return Update;

        }


        public void RemoveErrorIndicator()
        {
            LogUtils.info("RemoveErrorIndicator() -------------------- start ");

            // Every listed item is assumed to be a DeviceModelRS. Clearing the status for all of
            // them before reselecting redraws the rows without error state.
            foreach (var item in ListView.ItemsSource)
            {
                Model.DeviceModelRS model = item as Model.DeviceModelRS;
                model.DeviceStatus = "";
            }
            ListView.ReSelect();
            LogUtils.info("RemoveErrorIndicator() -------------------- end   ");
        }





        protected async void ReloadButton_Clicked(object sender, EventArgs eventArgs)
        {
            LogUtils.debug("ReloadButton_Clicked()  Start");


            try
            {

                using (UserDialogs.LoadingDialog("Reloading..."))
                {


                    LogUtils.debug("loadItems() Start ");
                    // IsInit stays true only while BLE is reinitialised, the log file is deleted
                    // and the device list is cleared.
                    this.Controller.IsInit = true;


                    //-----------------------
                    await this.Controller.MessageBLE_CLS.InitializeAsync();

                    // The log file and the in-memory device list are reset before any new scan
                    // results arrive.
                    this.Controller.deleteLogFile(Controller.DeviceType);
                    this.Controller.DeviceList.Clear();

                    this.Controller.IsInit = false;

                    LogUtils.debug("loadItems() End   ");
                    




                    //-----------------------
                    if (Device.RuntimePlatform == Device.Android)
                    {

                        //--ロード用ダイアログ処理

                        Controller.DebugSpeechVoice(SpeechParameters.G003.DETECT_DEVICE_ANDROID_SCREEN);
                        DeviceDialogStart("Detecting Device");


                        //BLEアダプター取得
                        Plugin.BLE.Abstractions.Contracts.IAdapter adapter = Common.AdapterManager.Instance.getAdapter();

                        //-----------------  gwxデバイス

                        //対象のScan設定
                        Plugin.BLE.Abstractions.ScanFilterOptions scanFilterOptions = new Plugin.BLE.Abstractions.ScanFilterOptions();
                        this.Controller.setDeviceScanFilterGATT1802(scanFilterOptions, this.Controller.DeviceType);




                        await Common.AdapterManager.Instance.getAdapter().StartScanningForDevicesAsync(scanFilterOptions);
                        LogUtils.debug("Common.AdapterManager.Instance.getAdapter().StartScanningForDevicesAsync");


                        List<Model.DeviceModelRS> lstModelRS = Model.ModelUtil.getOtherDeviceModel(this.Controller.DeviceType);

                        // The Android path works only on the adapter's ConnectedDevices list after
                        // the filtered scan. It does not use any devices that the scan discovers.
                        foreach (Plugin.BLE.Abstractions.Contracts.IDevice device in adapter.ConnectedDevices)
                        {
                            
                            LogUtils.debug(this.Controller.Voice_CLS.SpeechDebugMessage("CONNECTED " + device.Name + " " + device.Id.ToString()));


                            // A connected device without a name is never matched or probed.
                            if (null != device.Name)
                            {
                                bool connectedDevice = false;

                                //接続済みだったら
                                foreach (Model.DeviceModelRS deviceModelRS in lstModelRS)
                                {
                                    // Matching is done by the saved Android id against the device
                                    // Id. A match is handed straight to the controller without any
                                    // new connect here.
                                    if (deviceModelRS.SaveDeviceId == device.Id)
                                    {

                                        LogUtils.debug("ConnectFinish by ConnectedDevices " + deviceModelRS.SaveDeviceId.ToString());

                                        this.Controller.ConnectExtgAsync(deviceModelRS);

                                        connectedDevice = true;
                                        break;
                                    }
                                }

                                // Once a saved model owns this device, the per-model probing below
                                // is skipped.
                                if (connectedDevice)
                                {
                                    continue;
                                }



                                // Each saved model is tried in turn against this unmatched device.
                                // The device is assigned to the model, a connection is made, and
                                // the characteristic is checked. The first model that passes is
                                // connected and the loop stops. A model that fails is
                                // disconnected, and the next model is tried.
                                foreach (Model.DeviceModelRS deviceModelRS in lstModelRS)
                                {
                                    //接続していなかったら、チェックをして取得出来たら接続

                                    deviceModelRS.SaveDevice = device;


                                    try
                                    {
                                        await Common.AdapterManager.Instance.getAdapter().ConnectToDeviceAsync(device);

                                    }
                                    catch
                                    {
                                        LogUtils.debug("ConnectedDevices2 catch " + deviceModelRS.Name.ToString());
                                        // A failed connect is followed by a disconnect so that the
                                        // next model starts from a released device.
                                        await Common.AdapterManager.Instance.getAdapter().DisconnectDeviceAsync(device);
                                        continue;
                                    }


                                    if (this.Controller.MessageBLE_CLS.GetCharacteristic(deviceModelRS.SaveDevice))
                                    {
                                        LogUtils.error("ConnectFinish by GetCharacteristic " + deviceModelRS.SaveDeviceId.ToString());

                                        this.Controller.ConnectExtgAsync(deviceModelRS);
                                        break;
                                    }
                                    else
                                    {
                                        LogUtils.debug("ConnectedDevices2 Connect: " + deviceModelRS.Name.ToString());
                                        this.Controller.MessageBLE_CLS.Disconnect();
                                    }

                                }

                            }
                            else
                            {
                                LogUtils.error("Connected device skipped, because device name is null.");
                                continue;
                            }
                        }

                        LogUtils.debug("adapter.StopScanningForDevicesAsync()");

                        Controller.DebugSpeechVoice(SpeechParameters.G003.DETECT_DEVICE_ANDROID_END);

                        LogUtils.debug(Environment.TickCount.ToString());
                        // This is a fixed 4000 ms pause after the Android pass, before the list
                        // data is loaded and the dialog is closed. The tick counts logged around
                        // it show the actual wait.
                        await System.Threading.Tasks.Task.Delay(4000);
                        LogUtils.debug(Environment.TickCount.ToString());




                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        //--ロード用ダイアログ処理

                        Controller.DebugSpeechVoice(SpeechParameters.G003.DETECT_DEVICE_IOS_SCREEN);

                        DeviceDialogStart("Detecting Device");

                        Plugin.BLE.Abstractions.Contracts.IAdapter adapter = Common.AdapterManager.Instance.getAdapter();

                        //対象のScan設定
                        Plugin.BLE.Abstractions.ScanFilterOptions scanFilterOptions = new Plugin.BLE.Abstractions.ScanFilterOptions();
                        this.Controller.setDeviceScanFilterLocal(scanFilterOptions, this.Controller.DeviceType);



                        // This is a fixed 1000 ms pause after the scan filter is set and before
                        // the iOS scan starts.
                        await System.Threading.Tasks.Task.Delay(1000);

                        LogUtils.debug("GetTargetDevices StartScanningForDevicesAsync");

                        this.Controller.MessageBLE_CLS.startTimer();
                        await Common.AdapterManager.Instance.getAdapter().StartScanningForDevicesAsync(scanFilterOptions);
                        LogUtils.debug("GetTargetDevices StartScanningForDevicesAsync End");


                        {
                            foreach (Model.DeviceModelRS deviceModelRS in Model.ModelUtil.getOtherDeviceModel(this.Controller.DeviceType))
                            {

                                string deviceSaveId = deviceModelRS.SaveDeviceIdIOS.ToString();
                                LogUtils.debug("loadItems() SaveDeviceId:" + deviceSaveId);

                                // The Guid constructor throws if the saved iOS id is not in a GUID
                                // format. That exception is not caught per device, so it ends the
                                // whole reload in the outer catch.
                                Guid id = new Guid(deviceSaveId);


                                this.Controller.DebugSpeechVoice(Common.ModelUtil.GetDeviceName(deviceModelRS.TYPE) + SpeechParameters.G001.CHECKING_CONN + Common.ModelUtil.GetDeviceModel(deviceModelRS.TYPE));

                                // Scanning is stopped and the code waits 3000 ms before each
                                // known-device connect. With three saved devices, that is at least
                                // 9 s spent on waiting alone.
                                await Common.AdapterManager.Instance.getAdapter().StopScanningForDevicesAsync();
                                await System.Threading.Tasks.Task.Delay(3000);

                                Plugin.BLE.Abstractions.Contracts.IDevice device;

                                //IOSの場合はここでタイムアウト待ち
                                try
                                {

                                    // On iOS, the connect call is where a timeout surfaces. Any
                                    // failure greys out the row and moves on to the next saved
                                    // device.
                                    device = await Common.AdapterManager.Instance.getAdapter().ConnectToKnownDeviceAsync(id);

                                }
                                catch
                                {
                                    GrayOut_only();
                                    continue;
                                }

                                LogUtils.debug("GetTargetDevices cde connected device " + id);

                                //コネクト済みの時
                                if (true == deviceModelRS.IsConnect)
                                {
                                    //デバイスモデルを更新
                                    deviceModelRS.SaveDevice = device;
                                }


                                // A device that connects but does not pass the characteristic
                                // check is also greyed out. In that case it is not marked as
                                // connected.
                                if (!this.Controller.MessageBLE_CLS.GetCharacteristic(device))
                                {
                                    LogUtils.debug("GetTargetDevices deviceModelRS connecting failed: ");

                                    GrayOut_only();

                                    continue;
                                }


                                //デバイスモデルを更新
                                deviceModelRS.IsConnect = true;
                                deviceModelRS.DeviceStatus = "";
                                deviceModelRS.SaveDevice = device;



                                Model.DeviceModelRS connectDeviceModelRS = deviceModelRS;
                                // SetConnectDevice2 takes the model by ref through a local copy,
                                // so any reassignment it makes does not affect the loop variable.
                                Common.ModelUtil.SetConnectDevice2(ref connectDeviceModelRS);
                                this.Controller.setExtData(mExtData : deviceModelRS.getMessageData().EXT);

                                this.Controller.MessageBLE_CLS.startTimer();



                                //接続中UIに切り替え
                                LogUtils.error("ReloadButton_Clicked StartProgress2");
                                // The progress display is keyed by type and the iOS saved id.
                                this.Controller.StartProgress(deviceModelRS.TYPE, deviceModelRS.SaveDeviceIdIOS);


                                
                                LogUtils.debug("ReloadButton_Clicked: ConnectionEst Fin 1");


                            }

                        }


                        //----------------

                            foreach (Model.DeviceModelRS deviceModelRS in Model.ModelUtil.getOtherDeviceModel(this.Controller.DeviceType))
                            {
                                // Only cycle computers and PMS devices take part in the
                                // external-device step. All other types are skipped.
                                if ((deviceModelRS.getMessageData().DATA_HEADER.TYPE != Message.TYPE_CYCLE_COMPUTER) && (deviceModelRS.getMessageData().DATA_HEADER.TYPE != Message.TYPE_PMS))

                                {
                                    continue;
                                }

                                LogUtils.debug("Controller deviceModelRS IsConnect " + deviceModelRS.IsConnect);

                                // Devices not marked as connected by the loop above are skipped
                                // here.
                                if (false == deviceModelRS.IsConnect)
                                {
                                    continue;
                                }

                                //--------------------
                                this.Controller.GetExtDevice(deviceModelRS);
                            }


                            LogUtils.error("ReloadButton_Clicked StartNgPms2");
                            // StartNgPms runs once after the loop, whether or not any device
                            // qualified.
                            this.Controller.StartNgPms();

                        LogUtils.debug("Set ExtDevice Fin!!");
                    }


                    //--ロード用データ処理
                    SetLoadItemsData();



                    LogUtils.debug("SetLoadItemsData() End   ");
                    //--ロード用ダイアログ処理
                    DeviceDialogEnd();


                    //--ロード用ダイアログ処理
                    if (false == checkLoadButton())
                    {
                        this.Controller.ShowModalView(Controller.Model.EventMessageRS.CODE.ALLSTART_GW3_DISCOVERY_ERROR);
                    }


                    //音声
                    Controller.DebugSpeechVoice(SpeechParameters.G003.DETECT_DEVICE_MID_VOICE);
                }



                // The next voice prompt runs only after the loading dialog has been disposed. It
                // is skipped if anything above throws.
                NextSpeechVoice();



            }
            catch (Exception e)
            {
                LogUtils.error("ReloadButton_Clicked Exception e: " + e);
                this.Controller.doErrorProcess(this.Controller.Voice_CLS.SpeechError(SpeechParameters.COMMON.UNKNOWN_ERROR_ID));
            }


            LogUtils.debug("ReloadButton_Clicked  End");


        }







        //--PMSデータ設定
        async public void SetLoadItemsData()
        {
        }









        public new void OpenExtDeviceView(object sender, Controls.CustomListView.ListViewContentModel args)
        {



            // 対象デバイスが見つからない場合は処理を抜ける
            Model.DeviceModelRS deviceModelRS = args as Model.DeviceModelRS;
            // Only connected, disconnect-error and removed devices open a detail screen. Any other
            // status, including the empty status, leaves the tap with no effect.
            if (Model.DeviceModelRS.STATUS_CONNECTED != deviceModelRS.DeviceStatus &&
                Model.DeviceModelRS.STATUS_DISCONNECT_ERROR != deviceModelRS.DeviceStatus &&
                Model.DeviceModelRS.STATUS_REMOVED != deviceModelRS.DeviceStatus
                )
            {
                LogUtils.debug("OpenExtDeviceView return --------- " + deviceModelRS.DeviceStatus.ToString());
                return;
            }
            LogUtils.debug("OpenExtDeviceView 0 --------- " + deviceModelRS.DeviceStatus.ToString());

            if (Model.DeviceModelRS.STATUS_CONNECTED == deviceModelRS.DeviceStatus)
            {
                // A connected device gets a clone, so clearing the status below leaves the list
                // row's status unchanged. For the other two statuses, the listed model itself is
                // passed on and its status is cleared.
                SelectedDeviceModel = deviceModelRS.Clone();
            }
            else
            {
                SelectedDeviceModel = deviceModelRS;
            }
            // The detail screen always receives the model with an empty status.
            SelectedDeviceModel.DeviceStatus = "";








            switch (SelectedDeviceModel.TYPE)
            {
                case Controller.Model.DeviceModelRS.TYPE_PMS:
                    //----PMS
                    LogUtils.debug("OpenExtDeviceView  TYPE_PMS ");

                    this.Controller.LoadPage(Controller.VIEW_TYPE.EXT_DEVICE_PMS_VIEW,
                                         "EXT_DEVICE_PMS_VIEW",
                                          SelectedDeviceModel
                                        );
                    break;

                case Controller.Model.DeviceModelRS.TYPE_WEIGHT_SCALE:
                    //----WEIGT
                    LogUtils.debug("OpenExtDeviceView  TYPE_WEIGHT_SCALE ");

                    this.Controller.DebugSpeechVoice(SpeechParameters.G003.PRE_TELTEBEX_CONNECTION);


                    this.Controller.LoadPage(Controller.VIEW_TYPE.EXT_DEVICE_WEIGHT_SCALE_VIEW,
                            "EXT_DEVICE_WEIGHT_SCALE_VIEW",
                             SelectedDeviceModel
                           );
                    break;

                case Controller.Model.DeviceModelRS.TYPE_BODY_COMPOSITION:
                    //----BODY_COMPOSITION
                    LogUtils.debug("OpenExtDeviceView  TYPE_BODY_COMPOSITION ");

                    this.Controller.DebugSpeechVoice(SpeechParameters.G003.PRE_TELTEBEX_CONNECTION);


                    this.Controller.LoadPage(Controller.VIEW_TYPE.EXT_DEVICE_BODY_COMPOSITION_VIEW,
                            "EXT_DEVICE_BODY_COMPOSITION_VIEW",
                                SelectedDeviceModel
                            );
                    break;

                case Controller.Model.DeviceModelRS.TYPE_BODY_TEMPERATURE:
                    //----BODY_TEMPERATURE
                    LogUtils.debug("OpenExtDeviceView  TYPE_BODY_TEMPERATURE ");

                    this.Controller.DebugSpeechVoice(SpeechParameters.G003.PRE_TELTEBEX_CONNECTION);


                    this.Controller.LoadPage(Controller.VIEW_TYPE.EXT_DEVICE_BODY_TEMPERATURE_VIEW,
                            "EXT_DEVICE_BODY_TEMPERATURE_VIEW",
                                SelectedDeviceModel
                            );
                    break;

                case Controller.Model.DeviceModelRS.TYPE_CYCLE_COMPUTER:
                    //----CycleComputer
                    LogUtils.debug("OpenExtDeviceView  TYPE_CYCLE_COMPUTER ");

                    this.Controller.DebugSpeechVoice(SpeechParameters.G003.PRE_TELTEBEX_CONNECTION);


                    this.Controller.LoadPage(Controller.VIEW_TYPE.EXT_DEVICE_CC_VIEW,
                            "EXT_DEVICE_CC_VIEW",
                                SelectedDeviceModel
                            );
                    break;

                // The gwx type opens no detail screen, and neither does any unlisted type.
                case Controller.Model.DeviceModelRS.TYPE_GWX:
                    //----gwx
                    break;

                default:
                    break;

            }

        }


#endif
        // Item template of the device list
        private sealed class DeviceCellTemplate
        {
            private readonly G003 page;

            internal DeviceCellTemplate(G003 page)
            {
                this.page = page;
            }

            internal object LoadDataTemplate()
            {
                var root = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The row height depends on the Type: a cycle computer or single PMS gets 141, and
                // a PMS pair gets 206. Any other type keeps the natural height.
                root.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "CycleComputer", VisualElement.HeightRequestProperty, 141d));
                root.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_LR", VisualElement.HeightRequestProperty, 206d));
                root.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_L", VisualElement.HeightRequestProperty, 141d));
                root.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_R", VisualElement.HeightRequestProperty, 141d));

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var deviceIcon = new Image
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(4, 0, 0, 0)
                };
                deviceIcon.SetBinding(Image.SourceProperty, "DeviceIcon");
                row.Children.Add(deviceIcon);

                var content = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var arrowRow = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(9, 0, 6, 0),
                    Orientation = StackOrientation.Horizontal
                };

                // The pair separator stays hidden unless Type is PMS_LR.
                var pairBorder = new BoxView
                {
                    IsVisible = false,
                    Style = (Style)FindResource("Border1Style"),
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 148,
                    VerticalOptions = LayoutOptions.Center
                };
                pairBorder.Triggers.Add(DataTriggerFor(typeof(BoxView), "Type", "PMS_LR", VisualElement.IsVisibleProperty, true));
                arrowRow.Children.Add(pairBorder);

                arrowRow.Children.Add(new Image
                {
                    Source = ImageSource.FromFile("p0014_icon.png"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                });
                content.Children.Add(arrowRow);

                var details = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(9, 12, 0, 6)
                };

                var model = BoundLabel("Model", 20, "Text001Color", new Thickness(0, 0, 32, 0));
                model.LineBreakMode = LineBreakMode.TailTruncation;
                SetBold(model);
                details.Children.Add(model);

                var deviceId = BoundLabel("DeviceID", 13, "Text002Color", new Thickness(0, 5, 0, 0));
                SetBold(deviceId);
                details.Children.Add(deviceId);

                var statusGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5, 0, 0)
                };
                // The status grid uses four lines for a cycle computer or single PMS, and two
                // lines for a PMS pair.
                statusGrid.Triggers.Add(DataTriggerFor(typeof(Grid), "Type", "CycleComputer", Grid.RowDefinitionsProperty, FindResource("DeviceListRowDef4Line")));
                statusGrid.Triggers.Add(DataTriggerFor(typeof(Grid), "Type", "PMS_LR", Grid.RowDefinitionsProperty, FindResource("DeviceListRowDef2Line")));
                statusGrid.Triggers.Add(DataTriggerFor(typeof(Grid), "Type", "PMS_L", Grid.RowDefinitionsProperty, FindResource("DeviceListRowDef4Line")));
                statusGrid.Triggers.Add(DataTriggerFor(typeof(Grid), "Type", "PMS_R", Grid.RowDefinitionsProperty, FindResource("DeviceListRowDef4Line")));

                var firmwareRow = CreateFirmwareRow("");
                firmwareRow.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(firmwareRow, 0);
                statusGrid.Children.Add(firmwareRow);

                var connectionRow = CreateConnectionRow("");
                connectionRow.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(connectionRow, 1);
                statusGrid.Children.Add(connectionRow);

                statusGrid.Children.Add(CreateLogRow(2, "IsDownloading", "G003LogReceiving"));
                statusGrid.Children.Add(CreateLogRow(3, "IsUploading", "G003LogSending"));
                details.Children.Add(statusGrid);

                // The second device block is shown only for a PMS_LR pair. It binds to the "2"
                // suffixed properties.
                var secondDevice = new StackLayout
                {
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    HeightRequest = 103,
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(0, 23, 0, 0)
                };
                secondDevice.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_LR", VisualElement.IsVisibleProperty, true));

                var model2 = BoundLabel("Model2", 20, "Text001Color", new Thickness(0, 0, 32, 0));
                model2.LineBreakMode = LineBreakMode.TailTruncation;
                SetBold(model2);
                secondDevice.Children.Add(model2);

                var deviceId2 = BoundLabel("DeviceID2", 13, "Text002Color", new Thickness(0, 5, 0, 0));
                SetBold(deviceId2);
                secondDevice.Children.Add(deviceId2);

                var statusGrid2 = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5, 0, 0)
                };
                statusGrid2.Triggers.Add(DataTriggerFor(typeof(Grid), "Type", "PMS_LR", Grid.RowDefinitionsProperty, FindResource("DeviceListRowDef2Line")));

                var firmwareRow2 = CreateFirmwareRow("2");
                Grid.SetRow(firmwareRow2, 0);
                statusGrid2.Children.Add(firmwareRow2);

                var connectionRow2 = CreateConnectionRow("2");
                Grid.SetRow(connectionRow2, 1);
                statusGrid2.Children.Add(connectionRow2);

                secondDevice.Children.Add(statusGrid2);
                details.Children.Add(secondDevice);

                content.Children.Add(details);
                row.Children.Add(content);
                root.Children.Add(row);

                root.Children.Add(new BoxView
                {
                    Style = (Style)FindResource("Border1Style"),
                    VerticalOptions = LayoutOptions.End
                });

                return new ViewCell { View = root };
            }

            private StackLayout CreateFirmwareRow(string suffix)
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var icon = new Image
                {
                    HeightRequest = 12,
                    WidthRequest = 12
                };

                // When neither a firmware update nor maintenance information is flagged, the icon
                // is set to an empty source. Either flag shows the same p0512 icon.
                var noInformation = new MultiTrigger(typeof(Image));
                noInformation.Conditions.Add(BindingConditionFor("HasFirmwareUpdate" + suffix, "false"));
                noInformation.Conditions.Add(BindingConditionFor("HasMaintenanceInformation" + suffix, "false"));
                noInformation.Setters.Add(SetterFor(Image.SourceProperty, new ImageSourceConverter().ConvertFromInvariantString("")));
                icon.Triggers.Add(noInformation);
                icon.Triggers.Add(DataTriggerFor(typeof(Image), "HasFirmwareUpdate" + suffix, "true", Image.SourceProperty, ImageSource.FromFile("p0512_icon.png")));
                icon.Triggers.Add(DataTriggerFor(typeof(Image), "HasMaintenanceInformation" + suffix, "true", Image.SourceProperty, ImageSource.FromFile("p0512_icon.png")));
                layout.Children.Add(icon);

                var text = BoundLabel("FirmwareUpdateMaintenance" + suffix, 13, "Text002Color", new Thickness(6, 0, 32, 0));
                text.LineBreakMode = LineBreakMode.TailTruncation;
                text.VerticalTextAlignment = TextAlignment.Center;
                text.VerticalOptions = LayoutOptions.Fill;
                // The text turns red only when it equals the translated FailedUpdatePMS string
                // exactly.
                text.Triggers.Add(DataTriggerFor(typeof(Controls.CustomLabel), "FirmwareUpdateMaintenance" + suffix, Translate("FailedUpdatePMS"), Label.TextColorProperty, Color.FromHex("#FE0100")));
                layout.Children.Add(text);

                return layout;
            }

            private StackLayout CreateConnectionRow(string suffix)
            {
                string statusPath = "DeviceStatus" + suffix;

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var indicator = new ActivityIndicator
                {
                    HeightRequest = 12,
                    WidthRequest = 12,
                    IsRunning = true,
                    Scale = IndicatorScale()
                };
                // These triggers act only while IsConnectingTarget is True. The spinner hides when
                // connected and shows for connecting, disconnected and invalid.
                indicator.Triggers.Add(ConnectingTrigger(typeof(ActivityIndicator), statusPath, "CONNECTED", SetterFor(VisualElement.IsVisibleProperty, false)));
                indicator.Triggers.Add(ConnectingTrigger(typeof(ActivityIndicator), statusPath, "CONNECTING", SetterFor(VisualElement.IsVisibleProperty, true)));
                indicator.Triggers.Add(ConnectingTrigger(typeof(ActivityIndicator), statusPath, "DISCONNECTED", SetterFor(VisualElement.IsVisibleProperty, true)));
                indicator.Triggers.Add(ConnectingTrigger(typeof(ActivityIndicator), statusPath, "INVALID", SetterFor(VisualElement.IsVisibleProperty, true)));
                // When the device is not a connecting target, the spinner is hidden whatever its
                // status is.
                indicator.Triggers.Add(DataTriggerFor(typeof(ActivityIndicator), "IsConnectingTarget", "False", VisualElement.IsVisibleProperty, false));
                layout.Children.Add(indicator);

                var statusIcon = new Image
                {
                    HeightRequest = 12,
                    WidthRequest = 12,
                    IsVisible = false
                };
                // The connected icon shows only for the CONNECTED status of a connecting target.
                // The other three statuses hide it.
                statusIcon.Triggers.Add(ConnectingTrigger(typeof(Image), statusPath, "CONNECTED",
                    SetterFor(Image.SourceProperty, ImageSource.FromFile("p0511_icon.png")),
                    SetterFor(VisualElement.IsVisibleProperty, true)));
                statusIcon.Triggers.Add(ConnectingTrigger(typeof(Image), statusPath, "CONNECTING", SetterFor(VisualElement.IsVisibleProperty, false)));
                statusIcon.Triggers.Add(ConnectingTrigger(typeof(Image), statusPath, "DISCONNECTED", SetterFor(VisualElement.IsVisibleProperty, false)));
                statusIcon.Triggers.Add(ConnectingTrigger(typeof(Image), statusPath, "INVALID", SetterFor(VisualElement.IsVisibleProperty, false)));

                // A device that is not a connecting target shows the p0513 icon in place of the
                // status icon.
                var notConnecting = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsConnectingTarget"),
                    Value = "False"
                };
                notConnecting.Setters.Add(SetterFor(Image.SourceProperty, ImageSource.FromFile("p0513_icon.png")));
                notConnecting.Setters.Add(SetterFor(VisualElement.IsVisibleProperty, true));
                statusIcon.Triggers.Add(notConnecting);
                layout.Children.Add(statusIcon);

                // The status text is bound separately from the status code that drives the
                // triggers.
                layout.Children.Add(BoundLabel("DeviceStatusString" + suffix, 13, "Text002Color", new Thickness(6, 0, 0, 0)));

                return layout;
            }

            /// <summary>
            /// This builds one log-transfer row in the given grid row. It is visible only for a
            /// cycle computer, and for the PMS types its height is forced to 0.
            /// </summary>
            private StackLayout CreateLogRow(int row, string activePath, string textKey)
            {
                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    IsVisible = false
                };
                Grid.SetRow(layout, row);
                layout.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "CycleComputer", VisualElement.IsVisibleProperty, true));
                layout.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_LR", VisualElement.HeightRequestProperty, 0d));
                layout.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_R", VisualElement.HeightRequestProperty, 0d));
                layout.Triggers.Add(DataTriggerFor(typeof(StackLayout), "Type", "PMS_R", VisualElement.HeightRequestProperty, 0d));

                var inner = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var indicator = new ActivityIndicator
                {
                    Color = Color.Gray,
                    IsRunning = false,
                    HeightRequest = 12,
                    WidthRequest = 12,
                    Scale = IndicatorScale()
                };
                // The spinner runs only while the bound transfer flag is True.
                indicator.Triggers.Add(DataTriggerFor(typeof(ActivityIndicator), activePath, "True", ActivityIndicator.IsRunningProperty, true));
                inner.Children.Add(indicator);

                // The label starts out transparent rather than hidden, so it keeps its space and
                // becomes readable only while the transfer is active.
                var label = new Controls.CustomLabel
                {
                    Text = Translate(textKey),
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(6, 0, 0, 0),
                    FontSize = 13,
                    TextColor = Color.Transparent
                };
                label.Triggers.Add(DataTriggerFor(typeof(Label), activePath, "True", Label.TextColorProperty, FindResource("Text002Color")));
                inner.Children.Add(label);

                layout.Children.Add(inner);
                return layout;
            }

            private Controls.CustomLabel BoundLabel(string path, double fontSize, string colorKey, Thickness margin)
            {
                var label = new Controls.CustomLabel
                {
                    FontSize = fontSize,
                    TextColor = (Color)FindResource(colorKey),
                    Margin = margin
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            private static void SetBold(Controls.CustomLabel label)
            {
                label.SetValue(Controls.CustomLabel.FontStyleProperty, Controls.CustomLabel.FONT_STYLE.Bold);
            }

            /// <summary>
            /// The page resources are searched first, then the application resources. If the key is
            /// in neither, the result is null.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (page.Resources != null && page.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }

            private static string Translate(string key)
            {
                // The translation markup extension is called directly with no service provider, so
                // the key is resolved in code.
                return (string)((IMarkupExtension)new TranslateExtension { Key = key }).ProvideValue(null);
            }

            /// <summary>
            /// The spinner is scaled to 0.6 on iOS and 1 on Android. Any other platform gets scale
            /// 0, which draws nothing.
            /// </summary>
            private static double IndicatorScale()
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return 0.6;
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    return 1d;
                }
                return 0d;
            }

            private static Setter SetterFor(BindableProperty property, object value)
            {
                return new Setter { Property = property, Value = value };
            }

            private static BindingCondition BindingConditionFor(string path, object value)
            {
                return new BindingCondition { Binding = new Binding(path), Value = value };
            }

            private static DataTrigger DataTriggerFor(Type targetType, string path, object value, BindableProperty property, object setterValue)
            {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding(path),
                    Value = value
                };
                trigger.Setters.Add(SetterFor(property, setterValue));
                return trigger;
            }

            /// <summary>
            /// Each trigger fires only when the device is a connecting target and the bound status
            /// equals the given value. All given setters are applied together.
            /// </summary>
            private static MultiTrigger ConnectingTrigger(Type targetType, string statusPath, string status, params Setter[] setters)
            {
                var trigger = new MultiTrigger(targetType);
                trigger.Conditions.Add(BindingConditionFor("IsConnectingTarget", "True"));
                trigger.Conditions.Add(BindingConditionFor(statusPath, status));
                foreach (Setter setter in setters)
                {
                    trigger.Setters.Add(setter);
                }
                return trigger;
            }
        }

    }
}
