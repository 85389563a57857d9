/*
 * Binds three on/off switches for the cycle computer's sync settings to one SyvoTorSyncConfig and
 * writes each change back to the device. The constructor takes the target CycleComputer from
 * application properties and creates the config, whose Value holds the three flags that every
 * property reads and writes. The view calls OnAttachView when shown and OnDetachView when hidden,
 * because Refresh does nothing while inactive. On an actual change, each switch setter updates
 * Value and starts SyncToCycleComputerAsync without waiting for it to finish.
 */
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using DeviceApp.Model.BLE.CycleComputer.Data;
using CacheDataProvider;
using Plugin.BLE.Abstractions.EventArgs;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// SyvoTorSync設定画面のViewModelです。
    /// </summary>
    public class C050ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// UIの状態がActiveかどうか。
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// サイコンを抽象化したモデル。
        /// </summary>
        private readonly CycleComputer cycleComputer;

        /// <summary>
        /// SyvoTorSyncの設定値。
        /// </summary>
        private readonly SyvoTorSyncConfig syvoTor;

        /// <summary>
        /// 自動で調査アップロードの表示値。
        /// </summary>
        private bool isAutoUpload;
        /// <summary>
        /// The setter runs AutoUpload_Toggled only when the value differs, so assigning the current
        /// value raises no notification and sends no write to the device; the other two switches
        /// follow the same rule.
        /// </summary>
        public bool IsAutoUpload
        {
            get => isAutoUpload;
            set
            {
                if (isAutoUpload != value)
                {
                    isAutoUpload = value;
                    OnPropertyChanged(nameof(IsAutoUpload));
                    AutoUpload_Toggled(value);
                }
            }
        }

        /// <summary>
        /// トレーニングメニュー自動引き込みの表示値。
        /// </summary>
        private bool isTrainingMenuSync;
        public bool IsTrainingMenuSync
        {
            get => isTrainingMenuSync;
            set
            {
                if (isTrainingMenuSync != value)
                {
                    isTrainingMenuSync = value;
                    OnPropertyChanged(nameof(IsTrainingMenuSync));
                    TrainingMenuSync_Toggled(value);
                }
            }
        }

        /// <summary>
        /// 現場設定自動引き込みの表示値。
        /// </summary>
        private bool isParameterSync;
        public bool IsParameterSync
        {
            get => isParameterSync;
            set
            {
                if (isParameterSync != value)
                {
                    isParameterSync = value;
                    OnPropertyChanged(nameof(IsParameterSync));
                    ParameterSync_Toggled(value);
                }
            }
        }

        public C050ViewModel()
        {
            // Requires an entry under ConfigurationTargetCycleComputer in
            // Application.Current.Properties; if the key is missing, the dictionary indexer throws
            // KeyNotFoundException.
            cycleComputer = (Application.Current.Properties as IDictionary<string, object>)[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            syvoTor = cycleComputer.CreateSyvoTorSyncConfig();

            // The backing fields are set directly, not through the properties, so loading the
            // initial values does not call the toggle handlers and write the same values back to
            // the device.
            isAutoUpload = syvoTor.Value.AutoUpload;
            isTrainingMenuSync = syvoTor.Value.TrainingMenuSync;
            isParameterSync = syvoTor.Value.ParameterSync;
        }

        public void OnAttachView()
        {
            isActive = true;
            Refresh();
        }

        public void OnDetachView()
        {
            isActive = false;
        }

        private void Refresh()
        {
            // Returns early until OnAttachView has set isActive, so a call while detached leaves
            // the displayed values unchanged.
            if (!isActive)
            {
                return;
            }

            if (syvoTor != null)
            {
                // Assigning through the properties raises change notifications. Because the
                // setters compare first, a flag triggers a device write only if the stored value
                // now differs from the one on screen.
                IsAutoUpload = syvoTor.Value.AutoUpload;
                IsTrainingMenuSync = syvoTor.Value.TrainingMenuSync;
                IsParameterSync = syvoTor.Value.ParameterSync;
            }
        }

        /// <summary>
        /// [自動で調査アップロード]を切り替えた際の通知。
        /// </summary>
        private async void AutoUpload_Toggled(bool b)
        {
            if (syvoTor != null)
            {
                syvoTor.Value.AutoUpload = b;
                // async void: the setter that calls this does not wait, so the property already
                // shows the new value while the write to the cycle computer is still running.
                await syvoTor.SyncToCycleComputerAsync();
            }
        }

        /// <summary>
        /// [トレーニングメニュー自動引き込み]を切り替えた際の通知。
        /// </summary>
        private async void TrainingMenuSync_Toggled(bool b)
        {
            if (syvoTor != null)
            {
                syvoTor.Value.TrainingMenuSync = b;
                await syvoTor.SyncToCycleComputerAsync();
            }
        }

        /// <summary>
        /// [現場設定など自動引き込み]を切り替えた際の通知。
        /// </summary>
        private async void ParameterSync_Toggled(bool b)
        {
            if (syvoTor != null)
            {
                syvoTor.Value.ParameterSync = b;
                await syvoTor.SyncToCycleComputerAsync();
            }
        }
    }
}
