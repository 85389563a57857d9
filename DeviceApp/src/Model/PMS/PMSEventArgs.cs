/*
 * Defines event argument types for pedalling monitor sensor operations. Each type passes the
 * sensor, the operation, an ERROR value and a PMSError to PMSEventArgs and adds its own payload:
 * firmware update progress, a single pair of force vectors, live pedalling vector arrays with
 * torque, cadence and left/right balance, or the calibration rotation count and cadence. All added
 * properties are get-only and set once in the constructors.
 */
using System;
using CacheDataProvider;

namespace DeviceApp.Model.PMS
{
    public class ChangeModeEventArgs : PMSEventArgs
    {
        /// <summary>
        /// Adds no data of its own beyond the base fields.
        /// </summary>
        public ChangeModeEventArgs(PedallingMonitorSensor pms, PMS_OPERATION ope, ERROR error, PMSError pmsError) : base(pms, ope, error, pmsError)
        {
        }
    }

    public class FirmwareUpdateEventArgs : PMSEventArgs
    {
        /// <summary>
        /// Stored exactly as passed in; no range is checked here.
        /// </summary>
        public int Progress { get; }

        public FirmwareUpdateEventArgs(PedallingMonitorSensor pms, PMS_OPERATION ope, int progress, ERROR error, PMSError pmsError) : base(pms, ope, error, pmsError)
        {
            Progress = progress;
        }
    }

    /// <summary>
    /// フォースプレビューのデータイベント引数
    /// </summary>
    public class ForcePreviewEventArgs : PMSEventArgs
    {
        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public float NormalVector { get; }
        /// <summary>
        /// 接線ベクトル
        /// </summary>
        public float TangentVector { get; }

        /// <summary>
        /// This overload leaves both vectors at their default value of 0.
        /// </summary>
        public ForcePreviewEventArgs(PedallingMonitorSensor pms, PMS_OPERATION operation, ERROR error, PMSError pmsError) : base(pms, operation, error, pmsError)
        {
        }


        /// <summary>
        /// The tangent value comes before the normal value in the parameter list, the reverse of
        /// the order in which the properties are declared.
        /// </summary>
        public ForcePreviewEventArgs(PedallingMonitorSensor pms, PMS_OPERATION operation, float tangentVector, float normalVector, ERROR error, PMSError pmsError) : base(pms, operation, error, pmsError)
        {
            TangentVector = tangentVector;
            NormalVector = normalVector;
        }

    }

    /// <summary>
    /// ライブペダリング開始イベント引数
    /// </summary>
    public class LivePedallingEventArgs : PMSEventArgs
    {
        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public float[] NormalVector { get; }
        /// <summary>
        /// 接線ベクトル
        /// </summary>
        public float[] TangentVector { get; }
        /// <summary>
        /// トルク
        /// </summary>
        public float Torque { get; }
        /// <summary>
        /// ケイデンス
        /// </summary>
        public uint Cadence { get; }

        /// <summary>
        /// 左右のトルク効率バランス
        /// </summary>
        public int Efficiency { get; }

        /// <summary>
        /// No PMSError is taken here; a new PMSError() is always passed to the base instead. The
        /// two arrays are stored by reference, so a handler sees any later change the caller makes
        /// to them.
        /// </summary>
        public LivePedallingEventArgs(PedallingMonitorSensor pms, PMS_OPERATION operation, float[] tangentVector, float[] normalVector, float torque, uint cadence, int efficiency, ERROR error) :
            base(pms, operation, error, new PMSError())
        {

            TangentVector = tangentVector;
            NormalVector = normalVector;
            Torque = torque;
            Cadence = cadence;
            Efficiency = efficiency;
        }
    }


    /// <summary>
    /// マグネットキャリブレーションイベント引数
    /// </summary>
    public class MagnetCalibrationEventArgs : PMSEventArgs
    {
        /// <summary>
        /// ペダル回転数
        /// </summary>
        public uint RotationCount { get; }

        public uint Cadence { get; }

        /// <summary>
        /// The count parameter becomes RotationCount; both values are stored unchanged.
        /// </summary>
        public MagnetCalibrationEventArgs(PedallingMonitorSensor pms, PMS_OPERATION operation, uint count, uint cadence, ERROR error, PMSError pmsError) : base(pms, operation, error, pmsError)
        {
            RotationCount = count;
            Cadence = cadence;
        }

    }
}
