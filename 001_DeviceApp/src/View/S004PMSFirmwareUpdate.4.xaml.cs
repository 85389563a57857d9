using DeviceApp.View.Controls;
using DeviceApp.ViewModel.PMS;
using DeviceApp.Model.PMS;
using DeviceApp.Common.Constants;
using DeviceApp.Common.Utils;
using DeviceApp.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Common.CommManager;
using DeviceApp.Common.Efento;
using Plugin.BLE.Abstractions.Contracts;
using Newtonsoft.Json;
using DeviceApp.Common.Devices.PMS;
using DeviceApp.Common.Devices;
using DeviceApp.Control.Popup;
using static DeviceApp.Model.PMS.FirmwareModel.Firmware;

namespace DeviceApp.View
{
	public partial class S004PMSFirmwareUpdate : ControlAppContentPage
	{
		/// <summary>
		/// Stages one device's firmware update passes through, in declared order; IDLE is pinned to
		/// 0, so a default-initialized field starts idle.
		/// </summary>
		private enum STATUS
		{
			IDLE = 0,
			PREPARE,   //펌웨어 업데이트를 위한 데이터 전송준비
			UPDATING, // 펌웨어 업데이트 진행중
			/// <summary>
			/// COMPLETING covers wrapping up the update; COMPLETEED follows it to show the finished
			/// screen.
			/// </summary>
			COMPLETING,  // 펌웨어 업데이트 완료
			COMPLETEED, // 펌웨어 업데이트 완료된 화면을 보여준다.
		};
	}
}
