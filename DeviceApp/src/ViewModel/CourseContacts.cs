/*
 * Holds one course's name, total distance, source and elevation for a list row, and formats them
 * in the unit system set in the app configuration. The formatted properties read that setting each
 * time they are evaluated, so they follow a unit change the next time they are read.
 */
using CacheDataProvider;
using DeviceApp.Model.Common;
using System;

namespace DeviceApp.ViewModel
{
    public class CourseContacts
    {
        /// <summary>
        /// A dummy row gets the name "Dummy"; its distance and elevation stay 0, so both formatted
        /// values show "--".
        /// </summary>
        public CourseContacts(bool isDummy = false)
        {
            this.IsDummy = isDummy;
            if (isDummy)
            {
                this.CourseName = "Dummy";
            }
        }

        /// <summary>
        /// True : リストのDummy Data
        /// </summary>
        public bool IsDummy { get; private set; }
        /// <summary>
        /// コース名
        /// </summary>
        public string CourseName { get; set; }
        /// <summary>
        /// 総距離
        /// </summary>
        public float Distance { get; set; }
        /// <summary>
        /// 出所
        /// </summary>
        public COURSE_SOURCE Sourse { get; set; }
        /// <summary>
        /// 総獲得標高
        /// </summary>
        public int Elevation { get; set; }

        public string filePath { get; set; }

        /// <summary>
        /// 距離のフォーマット
        /// </summary>
        public string FormattedDistance
        {
            get
            {
                // Zero shows "--"; negative values are formatted like any other.
                if (this.Distance == 0)
                {
                    return "--";
                }

                if (this.IsTypeSi())
                {
                    // Converts to kilometres with two decimals; double.ToString drops trailing
                    // zeros and uses the current culture, e.g. 12300 gives "12.3km".
                    double km = Math.Round((this.Distance / 1000d), 2, MidpointRounding.AwayFromZero);

                    return km.ToString() + "km";
                }

                // Uses 1609.34 per mile, e.g. 16093.4 gives "10mi".
                double mi = Math.Round(this.Distance / 1609.34, 2, MidpointRounding.AwayFromZero);

                return mi.ToString() + "mi";
            }
        }

        /// <summary>
        /// 標高のフォーマット
        /// </summary>
        public string FormattedElevation
        {
            get
            {
                // ０の場合はハイフン
                if (this.Elevation == 0)
                {
                    return "--";
                }

                if (this.IsTypeSi())
                {
                    return this.Elevation.ToString() + "m";
                }

                // Rounds to whole feet, e.g. 100 gives 328.084, shown as "328ft".
                double ft = Math.Round(this.Elevation * 3.28084, 0, MidpointRounding.AwayFromZero);

                return ft.ToString() + "ft";
            }
        }

        /// <summary>
        /// コース情報
        /// </summary>
        public string CourseInformation
        {
            get
            {
                // For example, the source, three spaces, then "12.3km / 100m".
                return string.Format("{0}   {1} / {2}", this.Sourse, FormattedDistance, FormattedElevation);
            }
        }

        /// <summary>
        /// SIの場合はTrue
        /// </summary>
        /// <returns></returns>
        private bool IsTypeSi()
        {
            CacheDataProvider.UNIT_TYPE unitType = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().UnitType;

            return unitType == UNIT_TYPE.SI;
        }
    }
}
