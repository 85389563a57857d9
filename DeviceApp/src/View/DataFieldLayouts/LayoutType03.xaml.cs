/*
 * Code-behind for a compiled XAML layout that exposes its four named cells, id1 to id4, as a list
 * in fixed order.
 */
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutType03 : LayoutTypeBase
	{
		public LayoutType03 ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Each read builds a fresh list, so changes to the returned list don't affect later reads.
		/// </summary>
		public override System.Collections.Generic.List<DataFieldLayoutCell> Cells { get { return new System.Collections.Generic.List<DataFieldLayoutCell> { id1, id2, id3, id4 }; } }
    }
}
