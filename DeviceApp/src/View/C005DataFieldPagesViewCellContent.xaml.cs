using System;
using DeviceApp.Model;
using DeviceApp.Model.DataField;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C005DataFieldPagesViewCellContent : ContentView, IDisposable
    {
        private bool disposedValue = false;

        #region Ölevel2
        public DeviceApp.Model.DataField.Page Page { get; }
        #endregion


        #region Öproperty
        #region Öchecked_C005
        public static readonly BindableProperty CheckedProperty =
        BindableProperty.Create(
            "Checked", // 속성명
            typeof(bool),  // 속성 데이터형식
            typeof(C005DataFieldPagesViewCellContent), // 이 속성을 가진 사용자 컨트롤 타입 (생성하려는 사용자 컨트롤)
            false, // 초기값
            BindingMode.TwoWay, // 바인딩 방식
            null, // 데이터 유효성 검사 메서드. 반환형이 bool이며 파라미터는 두개가 있는데 첫 파라미터는 이 속성을 가진 개체이며, 두번째 파라미터는 속성의 value이다. bool값을 반환하는데 속성값이 유효면 true를 반환하면 된다. null이면 유효성을 항상 true로 리턴하는 것.
            (bindable, oldValue, newValue) =>
            {
                var checkbox = (C005DataFieldPagesViewCellContent)bindable;
                // Page is null when built with the parameterless constructor.
                if (checkbox.Page != null)
                    checkbox.Page.Enable = (bool)newValue;
                // Enable was changed on the same Page object, so this makes bindings on Page read
                // it again.
                checkbox.OnPropertyChanged("Page");
            }, // 속성값이 변경되었을 때 수행할 작업 (Action 형식의 파라미터로 지정) 일반 람다식으로 작성 가능
            null, // 속성값이 변경되기 바로 직전에 수행할 작업 (Action 형식의 파라미터로 지정) null 입력해서 작성하지 않는 것도 가능
            null, // 코어션 메서드. null 지정하면 설정하지 않은 것과 같음
            null  // 속성의 기본값을 생성하는 메서드. 
        );
        public bool Checked { get { return (bool)GetValue(CheckedProperty); } set { SetValue(CheckedProperty, value); } }
        #endregion

        #region Öuncheckable_C005
        public static readonly BindableProperty UncheckableProperty =
        BindableProperty.Create(
            "Uncheckable", // 속성명
            typeof(bool),  // 속성 데이터형식
            typeof(C005DataFieldPagesViewCellContent), // 이 속성을 가진 사용자 컨트롤 타입 (생성하려는 사용자 컨트롤)
            false, // 초기값
            BindingMode.OneWay, // 바인딩 방식
            null,
            null,
            null,
            null,
            null
        ); // 체크박스를 색칠할 수 없다. 표시만 필요한 C005CheckBox에 쓰임
        public bool Uncheckable { get { return (bool)GetValue(UncheckableProperty); } set { SetValue(UncheckableProperty, value); } }

        #endregion

        #region Öselected_C005
        public static readonly BindableProperty SelectedProperty =
        BindableProperty.Create(
            "Selected", // 속성명
            typeof(bool),  // 속성 데이터형식
            typeof(C005DataFieldPagesViewCellContent),// 이 속성을 가진 사용자 컨트롤 타입 (생성하려는 사용자 컨트롤)
            false, // 초기값
            BindingMode.OneWay,  // 바인딩 방식 
            null, // 데이터 유효성 검사 메서드. 반환형이 bool이며 파라미터는 두개가 있는데 첫 파라미터는 이 속성을 가진 개체이며, 두번째 파라미터는 속성의 value이다. bool값을 반환하는데 속성값이 유효면 true를 반환하면 된다. null이면 유효성을 항상 true로 리턴하는 것.
            (bindable, oldValue, newValue) =>
            {
                var checkbox = (C005DataFieldPagesViewCellContent)bindable;
                if (checkbox.C005CheckBox != null)
                    checkbox.C005CheckBox.Selected = (bool)newValue;

            }, // 속성값이 변경되었을 때 수행할 작업 (Action 형식의 파라미터로 지정) 일반 람다식으로 작성 가능
            null, // 속성값이 변경되기 바로 직전에 수행할 작업 (Action 형식의 파라미터로 지정) null 입력해서 작성하지 않는 것도 가능
            null, // 코어션 메서드. null 지정하면 설정하지 않은 것과 같음
            null  // 속성의 기본값을 생성하는 메서드. 
        );
        public bool Selected { get { return (bool)GetValue(SelectedProperty); } set { SetValue(SelectedProperty, value); } }

        #endregion
        #endregion



        #region Öconstructor
        /// <summary>
        /// No page, so the cell starts unchecked and uncheckable.
        /// </summary>
        public C005DataFieldPagesViewCellContent() : this(null, null, true, false)
        {
        }

        public C005DataFieldPagesViewCellContent(Element element, DeviceApp.Model.DataField.Page page, bool uncheckable, bool selected)
        {
            {
                // These run before InitializeComponent, so C005CheckBox is still null and the
                // Selected callback cannot reach it. Page is set before Checked so the Checked
                // callback finds it.
                Parent = element;
                Page = page;
                Checked = page?.Enable ?? false;
                Selected = selected;
                Uncheckable = uncheckable;
            }

            // Set before InitializeComponent so XAML bindings resolve against this view's own
            // properties.
            BindingContext = this;
            InitializeComponent();

            container.SizeChanged += (object sender, EventArgs e) =>
            {
                // 1. 좌우 margin계산하고 DataFieldLayout을 가운데로 배치시킴

                object xmargin;
                // Both resources must exist with these types, because the casts below fail if the
                // lookups return nothing.
                Application.Current.Resources.TryGetValue("DataFieldLayoutFocusInnerBorderMargin", out xmargin);
                var margin = (Thickness)xmargin;

                object xw;
                Application.Current.Resources.TryGetValue("DataFieldLayoutGridBorderWidth", out xw);
                var borderWidth = (double)xw;
                // Keeps the 240:320 preview ratio based on the container height. Example: height
                // 340, vertical margin 10, horizontal margin 10, border 2 gives
                // (340-10-2)*0.75+10+2 = 258 wide, placed at x = (Width-258)/2.
                var width = (container.Height - margin.VerticalThickness - borderWidth) * 240.0d / 320.0d + margin.HorizontalThickness + borderWidth;
                Rectangle rect = new Rectangle(
                    (container.Width - width) / 2.0d,
                    0,
                    width,
                    container.Height
                );
                // Flags None makes the rectangle absolute units, not proportions.
                AbsoluteLayout.SetLayoutFlags(layoutContainer, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(layoutContainer, rect);
            };

            // Copies Selected into the checkbox once it exists, and again on every later resize.
            C005CheckBox.SizeChanged += (object sender, EventArgs e) =>
            {
                // 2. Checked 바인딩 후 생성
                C005CheckBox.Selected = Selected;
            };
        }
        #endregion
        #region Ödestructor

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (!disposedValue)
            {
                Parent = null;
                // Children are detached before dataFieldLayout is disposed and released.
                layoutContainer.Children.Clear();
                dataFieldLayout.Dispose();
                dataFieldLayout = null;
                Content = null;
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            // 이 코드를 변경하지 마세요. 위의 Dispose(bool disposing) 메서드에 정리 코드를 입력하세요.
            Dispose(true);
        }
        #endregion
    }
}
