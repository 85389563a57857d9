/*
 * The shape shared by config rows tied to one cycle computer: an ID, a last update time, and two
 * methods that take values from another row.
 */
using System;
using SQLite;

namespace CacheDataProvider.Table
{
    public interface ICycleComputerConfig
    {
        int CycleComputerID { get; set; }
        DateTime LastUpdateDateTime { get; set; }
        void Copy(ICycleComputerConfig table);
        void CopyConfig(ICycleComputerConfig table);
    }
}
