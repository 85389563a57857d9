/*
 * Global, settable flag for showing PW530 on G004; false by default.
 */
namespace DeviceApp.View
{
	public static class PW530Utility
	{
		/// <summary>G004画面にPW530を表示するか</summary>
		public static bool IsVisiblePW530InG004 { get; set; } = false;
	}
}
