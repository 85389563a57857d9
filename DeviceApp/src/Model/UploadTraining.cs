using DeviceApp.Common;
using System.IO;

namespace DeviceApp.Model
{
    /// <summary>
    /// Holds the working directory, target training file path and workout day for one training
    /// handed to the device.
    /// </summary>
    internal class UploadTraining
    {
        /// <summary>
        /// 作業ディレクトリ
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// TPEAKS用トレーニングフルパス
        /// </summary>
        public string TrainingFileFullpath { get; set; }

        /// <summary>
        /// 作業日の情報
        /// </summary>
        public string WorkoutDay { get; set; }
    }
}
