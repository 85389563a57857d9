/*
 * Shows a white ListView of graph item settings taken from C037ViewModel and sends row taps,
 * completion and cancellation to that view model's commands. The constructor links both ways: the
 * view model gets the page's ScrollTo and ListViewSelectedItemNull, and the list binds to its
 * ItemsList. OnAppearing calls OnAttachView every time the page is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.View
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public class C037 : DataFieldSettingsPage
	{
		protected RangeObservableCollection<DataFieldSettingsGraphItemData> itemList;

		public C037 ()
		{
			Title = Resource.AppResources.C037Title;

			var viewModel = new C037ViewModel (Navigation) {
				ScrollTo = ScrollTo,
				ListViewSelectedItemNull = ListViewSelectedItemNull
			};
			BindingContext = viewModel;
			// Keeps a direct reference to the same collection that the list binds to by name
			// below.
			itemList = viewModel.ItemsList;

			listView = new ListView {
				Behaviors = {
					new Behaviors.ListItemTappedBehavior {
						Command = viewModel.ListItemTappedCommand
					}
				}
			};

			listView.SetBinding (ListView.ItemsSourceProperty, "ItemsList"); 
			listView.HasUnevenRows = true;
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.BackgroundColor = Color.White;
			// The factory runs once for each cell created, so each row gets its own editor
			// instance.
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
			// Inserting at index 0 after the check item puts cancel ahead of it in ToolbarItems.
			ToolbarItems.Insert (0, cancelItem);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			(BindingContext as C037ViewModel).OnAttachView ();
		}
	}
}
