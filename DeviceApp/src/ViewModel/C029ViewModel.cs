/*
 * Fills a list of the default page sets with display names and tag messages each time the view
 * attaches. When a row is tapped, it stores the row's position in the application properties,
 * saves them, and pushes C030. The class raises no property notices itself; the view sees changes
 * only through the ObservableCollection.
 */
using DeviceApp.Model.DataField;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C029ViewModel
    {
        private readonly INavigation navigation;

        public ICommand ListItemTappedCommand { get; }

        public ObservableCollection<C029ItemData> PageSetDataList { get; } =
            new ObservableCollection<C029ItemData>();

        public C029ViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // The tapped item arrives as the command parameter, and IndexOf gives its position in
            // PageSetDataList, or -1 if it is not there. The list position is stored, not the page
            // set's ID, and properties are saved before navigating.
            ListItemTappedCommand = new Command(async (object sender) =>
            {
                var index = PageSetDataList.IndexOf(sender as C029ItemData);
                var props = Application.Current.Properties;
                props[PropertiesKey.SelectedPagesetIndex] = index;
                await Application.Current.SavePropertiesAsync();
                await NavigationU.SafePushAsync(navigation, new C030());
            });
        }

        public void OnAttachView()
        {
            // Rebuilt from scratch on each attach, so rows are not duplicated.
            PageSetDataList.Clear();
            var data = new C029ItemData();
            foreach (var pageSetRoot in PageSetManager.GetDefaultPageSet(false))
            {
                // The ID must be a decimal integer string, because int.Parse throws otherwise. For
                // example, ID "2" gives the name PageSet3.
                var index = int.Parse(pageSetRoot.PageSet.ID);
                data = new C029ItemData
                {
                    Name = GetPageSetName(index),
                    Text = GetTagMessage(pageSetRoot.PageSet.Tag)
                };
                PageSetDataList.Add(data);
            }
        }

        /// <summary>
        /// Maps 0 to 5 onto the six PageSet resources and 6 onto Training. Any other index gives an
        /// empty name.
        /// </summary>
        private string GetPageSetName(int pageSetIndex)
        {
            string name = "";
            switch (pageSetIndex)
            {
                case 0:
                    name = Resource.AppResources.PageSet1;
                    break;
                case 1:
                    name = Resource.AppResources.PageSet2;
                    break;
                case 2:
                    name = Resource.AppResources.PageSet3;
                    break;
                case 3:
                    name = Resource.AppResources.PageSet4;
                    break;
                case 4:
                    name = Resource.AppResources.PageSet5;
                    break;
                case 5:
                    name = Resource.AppResources.PageSet6;
                    break;
                case 6:
                    name = Resource.AppResources.Training;
                    break;
            }
            return name;
        }

        /// <summary>
        /// Null or empty tags, and tags matching none of the six fixed strings, yield an empty
        /// message. Each fixed string picks the PagesetTag resource with the same number.
        /// </summary>
        private static string GetTagMessage(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return string.Empty;
            }

            var message = string.Empty;
            switch (tag)
            {
                case "201812pageset1Tag":
                    message = Resource.AppResources.PagesetTag1;
                    break;
                case "201812pageset2Tag":
                    message = Resource.AppResources.PagesetTag2;
                    break;
                case "201812pageset3Tag":
                    message = Resource.AppResources.PagesetTag3;
                    break;
                case "201812pageset4Tag":
                    message = Resource.AppResources.PagesetTag4;
                    break;
                case "201812pageset5Tag":
                    message = Resource.AppResources.PagesetTag5;
                    break;
                case "201812pageset6Tag":
                    message = Resource.AppResources.PagesetTag6;
                    break;
            }

            return message;
        }
    }
}
