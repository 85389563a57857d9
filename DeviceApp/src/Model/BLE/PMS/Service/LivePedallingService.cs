/*
 * Drives three features of a pedalling sensor over two BLE characteristics: a live pedalling
 * stream, a force preview and zero calibration. Live pedalling joins three notification packets
 * into a 21-byte frame. It decodes torque, cadence, efficiency and two 12-value vectors, then
 * reports the mean of the last three frames through BLEAccessor.OnLivePedalling. Force preview and
 * zero calibration write an operation code to the command characteristic, then wait up to 30
 * seconds on a ManualResetEventSlim that a response handler sets, recording the sensor's answer in
 * the shared PMSError. Every Start method removes its handler before adding it, so a repeated
 * start keeps one subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE.PMS.Service
{
    /// <summary>
    /// Holds per-connection state for one sensor: the packet buffers and three-frame history for
    /// live pedalling, the sample queue and wait event for force preview, and the wait event for
    /// zero calibration. IsForcePreview and IsLivePedalling record which streams were started, and
    /// Dispose reads them to decide what to detach.
    /// </summary>
    class LivePedallingService : PedallingMonitorSensorService
    {
        /// <summary>
        /// One decoded live-pedalling frame, or the average of three. The vector values end up in
        /// -1..1 after PedallingEvent scales them. A fresh instance is all zero, and that is what
        /// the seeded history entries add to the average.
        /// </summary>
        private class PedallingMonitor
        {
            public float Torque;
            public uint Cadence;
            public int Efficiency;
            public float[] NormalVector = new float[12];
            public float[] TangentVector = new float[12];
        }

        /// <summary>
        /// One force preview sample: the two signed 16-bit readings of a 6-byte notification, each
        /// divided by NEWTON.
        /// </summary>
        private class ForcePreview
        {
            public float NormalVector;
            public float TangentVector;
        }

        /// <summary>
        /// Set after the start command is written, before the sensor answers. It is cleared by a
        /// stop, by a failed start and by the sensor's own end-of-preview notification. The
        /// one-second timer ends on its first tick after it turns false.
        /// </summary>
        private bool IsForcePreview { get; set; } = false;
        /// <summary>
        /// Set only after StartLivePedallingMonitoring returns without throwing.
        /// StopLivePedallingAsync and Dispose use it to skip detaching when nothing was started.
        /// </summary>
        private bool IsLivePedalling { get; set; } = false;
        /// <summary>
        /// Operation codes written as the first byte to the LivePedallingUUID characteristic.
        /// Responses carry the code in byte 1, which is how ForcePreviewResponseEvent and
        /// ZeroCalibrationResponseEvent tell them apart.
        /// </summary>
        const byte OPERATION_ZERO_CALIBRATION = 0x01;
        const byte OPERATION_START_FORCE_PREVIEW = 0x02;
        const byte OPERATION_STOP_FORCE_PREVIEW = 0x03;
        const byte OPERATION_SUCCESS = 0x01;
        /// <summary>
        /// Latest packet for each of the three slots of a live-pedalling frame, header byte
        /// included. Each packet has one header byte plus seven data bytes, so the three give the
        /// 21 data bytes that PedallingEvent decodes.
        /// </summary>
        private byte[] livePedallingData1 = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private byte[] livePedallingData2 = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private byte[] livePedallingData3 = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Exact 2-byte notification payloads on which NotifyForcePreviewEvent treats the preview
        /// as ended by the sensor.
        /// </summary>
        private static readonly byte[] PMS_OPE_TIMEOUT = new byte[] { 0x01, 0x01 };
        private static readonly byte[] PMS_OPE_INTERRUPT = new byte[] { 0x01, 0x02 };
        /// <summary>
        /// History of the last three decoded frames. PedallingEvent dequeues one, enqueues one and
        /// reads exactly three entries per frame. The queue must therefore hold three entries
        /// before the first frame, which StartLivePedallingAsync and the 0xF9 reset provide;
        /// Dequeue on an empty queue throws.
        /// </summary>
        private Queue<PedallingMonitor> PedallingMonitors = new Queue<PedallingMonitor>();
        /// <summary>
        /// Holds up to FORCE_PREVIEW_AVERAGE_COUNT samples. NotifyForcePreviewEvent writes them and
        /// the one-second timer reads them, each inside lock (ForcePreviews).
        /// </summary>
        private Queue<ForcePreview> ForcePreviews = new Queue<ForcePreview>();
        /// <summary>
        /// Result of the last sensor response, shared by force preview and zero calibration. Each
        /// operation clears it before writing its command, and the response handlers fill it.
        /// </summary>
        private PMSError PMSError = new PMSError();
        private const byte OPERATION_ZERO_CALIBRATION_SUCCESS = 0x00;
        /// <summary>
        /// Divisor applied to each raw force preview reading; a raw 98 becomes 10.0.
        /// </summary>
        private const float NEWTON = 9.8f;
        /// <summary>
        /// Number of latest force preview samples that the one-second timer averages.
        /// </summary>
        private const int FORCE_PREVIEW_AVERAGE_COUNT = 5;

        /// <summary>
        /// Passes everything to the base class. Device, BLEAccessor, GetCharacteristic, WriteAsync,
        /// PMSTaskSerializer and UPDATE_TIMEOUT used below are not declared here and come from that
        /// hierarchy.
        /// </summary>
        public LivePedallingService(PedallingMonitorSensorBLEAccessor bleAccessor, BLEPedallingMonitorSensor pms, IService service,
            IReadOnlyList<ICharacteristic> characteristics) :
                base(bleAccessor, pms, service, characteristics) { }

        ~LivePedallingService() { }

        /// <summary>
        /// ForcePreviewResponseEvent sets this for both start and stop responses.
        /// StartForcePreviewAsync and StopForcePreviewAsync each reset it before writing their
        /// command and then wait on it, so whichever response arrives releases the wait.
        /// </summary>
        private System.Threading.ManualResetEventSlim ForcePreviewWait = new System.Threading.ManualResetEventSlim(false, 1);

        /// <summary>
        /// Set by ZeroCalibrationResponseEvent; ZeroCalibrationAsync resets it before writing and
        /// then waits up to 30 seconds.
        /// </summary>
        private System.Threading.ManualResetEventSlim ZeroCalibrationWait = new System.Threading.ManualResetEventSlim(false, 1);

        /// <summary>
        /// Detaches handlers with isStopUpdate false, so StopUpdatesAsync is not called during
        /// teardown. The iOS and Android branches run the same calls; on any other platform the
        /// calls are skipped, but both flags are still cleared. The zero calibration handlers are
        /// detached whether or not they were attached. Any exception is logged and not rethrown.
        /// </summary>
        public override async void Dispose()
        {
            try
            {
                if (IsForcePreview)
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        await StopForcePreviewResponseReceiving(false);
                        await StopForcePreviewMonitoring(false);
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        await StopForcePreviewResponseReceiving(false);
                        await StopForcePreviewMonitoring(false);
                    }
                }
                IsForcePreview = false;
                if (IsLivePedalling)
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        await StopLivePedallingMonitoring(false);
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        await StopLivePedallingMonitoring(false);
                    }
                }
                IsLivePedalling = false;
                await StopZeroCalibrationMonitoring(false);
                await StopZeroCalibrationResponseReceiving(false);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Resets the history to three zero frames before subscribing, so the first decoded frame
        /// is averaged with two zero frames. On failure it reports PMS_OPE_START with
        /// UNKNOWN_ERROR, null vectors and int.MaxValue for the numbers, and IsLivePedalling stays
        /// false.
        /// </summary>
        public async Task StartLivePedallingAsync()
        {
            try
            {
                Logger.I("StartLivePedaling[" + Device.Name + "]");
                PedallingMonitors.Clear();
                PedallingMonitors.Enqueue(new PedallingMonitor());
                PedallingMonitors.Enqueue(new PedallingMonitor());
                PedallingMonitors.Enqueue(new PedallingMonitor());
                await StartLivePedallingMonitoring();
                IsLivePedalling = true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                BLEAccessor.OnLivePedalling(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_START, null, null, int.MaxValue, int.MaxValue, int.MaxValue, ERROR.UNKNOWN_ERROR);
            }
        }

        public async Task StopLivePedallingAsync()
        {
            try
            {
                // With nothing running, PMS_OPE_STOP success is reported at once and no
                // characteristic is touched.
                if (!IsLivePedalling)
                {
                    BLEAccessor.OnLivePedalling(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP, null, null, int.MaxValue, int.MaxValue, int.MaxValue, ERROR.SUCCESS);
                    return;
                }
                Logger.I("StopLivePedaling[" + Device.Name + "]");
                // Cleared before unsubscribing, so the flag stays false even if StopUpdatesAsync
                // throws and UNKNOWN_ERROR is reported.
                IsLivePedalling = false;
                await StopLivePedallingMonitoring();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                BLEAccessor.OnLivePedalling(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP, null, null, int.MaxValue, int.MaxValue, int.MaxValue, ERROR.UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Attaches PedallingEvent to the notify characteristic, then starts its updates through
        /// PMSTaskSerializer with the UPDATE_TIMEOUT limit. If GetCharacteristic returns null,
        /// nothing is attached and no error is raised.
        /// </summary>
        public async Task StartLivePedallingMonitoring()
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= PedallingEvent;
                notifyCharacteristic.ValueUpdated += PedallingEvent;
                await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StartUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
            }
        }

        /// <summary>
        /// Always removes the handler when the characteristic is found. The false form, used by
        /// Dispose, stops there and leaves updates running.
        /// </summary>
        public async Task StopLivePedallingMonitoring(bool isStopUpdate = true)
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= PedallingEvent;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StopUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
                }
            }
        }

        /// <summary>
        /// Reassembles frames from notifications whose headers come in groups F0/F1/F2, F3/F4/F5 or
        /// F6/F7/F8. The first two packets of a group only fill their buffers; the third starts
        /// decoding when all three stored headers belong to the same group. Packets longer than 8
        /// bytes are dropped. Shorter ones overwrite only their leading bytes. Unknown headers fall
        /// through with isCompleted false.
        /// </summary>
        public void PedallingEvent(object o, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            byte[] bytes = args.Characteristic.Value;
            Logger.I("Pedalling Event[" + Device.Name + "] : byte : " + BitConverter.ToString(bytes));
            // An empty notification returns here, before bytes[0] is read.
            if (bytes.Length == 0)
            {
                return;
            }
            bool isCompleted = false;
            switch (bytes[0])
            {
                case 0xF0:
                case 0xF3:
                case 0xF6:
                    if (bytes.Length > livePedallingData1.Length)
                    {
                        return;
                    }
                    bytes.CopyTo(livePedallingData1, 0);
                    break;
                case 0xF1:
                case 0xF4:
                case 0xF7:
                    if (bytes.Length > livePedallingData2.Length)
                    {
                        return;
                    }
                    bytes.CopyTo(livePedallingData2, 0);
                    break;
                case 0xF2:
                case 0xF5:
                case 0xF8:
                    if (bytes.Length > livePedallingData3.Length)
                    {
                        return;
                    }
                    bytes.CopyTo(livePedallingData3, 0);
                    // Mixed groups do not complete a frame. For example, F0, F4, F2 leaves
                    // isCompleted false until matching headers are stored.
                    if ((livePedallingData1[0] == 0xF0 && livePedallingData2[0] == 0xF1 && livePedallingData3[0] == 0xF2) ||
                        (livePedallingData1[0] == 0xF3 && livePedallingData2[0] == 0xF4 && livePedallingData3[0] == 0xF5) ||
                        (livePedallingData1[0] == 0xF6 && livePedallingData2[0] == 0xF7 && livePedallingData3[0] == 0xF8))
                    {
                        isCompleted = true;
                    }
                    break;
                // 0xF9 zeroes the buffers and reseeds the history with three zero frames. It
                // reports an all-zero frame at once, without waiting for a full group.
                case 0xF9:
                    Array.Clear(livePedallingData1, 0, livePedallingData1.Length);
                    Array.Clear(livePedallingData2, 0, livePedallingData2.Length);
                    Array.Clear(livePedallingData3, 0, livePedallingData3.Length);
                    PedallingMonitors.Clear();
                    PedallingMonitors.Enqueue(new PedallingMonitor() { Torque = 0, Cadence = 0, Efficiency = 0, NormalVector = new float[12], TangentVector = new float[12] });
                    PedallingMonitors.Enqueue(new PedallingMonitor() { Torque = 0, Cadence = 0, Efficiency = 0, NormalVector = new float[12], TangentVector = new float[12] });
                    PedallingMonitors.Enqueue(new PedallingMonitor() { Torque = 0, Cadence = 0, Efficiency = 0, NormalVector = new float[12], TangentVector = new float[12] });
                    BLEAccessor.OnLivePedalling(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_NOTIFY,
                        new float[12], new float[12], 0, 0, 0, ERROR.SUCCESS);
                    return;
            }
            if (isCompleted)
            {
                // Drops each buffer's header byte and joins the data bytes into raw[0..6],
                // raw[7..13] and raw[14..20]. Layout: torque 2 bytes, cadence 1, efficiency 1, six
                // bytes of normal values, then packed tangent values up to the upper nibble of
                // raw[20].
                byte[] raw = new byte[21];
                Array.Copy(livePedallingData1, 1, raw, 0, 7);
                Array.Copy(livePedallingData2, 1, raw, 7, 7);
                Array.Copy(livePedallingData3, 1, raw, 14, 7);

                int index = 0;
                PedallingMonitor pedallingMonitor = new PedallingMonitor();
                // The new frame is queued before its fields are filled. The queue holds the same
                // reference, so the assignments below still reach the averaged history.
                PedallingMonitors.Dequeue();
                PedallingMonitors.Enqueue(pedallingMonitor);

                // Unsigned 16-bit value in machine byte order with 8 fraction bits. On
                // little-endian hardware, bytes 0x80, 0x0C give 0x0C80 = 3200, and 3200 / 256 =
                // 12.5.
                pedallingMonitor.Torque = BitConverter.ToUInt16(raw, index) / 256.0f;
                index += 2;

                // Cadence and efficiency are single unsigned bytes, 0..255.
                pedallingMonitor.Cadence = raw[index];
                index++;

                pedallingMonitor.Efficiency = raw[index];
                index++;

                // Normal Vector
                int[] normalVectors = new int[12];
                int normalMax = 0;
                // Each of raw[4..9] holds two sign-magnitude nibbles. Bit 7 or bit 3 is the sign
                // (set means negative) and the next three bits are the magnitude 0..7. The ++i
                // inside the body fills two entries per pass, so six passes give twelve. Example:
                // 0xA3 gives -2 then +3.
                for (int i = 0; i < 12; ++i)
                {
                    byte one = raw[index];
                    normalVectors[i] = ((one & 0x80) == 0 ? 1 : -1) * ((one & 0x70) >> 4);
                    if (normalMax < Math.Abs(normalVectors[i]))
                    {
                        normalMax = Math.Abs(normalVectors[i]);
                    }
                    normalVectors[++i] = ((one & 0x8) == 0 ? 1 : -1) * ((one & 0x7));
                    if (normalMax < Math.Abs(normalVectors[i]))
                    {
                        normalMax = Math.Abs(normalVectors[i]);
                    }
                    ++index;
                }

                // Force Vector
                int friction = 0;
                int[] frictionVectors = new int[12];
                int frictionMax = 0;
                {
                    // Value 0 takes its sign from bit 7 of raw[10] and its magnitude from bits
                    // 6..1; 0x8A gives -5.
                    friction = (raw[index] & 0x80) == 0 ? 1 : -1;
                    int data = (raw[index] & 0x7e) >> 1;
                    frictionVectors[0] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[0]))
                    {
                        frictionMax = Math.Abs(frictionVectors[0]);
                    }
                }
                {
                    // Value 1 takes its sign from bit 0 of raw[10]. index then moves to 11, and
                    // the later blocks address raw[11] onward as index + n.
                    friction = (raw[index] & 0x1) == 0 ? 1 : -1;
                    index++;
                    int data = (raw[index] & 0xfc) >> 2;
                    frictionVectors[1] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[1]))
                    {
                        frictionMax = Math.Abs(frictionVectors[1]);
                    }
                }
                {
                    friction = (raw[index] & 0x2) == 0 ? 1 : -1;
                    // Value 2 uses the last bit of raw[11] as its high magnitude bit, followed by
                    // the top five bits of raw[12].
                    int data = ((raw[index] & 0x1) << 5) | ((raw[index + 1] & 0xf8) >> 3);
                    frictionVectors[2] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[2]))
                    {
                        frictionMax = Math.Abs(frictionVectors[2]);
                    }
                }
                {
                    friction = (raw[index + 1] & 0x4) == 0 ? 1 : -1;
                    int data = ((raw[index + 1] & 0x3) << 4) | ((raw[index + 2] & 0xf0) >> 4);
                    frictionVectors[3] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[3]))
                    {
                        frictionMax = Math.Abs(frictionVectors[3]);
                    }
                }
                {
                    friction = (raw[index + 2] & 0x8) == 0 ? 1 : -1;
                    int data = ((raw[index + 2] & 0x7) << 3) | ((raw[index + 3] & 0xe0) >> 5);
                    frictionVectors[4] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[4]))
                    {
                        frictionMax = Math.Abs(frictionVectors[4]);
                    }
                }
                {
                    friction = (raw[index + 3] & 0x10) == 0 ? 1 : -1;
                    int data = ((raw[index + 3] & 0xf) << 2) | ((raw[index + 4] & 0xc0) >> 6);
                    frictionVectors[5] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[5]))
                    {
                        frictionMax = Math.Abs(frictionVectors[5]);
                    }
                }
                {
                    friction = (raw[index + 4] & 0x20) == 0 ? 1 : -1;
                    int data = ((raw[index + 4] & 0x1f) << 1) | ((raw[index + 5] & 0x80) >> 7);
                    frictionVectors[6] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[6]))
                    {
                        frictionMax = Math.Abs(frictionVectors[6]);
                    }
                }
                {
                    friction = (raw[index + 5] & 0x40) == 0 ? 1 : -1;
                    int data = raw[index + 5] & 0x3f;
                    frictionVectors[7] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[7]))
                    {
                        frictionMax = Math.Abs(frictionVectors[7]);
                    }
                }
                {
                    friction = (raw[index + 6] & 0x80) == 0 ? 1 : -1;
                    int data = (raw[index + 6] & 0x7e) >> 1;
                    frictionVectors[8] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[8]))
                    {
                        frictionMax = Math.Abs(frictionVectors[8]);
                    }
                }
                {
                    friction = (raw[index + 6] & 0x1) == 0 ? 1 : -1;
                    int data = (raw[index + 7] & 0xfc) >> 2;
                    frictionVectors[9] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[9]))
                    {
                        frictionMax = Math.Abs(frictionVectors[9]);
                    }
                }
                {
                    friction = (raw[index + 7] & 0x2) == 0 ? 1 : -1;
                    int data = ((raw[index + 7] & 0x1) << 5) | ((raw[index + 8] & 0xf8) >> 3);
                    frictionVectors[10] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[10]))
                    {
                        frictionMax = Math.Abs(frictionVectors[10]);
                    }
                }
                {
                    // Value 11 ends in the upper nibble of raw[20]; the low nibble of that byte is
                    // not read.
                    friction = (raw[index + 8] & 0x4) == 0 ? 1 : -1;
                    int data = ((raw[index + 8] & 0x3) << 4) | ((raw[index + 9] & 0xf0) >> 4);
                    frictionVectors[11] = friction * data;
                    if (frictionMax < Math.Abs(frictionVectors[11]))
                    {
                        frictionMax = Math.Abs(frictionVectors[11]);
                    }
                }
                // Normal magnitudes reach at most 7 and tangent magnitudes 63, so normals are
                // weighted by 9 (7 * 9 = 63). Both are then divided by the larger weighted
                // maximum, which puts every output in -1..1 on one scale. Example: a normal max of
                // 3 (27) and a tangent max of 40 give max 40, so normal 3 becomes 0.675 and
                // tangent -40 becomes -1.
                normalMax *= 9;
                int max = normalMax;
                if (max < frictionMax)
                {
                    max = frictionMax;
                }
                // When every decoded value is zero, max stays 0 and the division is skipped. The
                // new frame's arrays keep their zeros.
                if (max != 0)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        pedallingMonitor.NormalVector[i] = (float)(normalVectors[i] * 9) / max;
                        pedallingMonitor.TangentVector[i] = (float)frictionVectors[i] / max;
                    }
                }
                // Averages the three history frames, which ToArray returns oldest first. Cadence
                // and efficiency use integer division, so cadences 90, 91 and 91 give 90. Right
                // after a start the two zero seeds are still included, so a first torque of 12.5
                // is reported as about 4.17.
                PedallingMonitor now = new PedallingMonitor();
                PedallingMonitor[] array = PedallingMonitors.ToArray();
                {
                    now.Torque = (array[0].Torque + array[1].Torque + array[2].Torque) / 3.0f;
                    now.Cadence = (array[0].Cadence + array[1].Cadence + array[2].Cadence) / 3;
                    now.Efficiency = (array[0].Efficiency + array[1].Efficiency + array[2].Efficiency) / 3;
                    for (int j = 0; j < 12; j++)
                    {
                        now.NormalVector[j] = (array[0].NormalVector[j] + array[1].NormalVector[j] + array[2].NormalVector[j]) / 3.0f;
                        now.TangentVector[j] = (array[0].TangentVector[j] + array[1].TangentVector[j] + array[2].TangentVector[j]) / 3.0f;
                    }
                }
                Logger.I(
                    "LivePedalling[" + Device.Name + "] " +
                    "Cadence=" + now.Cadence + " Torque=" + now.Torque + " Efficiency=" + now.Efficiency + " " +
                    "TangentVector=[" + string.Join<float>(",", now.TangentVector) + "] " +
                    "NormalVector=[" + string.Join<float>(",", now.NormalVector) + "]");
                // Tangent values are passed before normal values in this call.
                BLEAccessor.OnLivePedalling(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_NOTIFY,
                    now.TangentVector, now.NormalVector, now.Torque, now.Cadence, now.Efficiency, ERROR.SUCCESS);
            }
        }
        /// <summary>
        /// Resets the wait, result and sample queue. It attaches the response handler and the
        /// sample handler before writing the start code, so neither an early answer nor early
        /// samples find no handler. It then starts a one-second timer and waits up to 30 seconds
        /// for the response. The outcome is reported once as PMS_OPE_START, with float.MaxValue as
        /// both force values.
        /// </summary>
        public async Task StartForcePreviewAsync()
        {
            try
            {
                ForcePreviewWait.Reset();
                PMSError.Clear();
                lock (ForcePreviews)
                {
                    ForcePreviews.Clear();
                }
                await StartForcePreviewResponseReceiving();
                await StartForcePreviewMonitoring();
                ICharacteristic characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
                byte[] bytes = { OPERATION_START_FORCE_PREVIEW };
                await WriteAsync(characteristic, bytes, "StartForcePreviewAsync");
                // Set before the wait, so the timer can already report averages while the response
                // is pending.
                IsForcePreview = true;
                // Xamarin.Forms repeats the callback while it returns true, here while
                // IsForcePreview holds and Device is connected. Device inside this class resolves
                // to the inherited member, which is why the platform checks name
                // Xamarin.Forms.Device in full.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    float normalAvg = 0;
                    float tangentAvg = 0;
                    // The samples arrive on the Bluetooth thread (NotifyForcePreviewEvent).
                    lock (ForcePreviews)
                    {
                        foreach (var forcePreview in ForcePreviews)
                        {
                            normalAvg += forcePreview.NormalVector;
                            tangentAvg += forcePreview.TangentVector;
                        }
                    }
                    // Five queued samples of 10 give 10; an empty queue gives 0.
                    normalAvg /= FORCE_PREVIEW_AVERAGE_COUNT;
                    tangentAvg /= FORCE_PREVIEW_AVERAGE_COUNT;
                    bool keepRunning = IsForcePreview && Device.State == DeviceState.Connected;
                    if (keepRunning)
                    {
                        BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_NOTIFY, tangentAvg, normalAvg, ERROR.SUCCESS, new PMSError());
                        Logger.I(string.Format("OnForcePreview[{0}], TangentAvg({1}), NormalAvg({2})", Device.Name, tangentAvg, normalAvg));
                    }
                    return keepRunning;
                });
                // The blocking Wait runs on a thread-pool task, so the awaiting caller's thread is
                // not held. Wait returns on a signal or after 30 seconds, and IsSet then tells the
                // two apart.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    ForcePreviewWait.Wait(TimeSpan.FromSeconds(30.0));
                });
                var error = ERROR.SUCCESS;
                if (!ForcePreviewWait.IsSet)
                {
                    error = ERROR.TIMEOUT_ERROR;
                }
                else
                {
                    // State 1 counts as success. Any other recorded state is reported as
                    // UNKNOWN_ERROR, with PMSError passed along for detail.
                    error = (PMSError.State == 1) ? ERROR.SUCCESS : ERROR.UNKNOWN_ERROR;
                }
                // A start that failed ends the timer and detaches the handlers, as the catch does.
                if (error != ERROR.SUCCESS)
                {
                    IsForcePreview = false;
                    await StopForcePreviewMonitoring();
                    await StopForcePreviewResponseReceiving();
                }
                BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_START, float.MaxValue, float.MaxValue, error, PMSError);
            }
            catch (Exception exception)
            {
                // Each cleanup step has its own try, so a failure in one skips neither the other
                // nor the final report.
                IsForcePreview = false;
                Logger.LogException(exception);
                try
                {
                    await StopForcePreviewMonitoring();
                }
                catch (Exception) { }
                try
                {
                    await StopForcePreviewResponseReceiving();
                }
                catch (Exception) { }
                BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_START, float.MaxValue, float.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError());
            }
        }
        /// <summary>
        /// Clears the flag first so the timer stops, then detaches the sample handler and stops its
        /// updates. It writes the stop code and waits up to 30 seconds. The response handler
        /// attached by the start is still in place to catch the stop response, and the finally
        /// block removes it.
        /// </summary>
        public async Task StopForcePreviewAsync()
        {
            ERROR error = ERROR.SUCCESS;
            try
            {
                // With no preview running, no command is written and PMS_OPE_STOP success is
                // reported here.
                if (!IsForcePreview)
                {
                    BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP, float.MaxValue, float.MaxValue, ERROR.SUCCESS, new PMSError());
                    return;
                }
                PMSError.Clear();
                IsForcePreview = false;
                ForcePreviewWait.Reset();
                await StopForcePreviewMonitoring();
                ICharacteristic characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
                byte[] bytes = { OPERATION_STOP_FORCE_PREVIEW };
                await WriteAsync(characteristic, bytes, "StopForcePreviewAsync");
                await System.Threading.Tasks.Task.Run(() =>
                {
                    ForcePreviewWait.Wait(TimeSpan.FromSeconds(30.0));
                });
                if (!ForcePreviewWait.IsSet)
                {
                    error = ERROR.TIMEOUT_ERROR;
                }
                else
                {
                    // Same rule as the start: state 1 is success, any other state is
                    // UNKNOWN_ERROR.
                    error = (PMSError.State == 1) ? ERROR.SUCCESS : ERROR.UNKNOWN_ERROR;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                error = ERROR.UNKNOWN_ERROR;
            }
            finally
            {
                // Runs on every path, so the caller always receives a final stop report; after an
                // exception it carries UNKNOWN_ERROR.
                await StopForcePreviewResponseReceiving();
                BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP, float.MaxValue, float.MaxValue, error, PMSError);
            }
        }
        /// <summary>
        /// Reads barometric pressure through the IAltimeter dependency service and writes the
        /// calibration code followed by two pressure bytes. It reports PMS_OPE_START success as
        /// soon as the write completes, then waits up to 30 seconds for
        /// ZeroCalibrationResponseEvent. The outcome is reported only as PMS_OPE_STOP from the
        /// finally block.
        /// </summary>
        public async Task ZeroCalibrationAsync()
        {
            ERROR error = ERROR.SUCCESS;
            try
            {
                ZeroCalibrationWait.Reset();
                PMSError.Clear();
                double pressureHpa = await Xamarin.Forms.DependencyService.Get<IAltimeter>().GetPressureAsync();
                byte[] pressure = new byte[2] { 0xff, 0xff };
                // double.MaxValue marks a missing reading; the sensor then receives 0xFF, 0xFF.
                if (!pressureHpa.Equals(double.MaxValue))
                {
                    // Hundredths of a hPa, offset by 50000: 1013.25 hPa gives 101325 - 50000 =
                    // 51325 (0xC87D). The ushort holds the result only for pressures from 500 to
                    // 1155.35 hPa.
                    ushort scaledPressure = (ushort)(pressureHpa * 100 - 50000);
                    // BitConverter uses machine byte order; on little-endian hardware 51325 is
                    // sent as 0x7D, 0xC8.
                    pressure = BitConverter.GetBytes(scaledPressure);
                }
                // Attached before the write, so an answer that arrives quickly still finds the
                // handler.
                await StartZeroCalibrationResponseReceiving();
                ICharacteristic characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
                byte[] bytes = new byte[3] { OPERATION_ZERO_CALIBRATION, pressure[0], pressure[1] };
                await WriteAsync(characteristic, bytes, "ZeroCalibrationAsync");
                BLEAccessor.OnZeroCalibration(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_START, ERROR.SUCCESS, PMSError);
                await System.Threading.Tasks.Task.Run(() =>
                {
                    ZeroCalibrationWait.Wait(TimeSpan.FromSeconds(30.0));
                });
                if (!ZeroCalibrationWait.IsSet)
                {
                    // A response that does arrive leaves error at SUCCESS here, whatever state it
                    // carries.
                    error = ERROR.TIMEOUT_ERROR;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                error = ERROR.UNKNOWN_ERROR;
            }
            finally
            {
                await StopZeroCalibrationResponseReceiving();
                // A state of 4 from the sensor is an error; a timeout or a failure before the
                // answer keeps its own error.
                BLEAccessor.OnZeroCalibration(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP,
                    (PMSError.State == 4) ? ERROR.UNKNOWN_ERROR : error,
                    PMSError);
            }
        }

        /// <summary>
        /// Handles notifications on the command characteristic. Payloads shorter than 4 bytes, or
        /// with anything but the calibration code in byte 1, are ignored. Otherwise bytes 2 and 3
        /// go into PMSError and the waiting ZeroCalibrationAsync is released. Byte 0 is not
        /// checked.
        /// </summary>
        public void ZeroCalibrationResponseEvent(object o, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            byte[] bytes = args.Characteristic.Value;
            Logger.I("ZeroCalibrationResponseEvent[" + Device.Name + "] : byte : " + BitConverter.ToString(bytes));
            if (bytes.Length < 4)
            {
                return;
            }
            // Zero Calibration
            if (bytes[1] == OPERATION_ZERO_CALIBRATION)
            {
                PMSError.Set(bytes[2], bytes[3]);
                ZeroCalibrationWait.Set();
            }
        }

        /// <summary>
        /// Shares the command characteristic with the calibration handler. Byte 1 selects the
        /// operation and byte 2 is stored as the result, with 0 as the second PMSError value. Any
        /// other code in byte 1 leaves the wait untouched, so the caller times out unless a
        /// matching response follows.
        /// </summary>
        public void ForcePreviewResponseEvent(object o, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            byte[] bytes = args.Characteristic.Value;
            Logger.I("ForcePreviewResponseEvent[" + Device.Name + "] : byte : " + BitConverter.ToString(bytes));
            if (bytes.Length < 3)
            {
                return;
            }
            switch (bytes[1])
            {
                // Start
                case OPERATION_START_FORCE_PREVIEW:
                    PMSError.Set(bytes[2], 0);
                    ForcePreviewWait.Set();
                    break;
                // Stop
                case OPERATION_STOP_FORCE_PREVIEW:
                    PMSError.Set(bytes[2], 0);
                    ForcePreviewWait.Set();
                    break;
            }
        }

        /// <summary>
        /// Attaches the calibration handler to LivePedallingUUID, the same characteristic the
        /// commands are written to.
        /// </summary>
        public async Task StartZeroCalibrationResponseReceiving()
        {
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ZeroCalibrationResponseEvent;
                characteristic.ValueUpdated += ZeroCalibrationResponseEvent;
                await PMSTaskSerializer.Run(canceller => { return characteristic.StartUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
            }
        }

        /// <summary>
        /// With false, only the handler is removed and updates keep running.
        /// </summary>
        public async Task StopZeroCalibrationResponseReceiving(bool isStopUpdate = true)
        {
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ZeroCalibrationResponseEvent;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => { return characteristic.StopUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
                }
            }
        }

        /// <summary>
        /// Attaches the start/stop response handler to LivePedallingUUID; StopForcePreviewAsync
        /// relies on it still being attached.
        /// </summary>
        public async Task StartForcePreviewResponseReceiving()
        {
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ForcePreviewResponseEvent;
                characteristic.ValueUpdated += ForcePreviewResponseEvent;
                await PMSTaskSerializer.Run(canceller => { return characteristic.StartUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
            }
        }

        public async Task StopForcePreviewResponseReceiving(bool isStopUpdate = true)
        {
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ForcePreviewResponseEvent;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => { return characteristic.StopUpdatesAsync(); }, TimeSpan.FromSeconds(UPDATE_TIMEOUT));
                }
            }
        }

        /// <summary>
        /// Uses a fixed 15-second limit instead of UPDATE_TIMEOUT.
        /// </summary>
        public async Task StartForcePreviewMonitoring()
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= NotifyForcePreviewEvent;
                notifyCharacteristic.ValueUpdated += NotifyForcePreviewEvent;
                await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StartUpdatesAsync(); }, TimeSpan.FromSeconds(15.0));
            }
        }

        public async Task StopForcePreviewMonitoring(bool isStopUpdate = true)
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= NotifyForcePreviewEvent;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StopUpdatesAsync(); }, TimeSpan.FromSeconds(15.0));
                }
            }
        }

        /// <summary>
        /// Receives every notification on the shared notify characteristic. Only 2-byte and 6-byte
        /// payloads are acted on; other lengths are ignored.
        /// </summary>
        public void NotifyForcePreviewEvent(object o, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            byte[] bytes = args.Characteristic.Value;
            Logger.I("Notify Force Preview Event[" + Device.Name + "], byte : " + BitConverter.ToString(bytes));
            // A 2-byte payload means the sensor ended the preview itself. The flag is cleared,
            // which ends the timer, and the handlers are detached before the stop is reported.
            if (bytes.Length == 2)
            {
                if (bytes.SequenceEqual(PMS_OPE_TIMEOUT) ||
                    bytes.SequenceEqual(PMS_OPE_INTERRUPT))
                {
                    IsForcePreview = false;
                    // With false, no await is reached, so each call finishes synchronously before
                    // the next line runs.
                    StopForcePreviewMonitoring(false);
                    StopForcePreviewResponseReceiving(false);
                    BLEAccessor.OnForcePreview(Device.Id.ToString(), Device.Name, PMS_OPERATION.PMS_OPE_STOP, float.MaxValue, float.MaxValue, ERROR.SUCCESS, new PMSError());
                }
            }
            else if (bytes.Length == 6)
            {
                ForcePreview forcePreview = new ForcePreview();
                // Bytes 2-3 and 4-5 are signed 16-bit readings in machine byte order; bytes 0-1
                // are not read. A raw -196 becomes -20.
                forcePreview.NormalVector = (float)(BitConverter.ToInt16(bytes, 2 + 0) / NEWTON);
                forcePreview.TangentVector = (float)(BitConverter.ToInt16(bytes, 4 + 0) / NEWTON);
                lock (ForcePreviews)
                {
                    // Keeps at most five samples by dropping the oldest before adding.
                    if (ForcePreviews.Count >= FORCE_PREVIEW_AVERAGE_COUNT)
                    {
                        ForcePreviews.Dequeue();
                    }
                    ForcePreviews.Enqueue(forcePreview);
                }
            }
        }

        /// <summary>
        /// Attaches a handler that only logs the payload. Calibration results are taken from the
        /// command characteristic by ZeroCalibrationResponseEvent instead.
        /// </summary>
        public async Task StartZeroCalibrationMonitoring()
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= NotifyZeroCalibrationEvent;
                notifyCharacteristic.ValueUpdated += NotifyZeroCalibrationEvent;
                await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StartUpdatesAsync(); }, TimeSpan.FromSeconds(15.0));
            }
        }

        /// <summary>
        /// Dispose calls this with false to detach the logging handler.
        /// </summary>
        public async Task StopZeroCalibrationMonitoring(bool isStopUpdate = true)
        {
            ICharacteristic notifyCharacteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.LivePedallingNotifyUUID);
            if (notifyCharacteristic != null)
            {
                notifyCharacteristic.ValueUpdated -= NotifyZeroCalibrationEvent;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => { return notifyCharacteristic.StopUpdatesAsync(); }, TimeSpan.FromSeconds(15.0));
                }
            }
        }

        /// <summary>
        /// Logs each payload and does nothing else.
        /// </summary>
        public void NotifyZeroCalibrationEvent(object o, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            byte[] bytes = args.Characteristic.Value;
            Logger.I("Notify Zero Calibration Event[" + Device.Name + "] : byte : " + BitConverter.ToString(bytes));
        }
    }
}
