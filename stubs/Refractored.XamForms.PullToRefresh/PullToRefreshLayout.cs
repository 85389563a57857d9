// Stand-in for the Refractored.XamForms.PullToRefresh package, which NuGet does not serve here: only the members this app calls.
// View/G007.xaml wraps its ScrollView in a PullToRefreshLayout bound to the page's
// RefreshCommand and IsRefreshing; two more files only name the namespace.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout), null);

        public static readonly BindableProperty RefreshColorProperty =
            BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(PullToRefreshLayout), Color.Default);

        /// <summary>True while the refresh spinner shows; the bound view model clears it when done.</summary>
        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        /// <summary>Run (with a null parameter) when the user pulls the content down.</summary>
        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        /// <summary>The spinner's colour.</summary>
        public Color RefreshColor
        {
            get => (Color)GetValue(RefreshColorProperty);
            set => SetValue(RefreshColorProperty, value);
        }

        /// <summary>
        /// The user's pull-down gesture, for a host that plays the touch: when pulling is enabled,
        /// no refresh is running and there is a command that can run, shows the spinner
        /// (IsRefreshing) and runs RefreshCommand. Returns whether a refresh was started.
        /// </summary>
        public bool Pull()
        {
            if (!IsPullToRefreshEnabled || IsRefreshing)
                return false;
            var command = RefreshCommand;
            if (command == null || !command.CanExecute(null))
                return false;
            IsRefreshing = true;
            command.Execute(null);
            return true;
        }
    }
}
