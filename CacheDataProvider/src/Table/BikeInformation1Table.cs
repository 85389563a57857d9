/*
 * Holds information for one bike: tire circumference in millimetres, which starts at 2096, and a
 * bike name. When no name has been set, the name is derived from the bike ID through a fixed table
 * of six names, so a fresh row still returns a label. A formatted text form of the circumference
 * is read-only and is not stored, because [Ignore] keeps sqlite-net from mapping it. Copies take
 * the base part first, then the name and the circumference.
 */
using SQLite;


namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイク情報1テーブル
    /// </summary>
    public class BikeInformation1Table : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// タイヤ周長(mm)
        /// </summary>
        public double TirePerimeter { get; set; } = 2096;

        /// <summary>
        /// タイヤ周長(mm)
        /// </summary>
        [Ignore]
        public string TirePerimeterText
        {
            get
            {
                // The custom format ".0" keeps one decimal place and uses the current culture's
                // separator: 2096 gives "2096.0", 2096.46 gives "2096.5", and 0.5 gives ".5"
                // because no digit is placed before the point.
                return string.Format("{0:.0}", this.TirePerimeter);
            }
        }

        /// <summary>
        /// バイク名
        /// </summary>
        public string BikeName

        {
            get
            {
                // Null and empty both count as unset, and the fallback uses BikeID at the time of
                // reading, so changing BikeID changes the name returned.
                if (string.IsNullOrEmpty(bikeName))
                {
                    return GetBikeName(this.BikeID);
                }
                return bikeName;
            }
            set
            {
                bikeName = value;
            }
        }
        private string bikeName;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeInformation1Table()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public BikeInformation1Table(int cycomId, int bikeId) : base(cycomId, bikeId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイク情報テーブル</param>
        public BikeInformation1Table(BikeInformation1Table table) : base(table)
        {
            // Reading table.BikeName goes through the getter, so a source without its own name
            // hands over the derived one. For example, a source with BikeID 2 and no name makes
            // this copy store "Training", and the copy keeps it even if BikeID later changes.
            this.BikeName = table.BikeName;
            this.TirePerimeter = table.TirePerimeter;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイク情報テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeInformation1Table copyTable = table as BikeInformation1Table;
            if (copyTable != null)
            {
                this.BikeName = copyTable.BikeName;
                this.TirePerimeter = copyTable.TirePerimeter;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイク情報テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeInformation1Table copyTable = table as BikeInformation1Table;
            if (copyTable != null)
            {
                this.BikeName = copyTable.BikeName;
                this.TirePerimeter = copyTable.TirePerimeter;
            }
        }
        #endregion

        /// <summary>
        /// バイク名をバイクIDから取得
        /// </summary>
        /// <param name="bikeId">バイクID</param>
        /// <returns>バイク名</returns>
        private static string GetBikeName(int bikeId)
        {
            switch (bikeId)
            {
                case 1:
                    {
                        return "Race";
                    }
                case 2:
                    {
                        return "Training";
                    }
                case 3:
                    {
                        return "Indoor";
                    }
                case 4:
                    {
                        return "Time Trial";
                    }
                case 5:
                    {
                        return "Spare #1";
                    }
                case 6:
                    {
                        return "Spare #2";
                    }
                default:
                    {
                        // IDs outside 1 to 6, such as 0 or 7, give an empty string, so BikeName
                        // stays empty for them until a name is assigned.
                        return string.Empty;
                    }
            }
        }

    }
}
