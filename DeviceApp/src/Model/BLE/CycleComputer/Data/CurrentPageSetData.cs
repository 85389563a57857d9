/*
 * Holds page set state as a reload flag, a page set number and the current page number. All three
 * are fixed in the constructor.
 */
namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class CurrentPageSetData
    {
        public bool IsReload { get; }
        public int PageSetNum { get; }
        public int CurrentPageNum { get; }

        public CurrentPageSetData(bool isReload, int pageSetNum, int currentPageNum)
        {
            IsReload = isReload;
            PageSetNum = pageSetNum;
            CurrentPageNum = currentPageNum;
        }
    }
}
