/*
 * Represents one live-partner channel on a cycle computer and keeps it in step between the device,
 * reached over BLE through BleAccessor, and the cached PartnerTable in Value. AddAsync,
 * DeleteAsync and UpdateAsync each send their change to the device first, and only then update
 * Value and call Register, so a refused request leaves the cache untouched. Exceptions are logged,
 * and every failure is reported as FAILED_COMMUNICATION.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.Model.CycleComputer.Config.Partner
{
    public class LivePartner : ConfigBase<PartnerTable>
	{
		/// <summary>
		/// Only the constructor that takes an address sets this; with the other two it stays null,
		/// and AddAsync sends null to the device.
		/// </summary>
		public string Address { get; }

		public LivePartner(int cycomId, string bleId, int channelId) : base(cycomId, bleId, channelId.ToString())
		{
		}

		public LivePartner(int cycomId, string bleId, int channelId, string address, PartnerTable table) : base(cycomId, bleId, channelId.ToString(), table)
		{
			Address = address;
		}

		public LivePartner(int cycomId, string bleId, int channelId, PartnerTable table) : base(cycomId, bleId, channelId.ToString(), table)
		{
            // Copies the ID of the cached partner row for this cycle computer that has the same
            // SecondaryID, or 0 when no row matches.
            Value.ID = (DataProvider.GetCycleComputerMultipleConfig<PartnerTable>(Value.CycleComputerID).FirstOrDefault(t => t.SecondaryID == Value.SecondaryID)?.ID ?? 0);
        }

		public override async Task<ERROR_CODE> AddAsync()
		{
			try
			{
				var p = new PartnerChannelData(Value.ChannelID, Value.DeviceNumber, Address);
				var data = await BleAccessor.AddLivePartnerAsync(BleID, p);
				if ((data != null) && (data.ErrorCode == ERROR_CODE.NO_ERROR))
				{
					Value.Enable = true;
					Register();
					return ERROR_CODE.NO_ERROR;
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
			return ERROR_CODE.FAILED_COMMUNICATION;
		}

		public override async Task<ERROR_CODE> DeleteAsync()
		{
			try
			{
				if (await BleAccessor.DeleteLivePartnerAsync(BleID, Value.ChannelID))
				{
                    Value.Enable = false;
					// Unlike add and update, a delete counts as successful only if the cache write
					// also succeeds.
					if (Register())
					{
						return ERROR_CODE.NO_ERROR;
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
			return ERROR_CODE.FAILED_COMMUNICATION;
		}

		public override async Task<ERROR_CODE> UpdateAsync()
		{
			try
			{
				if (await BleAccessor.ChangePartnerNumberAsync(BleID, Value.ChannelID, Value.PartnerNumber))
				{
					Register();
					return ERROR_CODE.NO_ERROR;
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
			return ERROR_CODE.FAILED_COMMUNICATION;
		}
	}
}
