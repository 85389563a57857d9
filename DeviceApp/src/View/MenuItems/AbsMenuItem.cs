/*
 * Provides an abstract Xamarin.Forms StackLayout base for menu rows. It holds the shared bindable
 * properties: title, value, value color and font style, icon visibility, status mark, indent
 * level, gray-out, tap disabling and command. Most of their change callbacks forward to protected
 * virtual Do…Changed hooks, which subclasses override to update their own controls. The
 * constructor fixes whether the row can be tapped and whether its height is fixed, then subscribes
 * to SizeChanged. On each size change the row applies its height type as a HeightRequest and its
 * indent level as left padding, then calls ChangeIndentLevel so a subclass can adjust.
 */
using System;
using System.Windows.Input;
using DeviceApp.View.Controls;
using Xamarin.Forms;

namespace DeviceApp.View.MenuItems
{
    /// <summary>
    /// Subclasses pick a constructor: the parameterless one gives a tappable, fixed-height row, and
    /// the two-argument one lets them turn off either setting.
    /// </summary>
    public abstract class AbsMenuItem : StackLayout
	{
		/// <summary>
		/// Each level becomes a left padding in the size-changed handler: Level1 leaves the padding
		/// as it is, Level2 gives 36, Level3 gives 56 and Level4 gives 76.
		/// </summary>
		public enum INDENT_LEVEL_TYPE
		{
			Level1,
			Level2,
			Level3,
			Level4,
		}

		/// <summary>
		/// Each type becomes a HeightRequest in the size-changed handler: Normal 44, High 50, Half
		/// 22, Quarter 11, while Free leaves the height to layout.
		/// </summary>
		public enum HEIGHT_TYPE
		{
			Normal,
			High,
			Half,
			Free,
            Quarter,
		}

        public enum STATUS_MARK_TYPE
        {
            Hidden,
            Connect,
            Disconnect,
            Notice,
        }

		//================================================================================
		// Fields
		//================================================================================
		public readonly bool canLineTap = true;

        //================================================================================
        // Property
        //================================================================================
		public static readonly BindableProperty LinkImageSourceProperty = BindableProperty.Create(
			"LinkImageSource", typeof(string), typeof(AbsMenuItem), string.Empty, BindingMode.TwoWay, null, LinkImageSourcePropertyChanged);
		public string LinkImageSource
		{
			get { return ((string)GetValue(LinkImageSourceProperty)); }
			set { SetValue(LinkImageSourceProperty, value); }
		}

		/// <summary>
		/// The static callback casts the bindable object to AbsMenuItem and hands the raw old and
		/// new values to the instance hook.
		/// </summary>
		private static void LinkImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
            AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoLinkImageSourcePropertyChanged(oldValue, newValue);
		}

		/// <summary>
		/// Empty default, so a subclass that does not override it ignores changes to
		/// LinkImageSource.
		/// </summary>
		protected virtual void DoLinkImageSourcePropertyChanged(object oldValue, object newValue)
		{
		}

		/// <summary>
		/// A plain CLR property, not a bindable one: setting it raises no callback, and the new
		/// height is only applied the next time SizeChanged fires.
		/// </summary>
		public HEIGHT_TYPE HeightType { get; set; }

		public static readonly BindableProperty IconVisibilityProperty = BindableProperty.Create(
			"IconVisibility", typeof(bool), typeof(AbsMenuItem), true, BindingMode.TwoWay, null, IconVisibilityPropertyPropertyChanged);
		public bool IconVisibility
		{
			get { return ((bool)GetValue(IconVisibilityProperty)); }
			set { SetValue(IconVisibilityProperty, value); }
		}

