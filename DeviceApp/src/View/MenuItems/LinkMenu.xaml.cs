/*
 * Link menu row whose overrides react to property changes by updating three XAML parts: the title
 * label, the link icon and the status mark image. Gray-out dims all three. A single tap and a long
 * press both run the bound Command and then raise Tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LinkMenu : AbsMenuItem
	{
		//=========================================================================//
		// メンバー関数.
		//=========================================================================//

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public LinkMenu()
		{
			// 初期化.
			InitializeComponent();
			StatusMarkId.Source = "";
			LinkTitleId.LineHeight = 0;
		}

		/// <summary>
		/// GrayOut変更通知処理.
		/// </summary>
		/// <param name="oldValue">古い値.</param>
		/// <param name="newValue">新しい値.</param>
		protected override void DoIsGrayOutPropertyChanged(Boolean oldValue, Boolean newValue)
		{
			if (oldValue == newValue)
				return;
			// All three parts dim to the same fixed opacity, and go back to full opacity (1) when
			// gray-out is cleared.
			LinkTitleId.Opacity = newValue ? 0.30196078431372547 : 1d;
			LinkIconId.Opacity = newValue ? 0.30196078431372547 : 1d;
			StatusMarkId.Opacity = newValue ? 0.30196078431372547 : 1d;
		}

		/// <summary>
		/// タイトル変更通知処理.
		/// </summary>
		/// <param name="bindable">対象オブジェクト.</param>
		/// <param name="oldValue">古い値.</param>
		/// <param name="newValue">新しい値.</param>
		protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// With a null old value the comparison yields null rather than true, so the update
			// still runs; for example null to "A" sets the text.
			if (((String)oldValue)?.Equals((String)newValue) == true)
				return;
			LinkTitleId.Text = (String)newValue;
		}

		/// <summary>
		/// STATUS_MARK変更通知処理.
		/// </summary>
		/// <param name="oldValue">古い値.</param>
		/// <param name="newValue">新しい値.</param>
		protected override void DoStatusMarkPropertyChanged(STATUS_MARK_TYPE oldValue, STATUS_MARK_TYPE newValue)
		{
			if (oldValue == newValue)
				return;
			// Any value not listed here leaves the current Source unchanged.
			switch (newValue)
			{
			case STATUS_MARK_TYPE.Hidden:
				StatusMarkId.Source = "";
				break;
			case STATUS_MARK_TYPE.Connect:
				StatusMarkId.Source = "p0511_icon.png";
				break;
			case STATUS_MARK_TYPE.Disconnect:
				StatusMarkId.Source = "p0513_icon.png";
				break;
			case STATUS_MARK_TYPE.Notice:
				StatusMarkId.Source = "p0512_icon.png";
				break;
			}
		}

		/// <summary>
		/// ロングプレス処理.
		/// </summary>
		public override void OnLongPress()
		{
			// A long press does the same as a single tap: the Command runs first, then the Tapped
			// handlers.
			Command?.Execute(null);
			Tapped?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// シングルタップ処理.
		/// </summary>
		public override void OnSingleTap()
		{
			Command?.Execute(null);
			Tapped?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 階層の変更処理.
		/// </summary>
		/// <param name="level">階層.</param>
		protected override void ChangeIndentLevel(INDENT_LEVEL_TYPE level)
		{
			// The level is ignored, so the status mark is hidden whatever the level.
			StatusMarkId.IsVisible = false;
		}

		/// <summary>
		/// アイコン表示/非表示.
		/// </summary>
		/// <param name="oldValue">古い値.</param>
		/// <param name="newValue">新しい値.</param>
		protected override void DoIconVisibilityPropertyPropertyChanged(Boolean oldValue, Boolean newValue)
		{
			// There is no equality check, so the value is applied on every change.
			LinkIconId.IsVisible = newValue;
		}

		/// <summary>
		/// リンクマーク変更.
		/// </summary>
		/// <param name="oldValue">古い値.</param>
		/// <param name="newValue">新しい値.</param>
		protected override void DoLinkImageSourcePropertyChanged(Object oldValue, Object newValue)
		{
			// Follows the same null rule as the title: a null old value never skips the update.
			if (((String)oldValue)?.Equals((String)newValue) == true)
				return;
			LinkIconId.Source = (String)newValue;
		}
	}
}
