/*
 * Event argument types for BLE operations. The base class carries the BLE id, the device id, the
 * operation and the ERROR and PMSError values, and each subclass adds the payload for one kind of
 * result: firmware update progress, force preview vectors, live pedalling readings or magnet
 * calibration counts. Every subclass passes the shared fields straight to the base constructor and
 * then sets its own read-only properties, so a handler can switch on the concrete type or on
 * Operation to read the extra values.
 */
using System;
using CacheDataProvider;

namespace DeviceApp.Model.BLE.PMS
{
    public class BLEEventArgs : EventArgs
    {
        /// <summary>
        /// BleID and Operation have public setters, so they can be changed after construction.
        /// DeviceID, Error and PMSError are fixed by the constructor.
        /// </summary>
        public string BleID
        {
            get;
            set;
        }

        public string DeviceID
        {
            get;
        }

        public PMS_OPERATION Operation
        {
            get;
            set;
        }

        public ERROR Error
        {
            get;
        }

        public PMSError PMSError
        {
            get;
        }

        public BLEEventArgs(string id, string deviceId, PMS_OPERATION operation, ERROR error, PMSError pmsError)
        {
            this.BleID = id;
            this.DeviceID = deviceId;
            this.Operation = operation;
            this.Error = error;
            this.PMSError = pmsError;
        }
    }

    /// <summary>
    /// Adds nothing to the base class; only the distinct type lets a handler tell these results
    /// apart.
    /// </summary>
    public class ChangeModeBLEEventArgs : BLEEventArgs
    {
        public ChangeModeBLEEventArgs(string id,
                                      string deviceId,
                                      PMS_OPERATION ope,
                                      ERROR error,
                                      PMSError pmsError) : base(id, deviceId, ope, error, pmsError)
        {
        }
    }

    public class FirmwareUpdateBLEEventArgs : BLEEventArgs
    {
        /// <summary>
        /// Progress is stored exactly as passed; no range is checked here.
        /// </summary>
        public int Progress { get; }

        public FirmwareUpdateBLEEventArgs(string bleId,
                                          string deviceId,
                                          PMS_OPERATION ope,
                                          int progress,
                                          ERROR error,
                                          PMSError pmsError) : base(bleId, deviceId, ope, error, pmsError)
        {
            this.Progress = progress;
        }
    }

    public class ForcePreviewBLEEventArgs : BLEEventArgs
    {
        public float NormalVector { get; }

        public float TangentVector { get; }

        /// <summary>
        /// This overload leaves both vectors at their default 0, so a handler cannot tell from the
        /// values alone whether 0 is a reading or was never set.
        /// </summary>
        public ForcePreviewBLEEventArgs(string id,
                                        string deviceId,
                                        PMS_OPERATION operation,
                                        ERROR error,
                                        PMSError pmsError) : base(id, deviceId, operation, error, pmsError)
        {
        }

        /// <summary>
        /// In this overload tangentVector comes before normalVector, the reverse of the property
        /// declarations, so positional callers must follow this order.
        /// </summary>
        public ForcePreviewBLEEventArgs(string id,
                                        string deviceId,
                                        PMS_OPERATION opeation,
                                        float tangentVector,
                                        float normalVector,
                                        ERROR error,
                                        PMSError pmsError) : base(id, deviceId, opeation, error, pmsError)
        {
            this.TangentVector = tangentVector;
            this.NormalVector = normalVector;
        }
    }

    public class LivePedallingBLEEventArgs : BLEEventArgs
    {
        /// <summary>
        /// The arrays are stored by reference as passed, with no length check. The short
        /// constructor leaves them null.
        /// </summary>
        public float[] NormalVector { get; }

        public float[] TangentVector { get; }

        public float Torque { get; }

        public uint Cadence { get; }

        public int Efficiency { get; }

        /// <summary>
        /// Live pedalling events never take a PMSError from the caller; both constructors pass a
        /// newly constructed PMSError to the base.
        /// </summary>
        public LivePedallingBLEEventArgs(string id,
                                         string deviceId,
                                         PMS_OPERATION operation,
                                         ERROR error) : base(id, deviceId, operation, error, new PMSError())
        {
        }

        /// <summary>
        /// As with force preview, tangent comes before normal in the argument list. Torque, cadence
        /// and efficiency are stored without conversion.
        /// </summary>
        public LivePedallingBLEEventArgs(string id,
                                        string deviceId,
                                        PMS_OPERATION operation,
                                        float[] tangentVector,
                                        float[] normalVector,
                                        float torque,
                                        uint cadence,
                                        int efficiency,
                                        ERROR error) : base(id, deviceId, operation, error, new PMSError())
        {
            this.TangentVector = tangentVector;
            this.NormalVector = normalVector;
            this.Torque = torque;
            this.Cadence = cadence;
            this.Efficiency = efficiency;
        }
    }

    public class MagnetCalibrationBLEEventArgs : BLEEventArgs
    {
        public uint RotationCount { get; }

        public uint Cadence { get; }

        /// <summary>
        /// IsCancel is the only payload property with a public setter, so it can be changed after
        /// the event is created.
        /// </summary>
        public bool IsCancel { get; set; }
        
        public MagnetCalibrationBLEEventArgs(string bleId,
                                             string deviceId,
                                             PMS_OPERATION operation,
                                             uint count,
                                             uint cadence,
                                             bool isCancel,
                                             ERROR error,
                                             PMSError pmsError) : base(bleId,deviceId, operation, error, pmsError)
        {
            this.RotationCount = count;
            this.Cadence = cadence;
            this.IsCancel = isCancel;
        }

        /// <summary>
        /// This overload leaves RotationCount and Cadence at 0.
        /// </summary>
        public MagnetCalibrationBLEEventArgs(string bleId,
                                            string deviceId,
                                            PMS_OPERATION operation,
                                            bool isCancel,
                                            ERROR error,
                                            PMSError pmsError) : base(bleId, deviceId, operation, error, pmsError)
        {
            this.IsCancel = isCancel;
        }
    }
}
