/*
 * Same layout as C037, but for numerical item settings driven by C038ViewModel. The page's
 * ScrollTo and ListViewSelectedItemNull go to the view model, which also backs the list, the tap
 * behaviour and both toolbar commands. Each appearance of the page calls its OnAttachView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.View
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public class C038 : DataFieldSettingsPage
	{
		protected RangeObservableCollection<DataFieldSettingsNumericalItemData> itemList;

		public C038 ()
		{
			Title = Resource.AppResources.C038Title;

			var viewModel = new C038ViewModel (Navigation);
			// These page callbacks let the view model scroll the list and clear its selection.
			viewModel.ScrollTo = ScrollTo;
			viewModel.ListViewSelectedItemNull = ListViewSelectedItemNull;
			BindingContext = viewModel;
			itemList = viewModel.ItemsList;

			listView = new ListView {
				Behaviors = {
					new Behaviors.ListItemTappedBehavior {
						Command = viewModel.ListItemTappedCommand
					}
				}
			};

			// The binding path must match the view model's ItemsList property name, which is the
			// collection kept in itemList.
			listView.SetBinding (ListView.ItemsSourceProperty, "ItemsList"); 
			listView.HasUnevenRows = true;
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.BackgroundColor = Color.White;
			listView.ItemTemplate = new DataTemplate (() => {
				var editor = new Controls.DataFieldSettingsCell ();

				var layout = new StackLayout {
					Spacing = 0,
					Children = {
						editor
					}
				};	

				var viewCell = new ViewCell {
					View = layout
				};

				return viewCell;	
			});				

			Content = listView;

			var completeItem = new ToolbarItem {
				Icon = "data_field_check.png",
				Priority = 2,
				Command = viewModel.CompletionCommand
			};
			ToolbarItems.Insert (0, completeItem);

			var cancelItem = new ToolbarItem {
				Icon = "data_field_cancel.png",
				Priority = 1,
				Command = viewModel.CancelCommand
			};
			// After this second insert at index 0, cancel comes before complete in ToolbarItems.
			ToolbarItems.Insert (0, cancelItem);
		}

		/// <summary>
		/// The cast needs BindingContext to still be the C038ViewModel set in the constructor.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			(BindingContext as C038ViewModel).OnAttachView ();
		}
	}
}
