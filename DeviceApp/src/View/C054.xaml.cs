/*
 * Wizard page that binds a view model built with the page's navigation, publishes localized labels
 * mapped to its named elements and scroll view into Definitions, and attaches or detaches the view
 * model as the page appears or disappears.
 */
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using DeviceApp.ViewModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DeviceApp.View
{
	public partial class C054 : CycleComputerWizardPage
	{
		public C054()
		{
			InitializeComponent();
			this.BindingContext = new C054ViewModel(this.Navigation);
		}

		protected override void RegisteredJumpToDefinition()
		{
			// Keys are localized strings, so two resources with equal text would make this
			// initializer throw on the duplicate key.
			Definitions.JumpToDictionary = new Dictionary<string, Xamarin.Forms.Element>{
				{AppResources.Username, Name},
				{AppResources.WeightTaijyu, Weight},
				{AppResources.FTP, FTP},
				{AppResources.PowerLevel, PowerLevel},
				{AppResources.HeartRateMax, MaxHeartRate},
				{AppResources.HeartRateMin, MinHeartRate},
				{AppResources.HeartRateZone, HeartRateZone},
				{AppResources.VO2MAX, VO2MAX},
				{AppResources.Sex, Gender},
				{AppResources.BirthDay, Birthday},
			};
			Definitions.ScrollViewForJumpTo = scrollView;
		}

		protected override void OnAppearing()
		{
			// The view model is only attached after the base appearance logic runs.
			base.OnAppearing();

			(this.BindingContext as C054ViewModel).OnAttachView();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			(this.BindingContext as C054ViewModel).OnDetachView();
		}
	}
}
