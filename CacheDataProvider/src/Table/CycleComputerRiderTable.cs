/*
 * Persists a rider profile for a cycle computer: name, body and fitness figures, gender and birth
 * date. The birth date is stored as three integer columns and rebuilt as a DateTime by the
 * unmapped Birthday property. The copy constructor, Copy and CopyConfig call the base step first,
 * then copy the profile fields when the source is also a rider table.
 */
using SQLite;
using System;

namespace CacheDataProvider.Table
{
    public class CycleComputerRiderTable : CycleComputerConfig
    {
        public string Name { get; set; } = "Rider";
        public float Weight { get; set; } = 70.0f;
        public float FTP { get; set; } = 230.0f;
        public int MaxHeartRate { get; set; } = 190;
        public int MinHeartRate { get; set; } = 70;
        public float VoxTwoMax { get; set; } = 50.0f;
        public GENDER Gender { get; set; } = GENDER.MALE;
        public int BirthdayYear { get; set; } = 1970;
        public int BirthdayMonth { get; set; } = 1;
        public int BirthdayDay { get; set; } = 1;
        /// <summary>
        /// These long values have no initializer, so they start at 0 until set.
        /// </summary>
        public long WeightLastUpdateDate { get; set; }
        public long FTPLastUpdateDate { get; set; }

        /// <summary>
        /// Ignored by SQLite-net, so no column exists for it. Each read builds midnight of the
        /// stored date; for example, the defaults give 1 January 1970. An impossible date such as
        /// month 2, day 30 makes the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        [Ignore]
        public DateTime Birthday { get { return new DateTime(this.BirthdayYear, this.BirthdayMonth, this.BirthdayDay, 0, 0, 0); } }
    
        public CycleComputerRiderTable() : base() { }

        public CycleComputerRiderTable(CycleComputerRiderTable table) : base(table)
        {
            this.Name = table.Name;
            this.Weight = table.Weight;
            this.FTP = table.FTP;
            this.MaxHeartRate = table.MaxHeartRate;
            this.MinHeartRate = table.MinHeartRate;
            this.VoxTwoMax = table.VoxTwoMax;
            this.Gender = table.Gender;
            this.BirthdayYear = table.BirthdayYear;
            this.BirthdayMonth = table.BirthdayMonth;
            this.BirthdayDay = table.BirthdayDay;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // A non-rider source yields null, leaving the profile untouched after the base copy.
            CycleComputerRiderTable t = table as CycleComputerRiderTable;
            if (t != null)
            {
                this.Name = t.Name;
                this.Weight = t.Weight;
                this.FTP = t.FTP;
                this.MaxHeartRate = t.MaxHeartRate;
                this.MinHeartRate = t.MinHeartRate;
                this.VoxTwoMax = t.VoxTwoMax;
                this.Gender = t.Gender;
                this.BirthdayYear = t.BirthdayYear;
                this.BirthdayMonth = t.BirthdayMonth;
                this.BirthdayDay = t.BirthdayDay;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Copies the same profile fields as Copy; any difference lies in the base overrides.
            CycleComputerRiderTable t = table as CycleComputerRiderTable;
            if (t != null)
            {
                this.Name = t.Name;
                this.Weight = t.Weight;
                this.FTP = t.FTP;
                this.MaxHeartRate = t.MaxHeartRate;
                this.MinHeartRate = t.MinHeartRate;
                this.VoxTwoMax = t.VoxTwoMax;
                this.Gender = t.Gender;
                this.BirthdayYear = t.BirthdayYear;
                this.BirthdayMonth = t.BirthdayMonth;
                this.BirthdayDay = t.BirthdayDay;
            }
        }
    }
}
