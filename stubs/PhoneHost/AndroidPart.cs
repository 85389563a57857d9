// The phone's part of DeviceApp.Droid's activities and notification listener, for the `open` and `notify`
// commands: what CustomUrlSchemeInterceptorActivity and CourceFitReceiveActivity do with the address
// or the file the phone hands the app, and what ControlAppNotificationService and
// MyNotificationReceiver do with a posted notification before ANCSAgentFork raises it. The shared
// code does the rest.
using System;
using System.IO;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp;
using DeviceApp.Common;
using DeviceApp.Droid;
using DeviceApp.Model.ANCS;
using DeviceApp.Model.SyvoTor;
using DeviceApp.ViewModel;
using Xamarin.Auth;
using Xamarin.Forms;

namespace PhoneHost
{
    static class AndroidPart
    {
        /// <summary>
        /// A sign-in redirect address, as CustomUrlSchemeInterceptorActivity hands it on; a file
        /// path (or file: address), as CourceFitReceiveActivity imports it.
        /// </summary>
        public static async Task<string> Open(string arg)
        {
            if (arg.Length == 0)
                return "open ARG";
            if (Uri.TryCreate(arg, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                var fragment = QueryString.FormDecode(uri.Fragment);
                if (fragment.ContainsKey("state") && fragment["state"].Equals(SyvoTorAccessor.State))
                    _ = App.GetSyvoTorAccessor().ReceivedLoginResultFromBrowserAsync(uri);
                else
                    ((WebAuthenticator)AuthenticationState.Authenticator)?.OnPageLoading(uri);
                return null;
            }
            var path = uri?.LocalPath ?? Path.GetFullPath(arg);
            await new CourseFileImport(new CourseFile { Source = path }).ImportAsync(path);
            return null;
        }

        /// <summary>The Android importer copies the file it was handed to where the import puts it.</summary>
        sealed class CourseFile : CourseFileImport.ICourseFileImport
        {
            public string Source;
            public void Import(string dstFullPath) => File.Copy(Source, dstFullPath);
        }

        /// <summary>
        /// `notify APP TITLE TEXT` (a title in quotes may hold spaces): a notification that the app
        /// APP (its package name) posts. MyNotificationReceiver takes its category from the package
        /// (ANCSCategoryMapper) and drops it when none fits; else the listening ANCSAgentFork
        /// raises it with the package as the app's name.
        /// </summary>
        public static string Notify(string arg)
        {
            var words = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                return "notify APP TITLE TEXT";
            var rest = words[1];
            var quote = rest.StartsWith('"') ? rest.IndexOf('"', 1) : -1;
            var title = quote > 0 ? rest.Substring(1, quote - 1) : rest.Split(' ')[0];
            var text = rest.Substring(quote > 0 ? quote + 1 : title.Length).Trim();

            ANCS_CATEGORY? type = null;
            switch (ANCSCategoryMapper.ToCategoryStr(words[0]))
            {
                case "call": type = ANCS_CATEGORY.INCOMING_CALL; break;
                case "msg": if (text.Length > 0) type = ANCS_CATEGORY.OTHER; break;
                case "email": type = ANCS_CATEGORY.EMAIL; break;
                case "event": if (text.Length > 0) type = ANCS_CATEGORY.SCHEDULE; break;
            }
            if (type == null)
                return $"(the app's receiver drops it: no category for {words[0]} with this text)";
            var fork = (ANCSFork)DependencyService.Get<IANCSFork>();
            if (fork.Listening)
                fork.Notify(type.Value, title, text, words[0]);
            return null;
        }
    }
}
