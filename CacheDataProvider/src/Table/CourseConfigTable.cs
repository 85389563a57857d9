/*
 * Stores course and navigation settings for one cycle computer, keyed by CycleComputerID through
 * the base class. Navigation, CueAlert, CourseOutAlert and AutoCornerScale start true and
 * AutoCuePoint starts ON, while NorthUp starts false. The copy constructor and Copy bring every
 * setting plus the base fields; CopyConfig is the narrower path.
 */
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) CourseConfig table
    /// </summary>
    public class CourseConfigTable : CycleComputerConfig {
        public bool Navigation { get; set; } = true;

        public bool CueAlert { get; set; } = true;

        public bool CourseOutAlert { get; set; } = true;

        public bool AutoCornerScale { get; set; } = true;

        public bool NorthUp { get; set; }

        public THREE_STATE AutoCuePoint { get; set; } = THREE_STATE.ON;

        public CourseConfigTable() : base() { }

        public CourseConfigTable(int cycomId) : base(cycomId) { }

        public CourseConfigTable(CourseConfigTable table) : base(table) {
            this.Navigation = table.Navigation;
            this.CueAlert = table.CueAlert;
            this.CourseOutAlert = table.CourseOutAlert;
            this.AutoCornerScale = table.AutoCornerScale;
            this.NorthUp = table.NorthUp;
            this.AutoCuePoint = table.AutoCuePoint;
        }

        /// <summary>
        /// Copy takes CycleComputerID and LastUpdateDateTime from any config through the base, but
        /// the six course settings only when the source is a CourseConfigTable.
        /// </summary>
        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var course = table as CourseConfigTable;
            if (course != null) {
                this.Navigation = course.Navigation;
                this.CueAlert = course.CueAlert;
                this.CourseOutAlert = course.CourseOutAlert;
                this.AutoCornerScale = course.AutoCornerScale;
                this.NorthUp = course.NorthUp;
                this.AutoCuePoint = course.AutoCuePoint;
            }
        }

        /// <summary>
        /// Unlike Copy, this keeps the current CycleComputerID and NorthUp: the base copies only
        /// LastUpdateDateTime, and NorthUp is not among the settings taken.
        /// </summary>
        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            var course = table as CourseConfigTable;
            if (course != null) {
                this.Navigation = course.Navigation;
                this.CueAlert = course.CueAlert;
                this.CourseOutAlert = course.CourseOutAlert;
                this.AutoCornerScale = course.AutoCornerScale;
                this.AutoCuePoint = course.AutoCuePoint;
            }
        }
    }
}
