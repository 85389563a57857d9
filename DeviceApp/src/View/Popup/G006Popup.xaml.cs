/*
 * Shows the app version and build number from a platform service, closes through the button
 * handler, and counts taps on the Pioneer element. The tenth tap opens a NumberPicker6 code entry
 * whose result comes back through MessagingCenter; a matching value pushes DebugPopup.
 */
using System;
using Rg.Plugins.Popup.Services;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class G006Popup : Rg.Plugins.Popup.Pages.PopupPage
	{
		/// <summary>
		/// Counts taps on Pioneer; it resets to zero after the picker is pushed, so every tenth tap
		/// reopens it.
		/// </summary>
		private int tappedCount;
		public G006Popup()
		{
			InitializeComponent();
			lblVersionNumber.Text = "Version  " + DependencyService.Get<IAppVersionAndBuild>().AppVersion + " (" + DependencyService.Get<IAppVersionAndBuild>().BuildNumber + ")";

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (sender, e) => OnTappedPioneerLogo(sender, e);
			Pioneer.GestureRecognizers.Add(tapGestureRecognizer);

			BackgroundColor = new Color(0, 0, 0, 0.4); // black with 40%
		}
		void Close_Button(object sender, EventArgs e)
		{
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
		}

		async void OnTappedPioneerLogo(object sender, EventArgs e)
		{
			tappedCount++;
			if (tappedCount == 10)
			{
				var sendMessage = "Tapped10Times";
				// Subscribes before pushing the picker so its result message is caught; the
				// handler unsubscribes after any result, updated or not, so a later tenth tap can
				// subscribe again.
				MessagingCenter.Subscribe<ViewModel.NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage, async (s, arg) =>
				{
					if (arg.Update == true)
					{
						if (arg.Value == 29253)
						{
							await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new DebugPopup());
						}
					}

					MessagingCenter.Unsubscribe<ViewModel.NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage);
				});

				var sendVal = "0";


				var page = new NumberPicker6("Debug Code", sendVal, string.Empty, sendMessage, 0, 999999);
				await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
				tappedCount = 0;
			}
		}
	}
}
