using DeviceApp.View.Controls;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.Contracts;
using Newtonsoft.Json;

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
			WAITTING = IDLE, // the name OnDisappearing uses for the idle state
		};
	}
}
