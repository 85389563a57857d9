// Stand-in for the Xamarin.Forms.BehaviorsPack package, which NuGet does not serve here: only the members this app calls.
// Seven pages (C010, C012, C013, C019, C026 twice, C041AllLightMenu, G011) put
// <bp:SelectedItemBehavior Command="{Binding ...}"/> in a ListView's Behaviors to run a
// view-model command with the tapped row.
using System;
using System.Windows.Input;

namespace Xamarin.Forms.BehaviorsPack
{
    public class SelectedItemBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectedItemBehavior), null);

        /// <summary>Run with the selected row's item; the selection is then cleared.</summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(ListView listView)
        {
            base.OnAttachedTo(listView);
            // A behavior does not inherit its ListView's BindingContext, and the page's
            // {Binding ...} on Command is meant against it: follow the ListView's.
            BindingContext = listView.BindingContext;
            listView.BindingContextChanged += OnListViewBindingContextChanged;
            listView.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(ListView listView)
        {
            listView.ItemSelected -= OnItemSelected;
            listView.BindingContextChanged -= OnListViewBindingContextChanged;
            BindingContext = null;
            base.OnDetachingFrom(listView);
        }

        void OnListViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
            if (item == null)
                return; // the clearing below, or a selection removed by the app

            var command = Command;
            if (command != null && command.CanExecute(item))
                command.Execute(item);

            // A row acts like a button: it does not stay selected.
            ((ListView)sender).SelectedItem = null;
        }
    }
}
