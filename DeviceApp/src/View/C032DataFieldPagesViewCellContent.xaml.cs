/*
 * A Xamarin.Forms view that shows one data-field page as a tappable, checkable cell and binds its
 * XAML to its own properties. Setting Checked writes the value into the page's Enable flag and
 * signals that Page changed. Each time the container resizes, the inner layout is centred with a
 * 240:320 width-to-height content area plus theme border sizes. OnDown and OnRelease show and hide
 * a translucent tap overlay, and Dispose releases the inner data-field layout once.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.DataField;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.View.ValueConverters;
using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C032DataFieldPagesViewCellContent
        : ContentView, IDisposable
    {
        private bool disposedValue;

        #region Property
        #region Page
        public Page Page { get; }
        #endregion

        #region Checked
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            nameof(Checked),
            typeof(bool),
            typeof(C032DataFieldPagesViewCellContent),
            default(bool),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Changes to Checked, whether made in code or through the two-way binding, are
                // pushed into the page model here.
                var control = (C032DataFieldPagesViewCellContent)bindable;
                control.Page.Enable = (bool)newValue;
                // Raising a change for Page lets bindings that read the page's fields refresh
                // after Enable changes.
                control.OnPropertyChanged(nameof(Page));
            });

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }
        #endregion

        #region Uncheckable
        public static readonly BindableProperty UncheckableProperty = BindableProperty.Create(
            nameof(Uncheckable),
            typeof(bool),
            typeof(C032DataFieldPagesViewCellContent),
            default(bool));

        public bool Uncheckable
        {
            get => (bool)GetValue(UncheckableProperty);
            set => SetValue(UncheckableProperty, value);
        }
        #endregion

        #region Selected
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(
            nameof(Selected),
            typeof(bool),
            typeof(C032DataFieldPagesViewCellContent),
            default(bool));

        public bool Selected
        {
            get => (bool)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }
        #endregion
        #endregion

        /// <summary>
        /// Passes no parent and no page, and marks the cell uncheckable.
        /// </summary>
        public C032DataFieldPagesViewCellContent()
            : this(default(Element),
                   default(Page),
                   true,
                   default(bool))
        {
            InitializeComponent();
        }

        public C032DataFieldPagesViewCellContent(
            Element element,
            Page page,
            bool uncheckable,
            bool selected)
        {
            Parent = element;
            Page = page;
            // The initial check state comes from the page; with no page it is false.
            Checked = page?.Enable ?? false;
            Selected = selected;
            Uncheckable = uncheckable;
            // The XAML bindings resolve against this control's own properties.
            BindingContext = this;

            InitializeComponent();
            // Black at 25/255 alpha, so the overlay dims the cell by about a tenth while pressed.
            tapEffect.BackgroundColor = new Color(0, 0, 0, 25.0 / byte.MaxValue);
            tapEffect.IsVisible = false;

            container.SizeChanged += (sender, e) => {
                Application.Current.Resources.TryGetValue(
                    "DataFieldLayoutFocusInnerBorderMargin", out var focusInnerBorderMargin);
                Application.Current.Resources.TryGetValue(
                    "DataFieldLayoutGridBorderWidth", out var gridBorderWidth);
                // Both theme resources must exist with these types, because unboxing a missing
                // value throws.
                var focusInnerBorderMargin_ = (Thickness)focusInnerBorderMargin;
                var gridBorderWidth_ = (double)gridBorderWidth;
                // The content area keeps a 240:320 ratio, with borders removed before scaling and
                // added back after. For example, height 330, margins 8 on each axis and border 2
                // give (330-8-2)*240/320+8+2 = 250.
                var tmpWidth = (container.Height
                    - focusInnerBorderMargin_.VerticalThickness
                    - gridBorderWidth_) * 240 / 320
                    + focusInnerBorderMargin_.HorizontalThickness
                    + gridBorderWidth_;
                // Centres the layout horizontally and gives it the container's full height.
                var rect = new Rectangle(
                    (container.Width - tmpWidth) / 2,
                    0,
                    tmpWidth,
                    container.Height);

                // With no proportional flags, the rectangle is read in device units.
                AbsoluteLayout.SetLayoutFlags(
                    layoutContainer,
                    AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(
                    layoutContainer,
                    rect);
            };
        }

        public void OnDown()
        {
            tapEffect.IsVisible = true;
        }

        public void OnRelease()
        {
            tapEffect.IsVisible = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }


        protected virtual void Dispose(bool disposing)
        {
            // The guard makes later calls do nothing, so the inner layout is disposed only once.
            if (!disposedValue)
            {
                Parent = default;
                layoutContainer.Children.Clear();

                // Children are detached first, then the inner layout is disposed and its reference
                // cleared.
                dataFieldLayout.Dispose();
                dataFieldLayout = default;
                Content = default;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
