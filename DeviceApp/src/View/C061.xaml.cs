/*
 * A Xamarin.Forms page that binds a C061ViewModel and forwards appearing and disappearing to it.
 * It adds a Close toolbar button that pops this modal page, and registers WindAuto as a jump
 * target inside scrollView.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
	public partial class C061 : ControlAppContentPage
	{
		ToolbarItem CloseMenu;
	
		public C061 ()
		{
			InitializeComponent ();

			CloseMenu = new ToolbarItem () { Text = Resource.AppResources.Close, Priority = 1 };
			CloseMenu.Clicked += async (s, e) => 
			{
				await NavigationU.SafePopModalAsync(Navigation, typeof(C061), true, null);
			};
			// The Close button goes at index 0 because RegisteredJumpToDefinition later removes
			// the item at that index, which is this button unless another item was inserted ahead
			// of it.
			ToolbarItems.Insert (0, CloseMenu);

			BindingContext = new C061ViewModel ();
		}
		protected override void RegisteredJumpToDefinition()
		{
			Definitions.JumpToDictionary = new Dictionary<string, Element> () {
				{Resource.AppResources.WindAuto, WindAuto},
			};
			Definitions.ScrollViewForJumpTo = scrollView;
			ToolbarItems.RemoveAt (0);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			(BindingContext as C061ViewModel).OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			(BindingContext as C061ViewModel).OnDisappearing ();
		}
	}
}
