/*
 * A XAML-compiled data-field layout that hands its five named cells, id1 to id5 in that order, to
 * the base type as a fresh list on each read.
 */
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType05 : LayoutTypeBase
    {
        public LayoutType05()
        {
            // Assigns id1 to id5 from the XAML, so Cells would hold nulls if read before this
            // runs.
            InitializeComponent();
        }

        //---------------------------------------------------------
        // 各セルのリスト
        //---------------------------------------------------------
        public override List<DataFieldLayoutCell> Cells =>
            new List<DataFieldLayoutCell>{id1, id2, id3, id4, id5};
    }
}
