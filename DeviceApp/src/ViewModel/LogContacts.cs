using System;
using System.IO;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Log;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Ride-log list item with upload state. The parameterless constructor makes a dummy item with
    /// no CycleComputerLog.
    /// </summary>
    public class LogContacts : NotifyPropertyChangedBase
    {
        /// <summary/>
        /// <param name="log"><see cref="CycleComputerLog"/></param>
        public LogContacts(CycleComputerLog log)
        {
            this.CycleComputerLog = log;
            // Status must be set before Progress, because the Progress setter depends on it. The
            // finished value of 1 sticks only when Status is LOADED; any status other than LOADING
            // forces 0.
            this.Status = log.UploadStatus;
            this.JsonStatus = log.JsonStatus;

            if (log.IsUploadFinished)
                this.Progress = 1;
        }

        /// <summary>
        /// ダミーデータを返す
        /// </summary>
        public LogContacts()
        {
            // A dummy has no CycleComputerLog. Getters check IsDummy first, and StartUpload must
            // not be called on a dummy.
            this.IsDummy = true;
        }

        /// <summary>
        /// True : リストのDummy Data
        /// </summary>
        public readonly bool IsDummy;

        /// <summary>
        /// アップロード処理を行う際のセットアップを行う
        /// </summary>
        public void StartUpload()
        {
            // NOT_LOADING is set first, so the following Progress assignment is stored as 0.
            this.Status = UPLOAD_STATUS.NOT_LOADING;
            this.Progress = 0;

            // CycleComputerLogにも開始を伝える
            this.CycleComputerLog.StartUpload();
            // The re-upload button and the progress bar read the log's status, changed only now.
            OnPropertyChanged("IsReuploadButtonVisible");
            OnPropertyChanged("IsReuploadButtonEnabled");
            OnPropertyChanged("IsProgressVisible");
        }

        /// <summary>
        /// Logファイル名
        /// </summary>
        public string LogFileBaseName
        {
            get
            {
                if (this.IsDummy)
                    return "Dummy";
                else
                    return Path.GetFileNameWithoutExtension(this.CycleComputerLog.Filename) + "\n(" + this.CycleComputerLog.DeviceID + ")";
            }
        }

        private UPLOAD_STATUS status;
        /// <summary>
        /// アップロードの状態
        /// </summary>
        public UPLOAD_STATUS Status
        {
            get { return this.status; }
            set
            {
                // The derived getters read CycleComputerLog.UploadStatus. Changing Status and
                // StartUpload are what trigger their notifications.
                if (this.status != value)
                {
                    this.status = value;
                    OnPropertyChanged("IsReuploadButtonVisible");
                    OnPropertyChanged("IsReuploadButtonEnabled");
                    OnPropertyChanged("IsProgressVisible");
                    OnPropertyChanged("UploadStatus");
                }
            }
        }

        /// <summary>
        /// Statusをテキストに変換
        /// </summary>
        public string UploadStatus
        {
            get
            {
                if (this.IsDummy)
                    return "Dummy";
                else
                    return this.Status.ToText();
            }
        }

        private double progress;
        /// <summary>
        /// アップロードの進捗(progress: 0～1)
        /// </summary>
        public double Progress
        {
            get { return this.progress; }
            set
            {
                // LOADED forces 1 and any status other than LOADING forces 0. Under LOADING the value
                // is clamped to 0..1, e.g. 1.3 → 1. A notification is raised on every assignment,
                // even when nothing changed.
                if (this.Status == UPLOAD_STATUS.LOADED)
                {
                    this.progress = 1.0;
                }
                else if (this.Status != UPLOAD_STATUS.LOADING)
                {
                    this.progress = 0.0;
                }
                else if (this.progress != value)
                {
                    if (value < 0)
                    {
                        this.progress = 0.0;
                    }
                    else if (value > 1)
                    {
                        this.progress = 1.0;
                    }
                    else
                    {
                        this.progress = value;
                    }

                }
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// CycleComputerLog
        /// </summary>
        public CycleComputerLog CycleComputerLog { get; }

        /// <summary>
        /// 再アップロードボタンの表示状態
        /// </summary>
        public int IsReuploadButtonVisible
        {
            get
            {
                if (this.IsDummy)
                    return 0;

                // Returns 100 only for the finished statuses listed. Keep this list the same as in
                // IsReuploadButtonEnabled.
                if (this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.LOADED &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.FAILED &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.NETWORK_UNAVAILABLE &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.FAILED_LOGIN &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.INVALID)
                    return 0;

                return 100;
            }
        }

        /// <summary>
        /// 再アップロードボタンが押せるか
        /// </summary>
        public bool IsReuploadButtonEnabled
        {
            get
            {
                if (this.IsDummy)
                    return false;

                if (this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.LOADED &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.FAILED &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.NETWORK_UNAVAILABLE &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.FAILED_LOGIN &&
                    this.CycleComputerLog.UploadStatus != UPLOAD_STATUS.INVALID)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// アップロード処理用プログレスバーの表示状態
        /// </summary>
        public bool IsProgressVisible
        {
            get
            {
                if (this.IsDummy)
                    return false;

                return (this.CycleComputerLog.UploadStatus == UPLOAD_STATUS.LOADING);
            }
        }

        /// <summary>
        /// Copied once from the log at construction and not updated afterwards.
        /// </summary>
        public readonly int JsonStatus;
    }
}
