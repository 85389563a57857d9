/*
 * Serializes rider profile data to a device characteristic and parses it back into a
 * CycleComputerRiderTable. Fields are packed back to back with no padding. The read walks a
 * running index through them in the same order the write appends them, ending with a
 * variable-length UTF-8 name that takes all remaining bytes. Writes run inside UsingSemaphore and
 * report an ERROR_CODE, while reads return null on an empty payload.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    using System.Collections.Generic;
    using System.Text;
    using CacheDataProvider;
    using CacheDataProvider.Table;

    /// <summary>
    /// APIs for RiderInformation
    /// </summary>
    internal class RiderInformation : SerializedCharacteristicBase
    {
        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the RiderInformation class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public RiderInformation(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read rider information.
        /// </summary>
        /// <returns>rider table</returns>
        public async Task<CycleComputerRiderTable> ReadRiderInformationAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            var resultVs = await this.ReadCharacteristicAsync();
            if (IsEmptyArray(resultVs)) return null;

            // index is the running byte offset, and each field read is followed by advancing it by
            // that field's width. Reordering or resizing a field therefore means changing both
            // this method and WriteRiderInformationAsync.
            int index = 0;
            var result = new CycleComputerRiderTable()
            {
                Weight = (float)(BitConverter.ToUInt16(resultVs, index) / Resolution),
            };
            index += WidthOf2Byte;
            result.WeightLastUpdateDate = BitConverter.ToInt64(resultVs, index);
            index += WidthOf8Byte;
            result.FTP = (float)(BitConverter.ToUInt16(resultVs, index) / Resolution);
            index += WidthOf2Byte;
            result.FTPLastUpdateDate = BitConverter.ToInt64(resultVs, index);
            index += WidthOf8Byte;
            result.MaxHeartRate = BitConverter.ToUInt16(resultVs, index);
            index += WidthOf2Byte;
            result.MinHeartRate = BitConverter.ToUInt16(resultVs, index);
            index += WidthOf2Byte;
            result.VoxTwoMax = (float)(BitConverter.ToUInt16(resultVs, index) / Resolution);
            index += WidthOf2Byte;
            // The gender byte is handed to FindFirstOrDefault as its numeric value. This mirrors
            // the write, which stores the enum's integer value.
            result.Gender = EnumUtility.FindFirstOrDefault<GENDER>(Convert.ToByte(resultVs[index]));
            index += WidthOf1Byte;
            result.BirthdayYear = BitConverter.ToUInt16(resultVs, index);
            index += WidthOf2Byte;
            result.BirthdayMonth = Convert.ToByte(resultVs[index]);
            index += WidthOf1Byte;
            result.BirthdayDay = Convert.ToByte(resultVs[index]);
            index += WidthOf1Byte;
            // The name has no length prefix or terminator; it is everything after the birthday-day
            // byte. It must therefore stay the last field, and an empty tail gives an empty
            // string.
            result.Name = Encoding.UTF8.GetString(resultVs, index, resultVs.Length - index);
            return result;
        }

        /// <summary>
        /// write rider information.
        /// </summary>
        /// <param name="riderTable">rider table</param>
        /// <returns>success or not</returns>
        public async Task<ERROR_CODE> WriteRiderInformationAsync(CycleComputerRiderTable riderTable)
        {
            return await this.UsingSemaphore(async () =>
            {
                var write = new List<byte>();
                // Math.Round before the cast avoids truncation: if Weight times Resolution is
                // 704.6, rounding stores 705 where a plain cast would store 704. Results outside 0
                // to 65535 do not fit the UInt16 field.
                write.AddRange(BitConverter.GetBytes((UInt16)Math.Round(riderTable.Weight * Resolution)));
                write.AddRange(BitConverter.GetBytes(riderTable.WeightLastUpdateDate));
                write.AddRange(BitConverter.GetBytes((UInt16)Math.Round(riderTable.FTP * Resolution)));
                write.AddRange(BitConverter.GetBytes(riderTable.FTPLastUpdateDate));
                write.AddRange(BitConverter.GetBytes((UInt16)riderTable.MaxHeartRate));
                write.AddRange(BitConverter.GetBytes((UInt16)riderTable.MinHeartRate));
                write.AddRange(BitConverter.GetBytes((UInt16)Math.Round(riderTable.VoxTwoMax * Resolution)));
                // Convert.ToByte throws an OverflowException for gender values outside 0 to 255
                // rather than wrapping them.
                write.Add(Convert.ToByte((int)riderTable.Gender));
                write.AddRange(BitConverter.GetBytes((UInt16)riderTable.BirthdayYear));
                write.Add(Convert.ToByte(riderTable.BirthdayMonth));
                write.Add(Convert.ToByte(riderTable.BirthdayDay));
                // A null Name makes Encoding.UTF8.GetBytes throw an ArgumentNullException before
                // anything is sent.
                write.AddRange(Encoding.UTF8.GetBytes(riderTable.Name));

                Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
                // FAILED_COMMUNICATION means the transport write itself failed. Otherwise the
                // device-side code comes from GetErrorCode.
                if (await this.WriteCharacteristicAsync(write.ToArray()))
                    return await this.GetErrorCode();
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
        #endregion
    }
}
