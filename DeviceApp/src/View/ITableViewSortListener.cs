using System.Collections.Generic;

namespace DeviceApp.View
{
    /// <summary>
    /// テーブルビューの表示順を変更したときに呼び出されるインターフェース
    /// </summary>
    public interface ITableViewSortListener
    {
        /// <summary>
        /// 表示順の変更を通知する
        /// </summary>
        /// <param name="sortItems">表示順の変更後のアイテムのリスト</param>
        void OnSort(List<string> sortItems);
    }
}
