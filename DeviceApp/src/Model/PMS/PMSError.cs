namespace DeviceApp.Model.PMS
{
	/// <summary>
	/// PedallingMonitorSensorStatus
	/// </summary>
	public class PMSError
	{
		/// <summary>
		/// State 取得プロパティ
		/// </summary>
		public int State { get; set; }

		/// <summary>
		/// ErrorCode
		/// </summary>
		public int Error { get; set; }

		/// <summary>
		/// PedallingMonitorSensorStatus 既定コンストラクター
		/// </summary>
		public PMSError() : this(1, 0)
		{
		}

		/// <summary>
		/// PedallingMonitorSensorStatus コンストラクター
		/// </summary>
		/// <param name="state">ステータス</param>
		/// <param name="error">エラーコード</param>
		public PMSError(int state, int error)
		{
			this.State = state;
			this.Error = error;
		}

		/// <summary>
		/// PedallingMonitorSensorStatus コンストラクター
		/// </summary>
		/// <param name="error">コピー元</param>
		public PMSError(PMSError error)
		{
			this.State = error.State;
			this.Error = error.Error;
		}

		/// <summary>
		/// PedallingMonitorSensorStatus コンストラクター
		/// </summary>
		/// <param name="error">BLEのセンサステータス</param>
		public PMSError(Model.BLE.PMS.PMSError error)
		{
			// A null BLE status leaves both State and Error at 0, not the 1/0 of the default
			// constructor.
			if(error != null)
			{
				this.State = error.State;
				this.Error = error.Error;
			}
		}


		/// <summary>
		/// 文字列に変換する
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString()
		{
			string str = string.Empty;

			// A non-zero error prints both values; with no error, only a state above 1 prints, so
			// the default (1, 0) gives an empty string.
			if (this.Error != 0x00)
			{
				str = "(Status:0x" + this.ToHex(this.State) + ", Error:0x" + this.ToHex(this.Error ) + ")";
			}
			else
			{
				if (this.State > 0x01)
				{
					str = "(Status:0x" + this.ToHex(this.State) + ")";
				}
			}

			return str;
		}

		/// <summary>
		/// IntをHexコードに変換してStringで返却
		/// </summary>
		/// <param name="value">int値</param>
		/// <returns>Hext文字列変換結果</returns>
		public string ToHex(int value)
		{
			// Uppercase hex without padding, e.g. 26 gives "1A".
			return string.Format("{0:X}", value);
		}
	}
}
