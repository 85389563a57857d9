/*
 * Manages live partners for one bike computer: a BLE search for new partners, and reading each
 * channel's partner configuration. Starting subscribes to the accessor's PartnerDiscovered event
 * and begins the search, with isStartSearch turning repeated starts into no-ops. Stopping ends the
 * search and always unsubscribes. Each discovery becomes a LivePartner bound to the channel given
 * at start and is raised through DiscoveredPartnerEvent. Reading configs queries channels over
 * BLE, falls back per channel when a read fails, and registers every result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.CycleComputer.Config.Partner
{
    public class LivePartners : ConfigsBase<LivePartner>
    {
        /// <summary>
        /// The channel given to the last start; it is stamped onto every partner discovered until
        /// the next start.
        /// </summary>
        private int channelId;
        /// <summary>
        /// Set before the first await, so a second start call made while one is running returns at
        /// once.
        /// </summary>
        private bool isStartSearch = false;

        public event EventHandler<PartnerEventArgs> DiscoveredPartnerEvent;

        public LivePartners(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        /// <summary>
        /// ライブパートナーサーチ開始処理
        /// </summary>
        /// <param name="channelId">ライブパートナー登録先チャンネルID(1-N)</param>
        /// <returns></returns>
        public async Task StartSearchLivePartnerAsync(int channelId)
        {
            try
            {
                if (isStartSearch)
                {
                    return;
                }
                isStartSearch = true;
                this.channelId = channelId;
                BleAccessor.PartnerDiscovered += Accessor_PartnerDiscovered;
                // Subscribing before the search starts means discoveries that arrive as soon as
                // the search begins still reach the handler.
                await BleAccessor.StartSearchingLivePartnerAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // On failure, the flag and the subscription are both undone so a later start can
                // try again.
                isStartSearch = false;
                BleAccessor.PartnerDiscovered -= Accessor_PartnerDiscovered;
            }
        }

        /// <summary>
        /// ライブパートナーサーチ終了処理
        /// </summary>
        /// <returns></returns>
        public async Task StopSearchLivePartnerAsync()
        {
            try
            {
                if (isStartSearch)
                {
                    // The flag is cleared before the BLE stop, so the search counts as stopped
                    // even if the stop throws. That exception is only logged as a warning.
                    isStartSearch = false;
                    await BleAccessor.StopSearchingLivePartnerAsync(BleID);
                }
            }
            catch (Exception ex)
            {
                Logger.W(ex.Message);
            }
            finally
            {
                // Runs whether or not a search was active, so the handler is always detached.
                BleAccessor.PartnerDiscovered -= Accessor_PartnerDiscovered;
            }
        }
        
        private void Accessor_PartnerDiscovered(object sender,
            global::DeviceApp.Model.BLE.CycleComputer.EventArgs.LivePartnerDiscoveredEventArgs e)
        {
            // Copying to a local avoids a null if a subscriber detaches between the check and the
            // call. With no subscriber, the discovery is dropped and nothing is built.
            var handler = DiscoveredPartnerEvent;
            if (handler != null)
            {
                // ChannelID comes from the running search and DeviceNumber from the event.
                var table = new CacheDataProvider.Table.PartnerTable(CycleComputerID)
                {
                    ChannelID = channelId,
                    DeviceNumber = e.DeviceNumber,
                    Type = PARTNER_TYPE.PARTNER,
                    CycleComputerID = CycleComputerID
                };

                var partner = new LivePartner(CycleComputerID, BleID, channelId, e.Address, table);

                handler(this, new PartnerEventArgs(partner, ERROR.SUCCESS));
            }
        }

        public async Task<IReadOnlyList<LivePartner>> GetLivePartnerConfigs()
        {
            // Channels are numbered 1 to PARTNER_NUMBER and read in order, one at a time. The list
            // always gets PARTNER_NUMBER entries because ReadLivePartnerAsync never returns null.
            var partners = new List<LivePartner>(CacheDataProvider.Define.PARTNER_NUMBER);
            for (int i = 0; i < CacheDataProvider.Define.PARTNER_NUMBER; i++)
            {
                var channelId = i + 1;
                var partner = await ReadLivePartnerAsync(channelId);
                partners.Add(partner);
            }

            // Every entry is registered, including the fallback ones built without a device table.
            partners.ForEach(partner => partner.Register());

            return partners;
        }

        public async Task<LivePartner> GetLivePartnerConfig(int channelId)
        {
            var partner = await ReadLivePartnerAsync(channelId);
            partner.Register();
            return partner;
        }

        /// <summary>
        /// BLEを通じてライブパートナー情報を取得する。
        /// 取得出来ない場合などは DB から取得した値を返却する。
        /// 取得した値を利用する場合は、Register メソッドを実行して保存すること。
        /// </summary>
        private async Task<LivePartner> ReadLivePartnerAsync(int channelId)
        {
            try
            {
                var table = await BleAccessor.ReadPartnerDetailsAsync(BleID, channelId);
                // A null table falls through to the same fallback used after an exception.
                if (table != null)
                {
                    return new LivePartner(CycleComputerID, BleID, channelId, table);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return new LivePartner(CycleComputerID, BleID, channelId);
        }
    }
}
