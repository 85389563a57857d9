/*
 * Imports a course file from a given path into the course directory and registers it. ImportAsync
 * rejects extensions other than .fit and .tcx. It then opens an editor popup filled with the
 * decoded, shortened file name and receives the result through MessagingCenter. An accepted name
 * is checked for length and forbidden characters, extended with a timestamp, written through the
 * ICourseFileImport implementation and registered as an imported Course. After a validation error
 * popup is closed, ImportAsync runs again; a final result raises CompletedEvent and a cancel
 * raises CancelEvent.
 */
using System;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using System.IO;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class CourseFileImport
    {
        /// <summary>
        /// Kept so that a rejected name can restart the import from the same source.
        /// </summary>
        private string CourceFilePath { get; set; }
        private ICourseFileImport Importer { get; set; }

        /// <summary>
        /// Holds the current confirm popup; the close handlers remove whichever popup is stored
        /// here at that moment.
        /// </summary>
        private ConfirmPopup Popup { get; set; }
        private EditorPopup EditorPopup { get; set; }
        public const int CourseNameLenMax = 64;
        public EventHandler CompletedEvent;
        public EventHandler CancelEvent;

        /// <summary>
        /// Writes the course data to the given destination path.
        /// </summary>
        public interface ICourseFileImport
        {
            void Import(string dstFullPath);
        }

        public CourseFileImport(ICourseFileImport importer)
        {
            // A null importer is rejected at construction with NotSupportedException.
            if (importer == null)
            {
                throw new System.NotSupportedException();
            }
            Importer = importer;
        }

        public async Task ImportAsync(string src)
        {
            CourceFilePath = src;
            // Lowercased so that upper- or mixed-case extensions also pass the check.
            var ext = Path.GetExtension(src).ToLower();
            if (ext.Equals(".fit") == false && ext.Equals(".tcx") == false)
            {
                Popup = new ConfirmPopup(AppResources.CourseImportNotSupportedFileType + "(" + Path.GetFileName(src) + ")");
                Popup.ButtonClicked += ConfirmPopupClose;
                await PopupNavigation.Instance.PushAsync(Popup);
                return;
            }

            // The name is URL-decoded, then cut by Course.CutCourseName, before it is offered for
            // editing.
            var initialText1 = Course.CutCourseName(WebUtility.UrlDecode(Path.GetFileNameWithoutExtension(src)));
            var param1 = new EditorPopup.TextParam.Builder()
                .Title(AppResources.CourseImportCourseFileName)
                .Message(AppResources.CourseImportCourseFileName + this.GetType().Name)
                .Value(initialText1)
                .MaxLength(CourseNameLenMax)
                .UnnecessaryInputFilter()
                .Build();
            this.EditorPopup = new EditorPopup(param1);
            await PopupNavigation.Instance.PushAsync(this.EditorPopup);
            // The key is the same string passed as the popup's Message, the title plus this class
            // name, so the edit result is routed back to this handler.
            MessagingCenter.Subscribe<EditorPopupViewModel, DeviceApp.ViewModel.Types.EditorPopupResult>(this, AppResources.CourseImportCourseFileName + this.GetType().Name, async (sender, arg) =>
            {
                // Unsubscribes first so that each popup's result is handled once. A retry through
                // ImportAsync subscribes again.
                MessagingCenter.Unsubscribe<EditorPopupViewModel, DeviceApp.ViewModel.Types.EditorPopupResult>(this, AppResources.CourseImportCourseFileName + this.GetType().Name);
                if (arg.Update)
                {
                    char[] invalidWords = { '<', '>', ':', '*', '?', '"', '/', '\\', '|' };
                    var length = Encoding.UTF8.GetByteCount(arg.EditText);
                    // The limit counts UTF-8 bytes, not characters: 44 three-byte characters (132
                    // bytes) already exceed it.
                    if (length > 130)
                    {
                        Popup = new ConfirmPopup(AppResources.FileNameIsTooLong);
                        Popup.ButtonClicked += ConfirmPopupClose2;
                        await PopupNavigation.Instance.PushAsync(Popup);
                        return;
                    }
                    if (arg.EditText.IndexOfAny(invalidWords) >= 0)
                    {
                        var invalid = new string(invalidWords);
                        Popup = new ConfirmPopup(AppResources.CourseImportInvalidFileName + "(" + invalid + ")");
                        Popup.ButtonClicked += ConfirmPopupClose2;
                        await PopupNavigation.Instance.PushAsync(Popup);
                        return;
                    }

                    // The minute-precision timestamp becomes part of the name. A second import
                    // with the same name within the same minute is caught by the File.Exists check
                    // below.
                    DateTime now = DateTime.Now;
                    now = now.ToLocalTime();
                    var nowString = now.ToString("yyyyMMddHHmm");

                    // For example, "Ride" from a .fit source becomes "Ride_import", then the 12
                    // timestamp digits, then ".fit".
                    var fileName = arg.EditText + "_import" + nowString + Path.GetExtension(src);
                    var dst = Path.Combine(DeviceAppPath.GetCourseDirectory(), fileName);
                    if (File.Exists(dst))
                    {
                        Popup = new ConfirmPopup(AppResources.CourseImportSameFileName + "(" + fileName + ")");
                        Popup.ButtonClicked += ConfirmPopupClose2;
                        await PopupNavigation.Instance.PushAsync(Popup);
                        return;
                    }
                    try
                    {
                        Importer.Import(dst);
                        // The course name is the final file name without its extension, so it
                        // keeps the _import suffix and timestamp.
                        var courseName = Path.GetFileNameWithoutExtension(fileName);
                        var course = new Course("", courseName, CacheDataProvider.COURSE_SOURCE.IMPORT, 0, 0, dst, "");
                        if (Course.RegisterCourse(course))
                        {
                            Popup = new ConfirmPopup(AppResources.CourseImportImported + "(" + fileName + ")");
                        }
                        else
                        {
                            Popup = new ConfirmPopup(AppResources.CourseImportCannotImport + "(" + fileName + ")");
                        }
                        Popup.ButtonClicked += ConfirmPopupClose;
                        await PopupNavigation.Instance.PushAsync(Popup);
                    }
                    catch (System.Exception e)
                    {
                        // Any failure in import or registration is logged and reported the same
                        // way as a refused registration.
                        Logger.LogException(e);
                        Popup = new ConfirmPopup(AppResources.CourseImportCannotImport + "(" + fileName + ")");
                        Popup.ButtonClicked += ConfirmPopupClose;
                        await PopupNavigation.Instance.PushAsync(Popup);
                    }
                }
                else
                {
                    await OnCanceledAsync();
                }
            });

        }
        /// <summary>
        /// Ends the import after success, refusal or failure alike, so CompletedEvent also fires
        /// after errors.
        /// </summary>
        private async void ConfirmPopupClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(Popup);
            CompletedEvent?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Removes the editor popup itself before raising CancelEvent.
        /// </summary>
        private async Task OnCanceledAsync()
        {
            await PopupNavigation.Instance.RemovePageAsync(EditorPopup);
            CancelEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Closes the error popup and reopens the name editor for the same source file.
        /// </summary>
        private async void ConfirmPopupClose2(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(Popup);
            await ImportAsync(CourceFilePath);
        }
    }
}
