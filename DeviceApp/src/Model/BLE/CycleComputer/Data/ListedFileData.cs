/*
 * Holds one file-listing entry: size, name and update time. The update time arrives as Unix
 * milliseconds and is converted through DateTimeOffset. The resulting DateTime holds the UTC clock
 * value with unspecified kind.
 */
using System;
using System.Diagnostics;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    [DebuggerDisplay("{FileSize}/{FileUpdateDate.ToString()}/{FileName}")]
    public class ListedFileData
    {
        public long FileSize { get; }
        public DateTime FileUpdateDate { get; }
        public string FileName { get; }

        public ListedFileData(long fileSize, long fileUpdateDate, string fileName)
        {
            FileSize = fileSize;
            FileUpdateDate = DateTimeOffset.FromUnixTimeMilliseconds(fileUpdateDate).DateTime;
            FileName = fileName;
        }
    }
}
