using DeviceApp.Model.CycleComputer;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// A row of C019's list of cycle computers whose settings can be taken over. A dummy row has
    /// the name "Dummy", which C019.xaml collapses to zero height.
    /// </summary>
    public class C019Data
    {
        public C019Data(bool isDummy)
        {
            if (isDummy)
            {
                this.Name = "Dummy";
            }
        }

        public string Name { get; set; }
        public string ID { get; set; }
        public string Date { get; set; }
        public string UpdatedDate { get; set; }
        public CycleComputer Computer { get; set; }
    }
}
