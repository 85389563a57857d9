/*
 * Page that binds its fields to a C017ViewModel, adds a localized Close toolbar item that pops it
 * as a modal, and forwards appearing and disappearing events to the view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.ViewModel;
using DeviceApp.Resource;
using DeviceApp;

namespace DeviceApp.View{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C017 : ControlAppContentPage{
		ToolbarItem CloseMenu;
		public C017():base(){
			InitializeComponent();
			CloseMenu=new ToolbarItem{Text=AppResources.Close,Priority=1};
			CloseMenu.Clicked += async(s, e) => {
				await NavigationU.SafePopModalAsync(Navigation,typeof(C017),true);
			};
			// Index 0 makes Close the first toolbar item.
			ToolbarItems.Insert(0,CloseMenu);
			var vm =new C017ViewModel();
			vm.ModelName=" ";
			vm.SerialNumber=" ";
			vm.SystemVersion=" ";
			BindingContext=vm;
		}
		protected override void RegisteredJumpToDefinition (){
			// Localized label keys map to page elements, so a jump-to lookup can scroll scrollView
			// to each one.
			Definitions.JumpToDictionary=new Dictionary<string,Element>()
			{
				{AppResources.C017ModelName,ModelName},
				{AppResources.C017SerialNumber,SerialNumber},
				{AppResources.FirmwareVersion,FirmwareVersion},
			};
			Definitions.ScrollViewForJumpTo=scrollView;
			// Removes whichever toolbar item sits at index 0, which is Close unless another item
			// was inserted ahead of it.
			ToolbarItems.RemoveAt(0);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			(BindingContext as C017ViewModel).Appearing ();
		}
		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			(BindingContext as C017ViewModel).Disppearing ();
		}			
	}
}
