/*
 * Exposes one switch that turns assisted GPS on or off for the configured cycle computer. Each
 * change of IsUsed writes the flag into the AGPS config and registers it. It then either downloads
 * and transmits assistance data or removes it.
 */
using DeviceApp.Common;
using DeviceApp.Model.AGPS;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Properties;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using System.Net.Http;
using Xamarin.Forms;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// C014画面ViewModel
    /// AGPS画面
    /// </summary>
    public class C014AGPSSettingViewModel
    {
        #region Field

        private bool isUsed;

        private readonly CycleComputer CycleComputer;
        private readonly AGPSConfig AGPSConfig;

        #endregion Field

        #region Property

        /// <summary>
        /// 使用するかどうかのフラグ
        /// </summary>
        public bool IsUsed
        {
            get { return this.isUsed; }
            set
            {
                if (this.isUsed != value)
                {
                    this.isUsed = value;
                    SetIsUsedToggled(value);
                }
            }
        }

        #endregion Property

        #region Constructor

        public C014AGPSSettingViewModel()
        {
            CycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            AGPSConfig = CycleComputer.CreateAGPSConfig();

            // Because isUsed starts false, this assignment runs the toggle handler only when the
            // stored flag is true. In that case the config is registered again and a download and
            // transmit starts each time the view model is built; a stored false triggers nothing.
            this.IsUsed = AGPSConfig.Value.Validation;
        }

        #endregion Constructor		

        #region その他メソッド

        #region Switch切り替え時

        /// <summary>
        /// 使用スイッチの切り替え時
        /// </summary>
        private void SetIsUsedToggled(bool b)
        {
            AGPSConfig.Value.Validation = b;
            AGPSConfig.RegisterConfig();

            if (b)
            {
                AGPSAccessor.DownloadAndTransmit();
            }
            else
            {
                AGPSAccessor.RemoveAGPSInformation();
            }
        }
        #endregion Switch切り替え時

        #endregion その他メソッド
    }
}
