/*
 * Builds an A-GPS settings page with a close toolbar item that pops this page from the modal
 * stack. A new view model is bound at construction and again on each appearance. Jump-to
 * registration maps one label to one element and drops the close item.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Resource;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C014 : ControlAppContentPage
	{
		readonly ToolbarItem CloseMenu;

		public C014()
		{
			this.InitializeComponent();

			CloseMenu = new ToolbarItem
			{
				// 「閉じる」ボタン
				Text = AppResources.Close,
				Priority = 1,
			};
			CloseMenu.Clicked += async (s, e) =>
			{
				await NavigationU.SafePopModalAsync(this.Navigation, typeof(C014));
			};
			// Inserting at index 0 is what lets RegisteredJumpToDefinition remove this item with
			// RemoveAt(0).
			ToolbarItems.Insert(0, CloseMenu);

			this.BindingContext = new C014AGPSSettingViewModel();
		}

		protected override void RegisteredJumpToDefinition()
		{
			Definitions.JumpToDictionary = new Dictionary<string, Element>
			{
				// AGPSを使用 
				{ AppResources.C014UseAGPS, useAGPS }
			};
			Definitions.ScrollViewForJumpTo = scrollView;

			// This removes whatever is at index 0, which is the close item only if nothing was
			// inserted ahead of it.
			ToolbarItems.RemoveAt(0);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// This replaces the constructor's view model, so bound values are rebuilt each time
			// the page shows.
			this.BindingContext = new C014AGPSSettingViewModel();
		}
	}
}
