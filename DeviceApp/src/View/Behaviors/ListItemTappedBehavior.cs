/*
 * Forwards each tapped ListView item to a bindable command, passing the tapped item as the command
 * parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.View.Behaviors
{
	public class ListItemTappedBehavior : Behavior<ListView>
    {
		public static BindableProperty CommandProperty =
		BindableProperty.Create("Command", typeof(ICommand), typeof(ListItemTappedBehavior), null);

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		protected override void OnAttachedTo(ListView bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.BindingContextChanged += (sender, e) =>
			{
				// Behaviors do not inherit the list's binding context, so it is copied here to let
				// Command bind to the same view model.
				BindingContext = ((ListView)sender).BindingContext;
			};

			bindable.ItemTapped += (sender, e) =>
			{
				Command.Execute(e.Item);
			};
		}
	}
}
