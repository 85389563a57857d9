/*
 * An activity that opens when another app sends or views a FIT, TCX or octet-stream file. It loads
 * the Forms App, reusing MainActivity's when present, turns the incoming URI into a file path, and
 * hands that path to CourseFileImport. For SEND the URI comes from the ShareCompat stream; for
 * VIEW it comes from the intent data. A URI path already ending in .fit or .tcx is imported
 * directly. For SEND, a content URI is resolved through its _data column. For VIEW, the content is
 * copied to a temp file whose extension is chosen by whether it parses as XML. The activity
 * finishes its task when the import completes or is cancelled, and Import exposes copying the
 * intent's content to a given path.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;
using AndroidX.Core.Widget;
using AndroidX.ViewPager.Widget;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Rg.Plugins.Popup;

using ShareIntent = Android.Content.Intent;
using System.Xml.Linq;

namespace DeviceApp.Droid
{
    [Activity(Theme = "@style/Theme.Splash"
            , Label = "Control"
            , ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize
            , ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait
            , ResizeableActivity = false) ]
    [IntentFilter(new[] { "android.intent.action.SEND", "android.intent.action.VIEW" },
                                     DataMimeTypes = new[] { "application/vnd.ant.fit", 
                                                             "application/tcx+xml",
                                                             "application/octet-stream" },
                                     Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]

    public class CourceFitReceiveActivity : FormsAppCompatActivity, DeviceApp.ViewModel.CourseFileImport.ICourseFileImport
    {
        // アプリケーションのキャッシュ
        private static App LocalApp;
        private static Bundle SavedInstanceState;

        // The incoming file URI, set in OnCreate before any import; IsAppropriateFile and Import
        // read it, so they need it to be set first.
        Android.Net.Uri IntentData
        {
            get;
            set;
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SavedInstanceState = savedInstanceState;
            TabLayoutResource = Resource.Layout._tabs;
            ToolbarResource = Resource.Layout._toolbar;

            // MainActivityが起動していない場合または、アプリケーションのキャッシュがない場合
            if (MainActivity.app == null || LocalApp == null)
            {
                // Forms and Xamarin.Auth are initialized only in this branch; once both
                // MainActivity.app and LocalApp exist, initialization is skipped.
                Forms.Init(this, savedInstanceState);
                Xamarin.Auth.Presenters.XamarinAndroid.AuthenticationConfiguration.Init(this, savedInstanceState);

                // The App that MainActivity loaded is reused, so no second App starts.
                LocalApp = MainActivity.app ?? LocalApp ?? new App();
            }
            // Popup initialization runs on every creation, whichever branch was taken.
            Popup.Init(this);

            MainActivity.OverridePopupInit = true;
            LoadApplication(LocalApp);
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);

            var courseFileImport = new DeviceApp.ViewModel.CourseFileImport(this);
            // Completion and cancel both go to ImportCompleted, so the activity closes either way.
            courseFileImport.CompletedEvent += ImportCompleted;
            courseFileImport.CancelEvent += ImportCompleted;

            var srcFullPath = string.Empty;
            if (Intent.Action == ShareIntent.ActionSend)
            {
                // For SEND, the file URI is taken from the shared stream extra, not from
                // Intent.Data.
                IntentData = AndroidX.Core.App.ShareCompat.IntentReader.From(this).Stream;
                
                // AndroidによってはFilePathを取得できないため、IMPORT中は以下を参照すること
                // https://forums.xamarin.com/discussion/16434/read-content-from-mimetype-vnd-ant-fit
                if (IsAppropriateFile())
                {
                    // Only the URI's path is passed, which suits the case where that path itself
                    // ends in .fit or .tcx.
                    await courseFileImport.ImportAsync(IntentData.Path);
                    return;
                }

                if (IntentData.Scheme == "content")
                {

                    try
                    {
                        // Reads the _data column to get a file system path. Any failure here
                        // leaves an empty path, which is still passed to ImportAsync at the end.
                        ICursor cursor = ContentResolver.Query(IntentData, new string[] { "_data" }, null, null, null);
                        cursor.MoveToFirst();
                        srcFullPath = cursor.GetString(cursor.GetColumnIndex("_data"));
                    }
                    catch (Exception)
                    {
                        srcFullPath = string.Empty;
                    }
                } else
                {
                    // ファイルシステムとなる
                    srcFullPath = IntentData.Path;

                }
            }
            // IMPORT中は以下を参照すること
            // https://developer.xamarin.com/guides/android/application_fundamentals/intent_filters/
            else if (Intent.Action == ShareIntent.ActionView) { 
                
                // For VIEW, the file URI is the intent's data.
                IntentData = Intent.Data;
                // 適切なファイルか判定する
                if (IsAppropriateFile()){ 
                    await courseFileImport.ImportAsync(IntentData.Path);
                    return;
                }

                if (IntentData.Scheme == "content"){
                    try { 
                        // A fixed temp name is used, and any previous copy is deleted first, so
                        // each import overwrites the last one.
                        var tmpCourseFullPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Course.tmp");
                        if (System.IO.File.Exists(tmpCourseFullPath))
                        {
                            System.IO.File.Delete(tmpCourseFullPath);
                        }
                        // URIからファイルを作成する
                        SaveStreamToCourseFile(this.ContentResolver.OpenInputStream(IntentData), tmpCourseFullPath);

                        // GARMINで作成したTCXファイルの場合、.TCXではパースできないため、
                        // 拡張子を修正する。
                        try
                        {
                            // DTD processing is ignored and no resolver is set, so parsing reads
                            // only the file's own content.
                            var settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null };
                            XDocument xdoc;
                            using (var reader = System.Xml.XmlReader.Create(tmpCourseFullPath, settings))
                            {
                                xdoc = XDocument.Load(reader);
                            }
                            // A file that parses as XML gets a .tcx path. Any parse failure falls
                            // to the catch below and gets .fit, so this parse is the only test
                            // that separates TCX from FIT.
                            if(xdoc == null) srcFullPath = System.IO.Path.ChangeExtension(tmpCourseFullPath, ".fit");
                            else srcFullPath = System.IO.Path.ChangeExtension(tmpCourseFullPath, ".tcx");
                        }
                        catch (Exception)
                        {
                            srcFullPath = System.IO.Path.ChangeExtension(tmpCourseFullPath, ".fit");
                        }
                    }
                    catch (Exception)
                    {
                        // If copying from the content URI fails, the path is left empty and is
                        // still passed to ImportAsync.
                        srcFullPath = string.Empty;
                    }
                }
                else
                {
                    // ファイルシステムとなる
                    srcFullPath = IntentData.Path;
                }
                
            }
            // Also reached for any other action, in which case srcFullPath stays empty.
            await courseFileImport.ImportAsync(srcFullPath);
        }



        /// <summary>適切なファイルか判定する</summary>
        private bool IsAppropriateFile()
        {
            // The comparison is case-sensitive, so a path ending in ".FIT" is not treated as
            // appropriate and takes the content or file-path route instead.
            var extention = System.IO.Path.GetExtension(IntentData.Path);

            if (extention == ".fit" || extention == ".tcx")
            {
                return true;
            }
            return false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// バイナリファイルを読み込んで、.fit or ルート情報を作成するためのファイルを吐く
        /// </summary>
        private void SaveStreamToCourseFile(System.IO.Stream inputStream, string dstFullPath)
        {
            try
            {
                // The using statement disposes the stream that was passed in, so callers must not
                // reuse it.
                using (inputStream)
                using (System.IO.Stream outFs = System.IO.File.Create(dstFullPath))
                {
                    byte[] buffer = new Byte[2048];

                    // コピー
                    while (true)
                    {
                        // Copies in 2048-byte chunks until Read returns 0 at the end of the
                        // stream.
                        int readBytes = inputStream.Read(buffer, 0, buffer.Length);
                        if (readBytes <= 0) break;
                        outFs.Write(buffer, 0, readBytes);
                    }
                    outFs.Flush();
                }
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack; in OnCreate, the outer catch turns any
                // copy error into an empty path.
                throw;
            }
        }

        /// <summary>
        /// 処理が終了したら終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ImportCompleted(object sender, EventArgs args)
        {
            // FinishAndRemoveTask also removes the task from the recent-apps list.
            FinishAndRemoveTask();
        }

        // Implements ICourseFileImport by copying the content behind IntentData to dstFullPath
        // with Java streams; errors propagate to the caller.
        public void Import(string dstFullPath)
        {
            try
            {
                using (Java.IO.InputStream inputStream = new Java.IO.BufferedInputStream(this.ContentResolver.OpenInputStream(this.IntentData)))
                {
                    using (var outFile = new Java.IO.FileOutputStream(new Java.IO.File(dstFullPath)))
                    {
                        byte[] buffer = new Byte[2048];

                        // コピー
                        while (true)
                        {
                            int readBytes = inputStream.Read(buffer);
                            // Java's InputStream.Read signals end of stream with -1, unlike .NET's
                            // 0.
                            if (readBytes == -1) break;
                            outFile.Write(buffer, 0, readBytes);
                        }
                        outFile.Flush();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
