/*
 * Holds one workout entry parsed from the TrainingPeaks list response, with WorkoutDay as yyyyMMdd
 * text.
 */
namespace DeviceApp.Model.TrainingPeaks
{
    internal class TrainingInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string WorkoutDay { get; set; }
        public string LastModifiedDate { get; set; }
    }
}
