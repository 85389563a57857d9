/*
 * Sends downloaded weather data to the device through the generic information-type exchange of its
 * base class. The payload is latitude and longitude scaled by 10^7, wind direction, wind speed and
 * sea level each scaled by 100, then a download-success flag. All values go out in the platform's
 * byte order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.Weather;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
	// 気象情報クラス
	class WeatherInformation : GenericCommunicationBase
	{
		#region 定数、列挙型、構造体

		// 情報取得用サイズ、インデックス
		static readonly OffsetData LatitudeOffset = new OffsetData(InfoTypeOffset.NextOffset, sizeof(int), 0);
		/// <summary>
		/// Offsets are chained from the info-type header. The write below builds bytes directly in
		/// the same field order and does not read these offsets.
		/// </summary>
		static readonly OffsetData LongitudeOffset = new OffsetData(LatitudeOffset.NextOffset, sizeof(int), 0);
		static readonly OffsetData WindDirectionOffset = new OffsetData(LongitudeOffset.NextOffset, sizeof(short), 0);
		static readonly OffsetData WindVelocityOffset = new OffsetData(WindDirectionOffset.NextOffset, sizeof(short), 0);
		static readonly OffsetData SeaLevelOffset = new OffsetData(WindVelocityOffset.NextOffset, sizeof(int), 0);
		static readonly OffsetData IsSuccessOffset = new OffsetData(SeaLevelOffset.NextOffset, 1, 0);

		#endregion

		#region publicメソッド

		// コンストラクタ
		public WeatherInformation(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic, INFORMATION_TYPE.WIND_INFORMATION)
		{ }

		// 気象情報書き込み
		public async Task<GenericWriteResultData> WriteWeatherInformationAsync(WeatherInfoDownloader.Result weatherInfo )
		{
			// Latitude,Longitudeは精度小数点下7桁でintに変換して送信する
			// Wind Velocityは㍍毎秒(m/s)*100をushortに変換して送信する。
			// Sea Levelは気象情報地点の海面高度(㍍)*100をuintに変換して送信する。
			// 取得成功時にisSuccess:1。Downloadがうまくいかなかった時に0が送られます。
			return await WriteGenericCommunication(() =>
			{
				var sendData = new List<byte>();
				// The cast truncates toward zero rather than rounding. For example, a latitude of
				// 35.5 is sent as 355000000, and -33.9 is sent as -339000000.
				sendData.AddRange(BitConverter.GetBytes((int)(weatherInfo.lat * Math.Pow(10, 7)))); //latitude
				sendData.AddRange(BitConverter.GetBytes((int)(weatherInfo.lon * Math.Pow(10, 7)))); //longitude
				sendData.AddRange(BitConverter.GetBytes((ushort)weatherInfo.windDeg)); //wind direction
				// Wind speed in m/s is multiplied by 100 and truncated, so 3.25 is sent as 325 and
				// 1.239 as 123.
				sendData.AddRange(BitConverter.GetBytes((ushort)(weatherInfo.windSpeed * 100))); //wind speed
				sendData.AddRange(BitConverter.GetBytes((uint)(weatherInfo.seaLevel * 100))); //sea level
				// The success flag is written as a 2-byte short, 1 on success and 0 otherwise, and
				// it is the last field of the payload.
				sendData.AddRange(BitConverter.GetBytes(weatherInfo.isSuccess ? (short)1 : (short)0)); //download完了フラグ

				return sendData.ToArray();
			});
		}
		#endregion
	}
}