		private static void IconVisibilityPropertyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Returns early when the old and new values are equal, so the hook only runs on a real
			// switch between true and false.
			if (((bool)oldValue) == ((bool)newValue))
			{
				return;
			}
			AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoIconVisibilityPropertyPropertyChanged((bool)oldValue, (bool)newValue);
		}

		protected virtual void DoIconVisibilityPropertyPropertyChanged(bool oldValue, bool newValue)
		{
		}

		/// <summary>
		/// The change callback below is empty, so a new IndentLevel has no visible effect until the
		/// next SizeChanged runs the padding logic.
		/// </summary>
		public static readonly BindableProperty IndentLevelProperty = BindableProperty.Create(
			"StatusMark", typeof(INDENT_LEVEL_TYPE), typeof(AbsMenuItem), INDENT_LEVEL_TYPE.Level1, BindingMode.TwoWay, null, IndentLevelPropertyChanged);
		public INDENT_LEVEL_TYPE IndentLevel
		{
			get { return ((INDENT_LEVEL_TYPE)GetValue(IndentLevelProperty)); }
			set { SetValue(IndentLevelProperty, value); }
		}

		private static void IndentLevelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

		public static readonly BindableProperty StatusMarkProperty = BindableProperty.Create(
			"StatusMark", typeof(STATUS_MARK_TYPE), typeof(AbsMenuItem), STATUS_MARK_TYPE.Hidden, BindingMode.TwoWay, null, StatusMarkPropertyChanged);
		public STATUS_MARK_TYPE StatusMark
		{
			get { return ((STATUS_MARK_TYPE)GetValue(StatusMarkProperty)); }
			set { SetValue(StatusMarkProperty, value); }
		}

		/// <summary>
		/// Casts the boxed old and new values to STATUS_MARK_TYPE before calling the hook; the
		/// default is Hidden.
		/// </summary>
		private static void StatusMarkPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoStatusMarkPropertyChanged((STATUS_MARK_TYPE)oldValue, (STATUS_MARK_TYPE)newValue);
		}

		protected virtual void DoStatusMarkPropertyChanged(STATUS_MARK_TYPE oldValue, STATUS_MARK_TYPE newValue)
		{
		}

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title", typeof(string), typeof(AbsMenuItem), string.Empty, BindingMode.TwoWay, null, TitlePropertyChanged);
        public string Title
        {
            get { return ((string)GetValue(TitleProperty)); }
            set { SetValue(TitleProperty, value); }
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
            // Passes the bindable object along with the values; it is the same instance the hook
            // is called on.
            absMenuItem.DoTitlePropertyChanged(bindable, oldValue, newValue);
        }

		protected virtual void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value", typeof(string), typeof(AbsMenuItem), string.Empty, BindingMode.TwoWay, null, ValuePropertyChanged);
        public string Value
        {
            get { return ((string)GetValue(ValueProperty)); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
            absMenuItem.DoValuePropertyChanged(bindable, oldValue, newValue);
        }

		protected virtual void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

        public static readonly BindableProperty ValueColorProperty = BindableProperty.Create(
            "ValueColor", typeof(Color), typeof(AbsMenuItem), Color.FromHex("#ff505050"), BindingMode.TwoWay, null, ValueColorPropertyChanged);
        public Color ValueColor
        {
            get { return ((Color)GetValue(ValueColorProperty)); }
            set { SetValue(ValueColorProperty, value); }
        }

        private static void ValueColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is replaced with the same default color used when the property is
            // registered, so the hook always receives a Color.
            if (newValue == null)
            {
                newValue = Color.FromHex("#ff505050");
            }
            AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
            absMenuItem.DoValueColorPropertyChanged((Color)oldValue, (Color)newValue);
        }

		protected virtual void DoValueColorPropertyChanged(Color oldValue, Color newValue)
		{
		}

		public static readonly BindableProperty ValueFontStyleProperty = BindableProperty.Create(
			"ValueFontStyle", typeof(CustomLabel.FONT_STYLE), typeof(AbsMenuItem), CustomLabel.FONT_STYLE.Regular, BindingMode.TwoWay, null, ValueFontStylePropertyChanged);
		public CustomLabel.FONT_STYLE ValueFontStyle
		{
			get { return ((CustomLabel.FONT_STYLE)GetValue(ValueFontStyleProperty)); }
			set { SetValue(ValueFontStyleProperty, value); }
		}

		private static void ValueFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoValueFontStylePropertyChanged((CustomLabel.FONT_STYLE)oldValue, (CustomLabel.FONT_STYLE)newValue);
		}

		protected virtual void DoValueFontStylePropertyChanged(CustomLabel.FONT_STYLE oldValue, CustomLabel.FONT_STYLE newValue)
		{
		}

        /// <summary>
        /// Command and CommandParameter have no change callback, and nothing in this class executes
        /// the command; they are only stored for subclasses and bindings.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            "CommandParameter", typeof(object), typeof(AbsMenuItem), null, BindingMode.TwoWay);
        public object CommandParameter
        {
            get { return (GetValue(CommandParameterProperty)); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command", typeof(ICommand), typeof(AbsMenuItem), null, BindingMode.TwoWay);
        public ICommand Command
        {
            get { return ((ICommand)GetValue(CommandProperty)); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Empty by default; subclasses override these to react to a long press or a single tap.
        /// </summary>
        public virtual void OnLongPress()
        {
        }

        public virtual void OnSingleTap()
        {
        }

		public bool IsGrayOut
		{
			get { return ((bool)GetValue(IsGrayOutProperty)); }
			set { SetValue(IsGrayOutProperty, value); }
		}
		public static readonly BindableProperty IsGrayOutProperty = BindableProperty.Create(
			"IsGrayOut", typeof(bool), typeof(AbsMenuItem), false, BindingMode.TwoWay, null, IsGrayOutPropertyChanged);
		private static void IsGrayOutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoIsGrayOutPropertyChanged((bool)oldValue, (bool)newValue);
		}
		/// <summary>
		/// Empty hook; the base class does not change its own appearance or tapping when IsGrayOut
		/// changes.
		/// </summary>
		protected virtual void DoIsGrayOutPropertyChanged(bool oldValue, bool newValue)
		{
		}

		public bool IsDisableTapped
		{
			get { return ((bool)GetValue(IsDisableTappedProperty)); }
			set { SetValue(IsDisableTappedProperty, value); }
		}
		public static readonly BindableProperty IsDisableTappedProperty = BindableProperty.Create(
			"IsDisableTapped", typeof(bool), typeof(AbsMenuItem), false, BindingMode.TwoWay, null, IsDisableTappedPropertyChanged);
		private static void IsDisableTappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			AbsMenuItem absMenuItem = (AbsMenuItem)bindable;
			absMenuItem.DoIsDisableTappedPropertyChanged((bool)oldValue, (bool)newValue);
		}
		/// <summary>
		/// Empty hook; IsDisableTapped has no effect unless a subclass overrides this.
		/// </summary>
		protected virtual void DoIsDisableTappedPropertyChanged(bool oldValue, bool newValue)
		{
		}

		//================================================================================
		// Event
		//================================================================================
		public EventHandler Tapped;

		//================================================================================
		// 関数
		//================================================================================
		/// <summary>
		/// Constructor.
		/// </summary>
		public AbsMenuItem(bool canLineTap, bool fixedHeight)
		{
			// canLineTap is readonly, so this constructor is the only place that can override its
			// default of true.
			this.canLineTap = canLineTap;

			// Gives every row a white background and no spacing between its stacked children.
			BackgroundColor = Color.White;
			Spacing = 0;

			// A fixed-height row starts as Normal (44); otherwise it is Free, and the size-changed
			// handler never sets its HeightRequest.
			HeightType = fixedHeight == true ? HEIGHT_TYPE.Normal : HEIGHT_TYPE.Free;
            // Height and indent are applied on size changes, not here, so values set after
            // construction still take effect once the row is laid out.
            SizeChanged += AbsMenuItem_SizeChanged;
        }

        private void AbsMenuItem_SizeChanged(object sender, EventArgs e)
        {
            // Free rows are skipped, so any HeightRequest set by a subclass or XAML stays
            // untouched.
            if (HeightType != HEIGHT_TYPE.Free)
            {
                // Starts at 44, matching Normal, and keeps that value for any type that no case
                // below handles.
                int height = 44;
                switch(HeightType)
                {
                    case HEIGHT_TYPE.Normal:
                        height = 44;
                        break;

                    case HEIGHT_TYPE.High:
                        height = 50;
                        break;

                    case HEIGHT_TYPE.Half:
                        height = 22;
                        break;

                    case HEIGHT_TYPE.Quarter:
                        height = 11;
                        break;
                }
                // Runs again on every size change, so a HeightType changed at runtime is picked up
                // here.
                HeightRequest = height;
            }

            // Level1 skips the whole block, so left padding set elsewhere is kept for top-level
            // rows.
            if (IndentLevel != INDENT_LEVEL_TYPE.Level1)
            {
                // The base inset of 16 grows by 20 for each level below the first; for example,
                // Level3 gives 16 + 40 = 56.
                int indentLength = 16;
                switch (IndentLevel)
                {
                    case INDENT_LEVEL_TYPE.Level2:
                        indentLength += 20;
                        break;

                    case INDENT_LEVEL_TYPE.Level3:
                        indentLength += 40;
                        break;

                    case INDENT_LEVEL_TYPE.Level4:
                        indentLength += 60;
                        break;
                }
                // Replaces only the left padding and keeps the current top, right and bottom
                // values.
                Padding = new Thickness(indentLength, Padding.Top, Padding.Right, Padding.Bottom);
                // Called after the padding is set, and only for Level2 to Level4.
                ChangeIndentLevel(IndentLevel);
            }
        }

        /// <summary>
        /// Empty hook for subclasses that need to change their own controls for a given indent
        /// level.
        /// </summary>
        protected virtual void ChangeIndentLevel(INDENT_LEVEL_TYPE level)
        {
        }

		/// <summary>
		/// Constructor.
		/// </summary>
		public AbsMenuItem(bool canLineTap) : this(canLineTap, true)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AbsMenuItem() : this(true)
		{
		}
	}
}
