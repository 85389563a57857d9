/*
 * Keeps the locally stored courses whose source is RIDE_WITH_GPS in step with the signed-in user's
 * route list on the Ride with GPS server. Download and DownloadAndTransmit are the entry points:
 * each waits on SyncCycleComputer.SemaphoreForBLE, creates the shared cancellation source, runs
 * DownloadInternal and calls the registered change callbacks when it reports CHANGED.
 * DownloadInternal gets the user id and the paged route list, deletes local courses that are no
 * longer on the server, then has DownloadAndDbRegist fetch TCX files for new or updated routes.
 * All HTTP calls share one static HttpClient and the Cts token, so Cancel stops whichever request
 * is in flight.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.ServiceProvider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CacheDataProvider;
using DeviceApp.Resource;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;

namespace DeviceApp.Model.RideWithGps
{

    /// <summary>
    /// Rwgpsコースマネージャクラス
    /// </summary>
    internal class RWGpsCourseManager
    {
        /// <summary>
        /// Signature for course-change listeners; all registered listeners are combined into the
        /// single static CourseChangedCallback and called with no arguments.
        /// </summary>
        public delegate void OnCourseChanged();

        /// <summary>ダウンロード結果</summary>
        public enum DOWNLOAD_RESULT
        {
            /// <summary>
            /// FAILURE means the network check, account lookup or server data failed; CHANGED means
            /// at least one local RIDE_WITH_GPS course was deleted or newly registered; NOT_CHANGED
            /// means neither happened.
            /// </summary>
            FAILURE = 0,
            CHANGED,
            NOT_CHANGED,
        }

        /// <summary>リザルトコード</summary>
        public enum RESULT_CODE
        {
            SUCCESS,                // 成功
            NO_ACCESS_TOKEN,        // アクセストークンを持っていない
            FAILURE,                // 失敗
        }

        /// <summary> ユーザ情報取得URL</summary>
        private static string URL_RWGPS_USER_INFO => View.OAuthAccountSignIn.Constants.RideWithGPSServerUrl + "users/current.json";
        /// <summary> ユーザコース一覧取得URL</summary>
        private static string URL_RWGPS_USER_ROUTES => View.OAuthAccountSignIn.Constants.RideWithGPSServerUrl + "users/{0}/routes.json?offset={1}&limit={2}&apikey={3}&version={4}&auth_token={5}";
        /// <summary> TCXダウンロードURL</summary>
        private static string URL_RWGPS_TCX_DOWNLOAD => View.OAuthAccountSignIn.Constants.RideWithGPSServerUrl + "routes/{0}.tcx?apikey={1}&version={2}&auth_token={3}";
        /// <summary> API KEY</summary>
        private const string API_KEY = "YOUR_API_KEY";
        /// <summary> Api Version</summary>
        private const string API_VERSION = "2";

        /// <summary>
        /// Created by Download and DownloadAndTransmit just before DownloadInternal runs and set
        /// back to null afterwards. GetUserId, GetCourseList and DownloadAndDbRegist read Cts.Token
        /// directly, so they are only called while one of those entry points holds it, and Cancel
        /// has no effect outside that window.
        /// </summary>
        private static CancellationTokenSource Cts;

        /// <summary>
        /// Multicast delegate built up by RegistCallBack and RemoveCallBack; it is invoked only
        /// when DownloadInternal returns CHANGED.
        /// </summary>
        private static OnCourseChanged CourseChangedCallback;

        /// <summary>
        /// One HttpClient shared by every request in this class; each helper clears its default
        /// headers first, and the access token travels in the URL query or the form body rather
        /// than in a header.
        /// </summary>
        private static HttpClient MyHttpClient = new HttpClient();

        /// <summary>
        /// コース変更通知待受登録
        /// </summary>
        /// <param name="c">コース変更通知コールバック</param>
        public static void RegistCallBack(OnCourseChanged c)
        {
            // Adding the same callback twice makes it run twice per change; RemoveCallBack removes
            // one instance at a time.
            CourseChangedCallback += c;
        }

        /// <summary>
        /// コース変更通知待受解除
        /// </summary>
        /// <param name="c">コース変更通知コールバック</param>
        public static void RemoveCallBack(OnCourseChanged c)
        {
            CourseChangedCallback -= c;
        }

        /// <summary>
        /// コースファイルのダウンロード＆サイクルコンピュータへ転送
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> DownloadAndTransmit()
        {
            Logger.D("[S]DownloadAndTransmit");

            // The shared semaphore lets only one holder run at a time, so two downloads started
            // together run one after the other rather than overlapping.
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new System.Threading.CancellationTokenSource();
            try
            {
                // Any exception from the download, including the cancellation raised through
                // Cancel, goes to the catch below and is only logged.
                var result = await DownloadInternal();

                if (DOWNLOAD_RESULT.CHANGED == result)
                {
                    CourseChangedCallback();
                }
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }
            // The semaphore is released before the transfer, so CourseTransmitToCycleComputer runs
            // outside this lock. The transfer is attempted whether the download failed, changed
            // nothing or changed courses.
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();
            
            try
            {
                await SyncCycleComputer.CourseTransmitToCycleComputer();
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }

            Logger.D("[E]DownloadAndTransmit");

            // Returns true in every case; failures show only in the log.
            return true;
        }

        /// <summary>
        /// コースファイルのダウンロード
        /// </summary>
        /// <param name="doNotRefreshToken"></param>
        /// <returns></returns>
        public static async Task<bool> Download(bool doNotRefreshToken = false)
        {
            Logger.D("[S]Download");

            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new System.Threading.CancellationTokenSource();
            try
            {
                var result = await DownloadInternal();

                if (result == DOWNLOAD_RESULT.CHANGED)
                {
                    CourseChangedCallback();
                }
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }
            // Same sequence as DownloadAndTransmit without the transfer step; the lock is released
            // and Cts cleared even when the download threw.
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();
            Logger.D("[E]Download");

            return true;
        }

        /// <summary>
        /// キャンセル処理
        /// </summary>
        public static void Cancel()
        {
            Logger.D("Cancel,RWGpsCourseManager");
            // Cancelling makes the pending GetAsync or PostAsync throw, which the entry point
            // catches and logs. Courses already deleted, written or registered before that point
            // stay as they are.
            if (Cts != null)
            {
                Cts.Cancel();
            }
        }

        /// <summary>
        /// コースファイルの削除
        /// </summary>
        /// <returns></returns>
        private static bool DeleteAll()
        {
            Logger.D("DeleteAll");
            var deleteResult = false;
            // DeleteAll removes only courses whose source is RIDE_WITH_GPS. Courses from other
            // sources stay. It returns true if at least one file was deleted, and the caller uses
            // that to decide whether to report CHANGED.
            List<Course> courseList = Course.GetCourseList();
            foreach (Course course in courseList)
            {

                if (course.Sourse == CacheDataProvider.COURSE_SOURCE.RIDE_WITH_GPS)
                {
                    Logger.I("delete course:" + course.FileName);
                    Course.DeleteCourse(course);
                    deleteResult = true;
                }
            }

            return deleteResult;
        }

        /// <summary>
        /// コースファイルダウンロード実装
        /// </summary>
        /// <returns></returns>
        private static async Task<DOWNLOAD_RESULT> DownloadInternal()
        {
            var config = App.GetDeviceAppConfigAccessor();
            // The network check comes before any account or course work; when it fails nothing
            // local is touched and the callers see FAILURE, so no callback runs.
            if (!config.CanDownload())
            {
                Logger.D("invalid network");
                return DOWNLOAD_RESULT.FAILURE;
            }
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.RIDE_WITH_GPS) as CooporationServiceAccount;
            // Without a stored access token the user is treated as signed out: every local
            // RIDE_WITH_GPS course is removed, and the result is CHANGED only if something was
            // actually deleted.
            if (account == null || string.IsNullOrEmpty(account.AccessToken))
            {

                if (DeleteAll())
                {
                    return DOWNLOAD_RESULT.CHANGED;
                }
                return DOWNLOAD_RESULT.NOT_CHANGED;
            }
            var accessToken = account.AccessToken;
            var cc = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // When a cycle computer is selected and its Ride with GPS config has Route turned off,
            // local RIDE_WITH_GPS courses are cleared the same way; with no cycle computer the
            // sync goes ahead.
            if (cc != null)
            {
                if (!cc.CreateRideWIthGPSConfig().Value.Route)
                {
                    if (DeleteAll())
                    {
                        return DOWNLOAD_RESULT.CHANGED;
                    }
                    return DOWNLOAD_RESULT.NOT_CHANGED;
                }
            }
            // GetUserId returns -1 and GetCourseList returns null on any HTTP or JSON problem;
            // either stops the sync with FAILURE before any local course is deleted.
            int userId = await GetUserId();
            if (userId == -1)
            {
                return DOWNLOAD_RESULT.FAILURE;
            }
            var courseList = await GetCourseList(userId);
            if (courseList == null)
            {
                return DOWNLOAD_RESULT.FAILURE;
            }
            bool changed = false;

            /****************************/
            // すでにダウンロード済みのルートファイルで
            // サーバ上のコース一覧に存在しない
            // コースファイルは除く
            /****************************/

            foreach (Course localCourse in Course.GetCourseList())
            {
                // Pruning compares ids only, not update times. Example: local ids 10 and 11,
                // server ids 11 and 12: course 10 is deleted here, course 11 stays, and course 12
                // is fetched by DownloadAndDbRegist. The method returns CHANGED if either this
                // pruning or the download step changed something.
                if (localCourse.Sourse == CacheDataProvider.COURSE_SOURCE.RIDE_WITH_GPS)
                {
                    string serverCourseId = localCourse.GetRideWithGPSCourseId();
                    bool isExist = false;
                    foreach (Course serverCourse in courseList)
                    {
                        if (serverCourseId.Equals(serverCourse.GetRideWithGPSCourseId()))
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        Logger.I("delete course:" + serverCourseId + ":" + localCourse.FileName);
                        Course.DeleteCourse(localCourse);
                        changed = true;
                    }
                }
            }


            // サーバ上のコースと、デバイスのコースを比較して、ダウンロードする。
            DOWNLOAD_RESULT downloadAndDbRegistResult = await DownloadAndDbRegist(courseList);
            if (changed || downloadAndDbRegistResult == DOWNLOAD_RESULT.CHANGED)
            {
                return DOWNLOAD_RESULT.CHANGED;
            }
            return DOWNLOAD_RESULT.NOT_CHANGED;
        }

        /// <summary>
        /// コースファイルダウンロード
        /// </summary>
        /// <param name="courseList">コースリスト</param>
        /// <returns></returns>
        private static async Task<DOWNLOAD_RESULT> DownloadAndDbRegist(IList<Course> courseList)
        {
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.RIDE_WITH_GPS) as CooporationServiceAccount;
            if (account == null || string.IsNullOrEmpty(account.AccessToken))
            {
                return DOWNLOAD_RESULT.FAILURE;
            }
            string accessToken = account.AccessToken;
            List<Course> courseListDb = Course.GetCourseList();
            MyHttpClient.DefaultRequestHeaders.Clear();
            DOWNLOAD_RESULT result = DOWNLOAD_RESULT.NOT_CHANGED;

            foreach (Course course in courseList)
            {
                string serverCourseId = course.GetRideWithGPSCourseId();
                Course registeredCourse = null;
                // A stored course matches either by being RIDE_WITH_GPS with the same server id or
                // by having the same file name as the server course. The first stored course in
                // list order that meets either test wins, so a file-name match from any source is
                // replaced once the download succeeds.
                foreach (Course course_ in courseListDb)
                {
                    if (course_.Sourse == CacheDataProvider.COURSE_SOURCE.RIDE_WITH_GPS && course_.GetRideWithGPSCourseId().Equals(serverCourseId))
                    {
                        registeredCourse = course_;
                        break;
                    }
                    else if (course_.FileName.Equals(course.FileName))
                    {
                        // ＤＬ先で競合しているなら削除しておく
                        registeredCourse = course_;
                        break;
                    }
                }

                // A matched course is skipped only when its UpdatedAt string equals the server's
                // updated_at. An unmatched course, or one whose time differs because the route was
                // edited on the server, is downloaded.
                if (registeredCourse != null && registeredCourse.UpdatedAt.Equals(course.UpdatedAt))
                {
                    // 更新有りの場合以外スキップ
                    Logger.D("skip:" + course.FileName);
                }
                else
                {
                    Logger.D("download:" + course.FileName);

                    // The literal "2" is the same value as API_VERSION; the server id fills the
                    // route path and the token goes into the query string.
                    string courseDownloadUrl = string.Format(URL_RWGPS_TCX_DOWNLOAD, serverCourseId, API_KEY, "2", accessToken);

                    HttpResponseMessage response = await MyHttpClient.GetAsync(courseDownloadUrl, Cts.Token);
                    // A non-OK status leaves the stored course and the result unchanged and moves
                    // on to the next route; the logged URL has the token replaced with ***.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + courseDownloadUrl.Replace(accessToken, "***"));
                    }
                    else
                    {
                        Stream stream = await response.Content.ReadAsStreamAsync();

                        // 読み込めたら上書き
                        if (registeredCourse != null)
                        {
                            // The old entry is deleted only after an OK response, so a failed
                            // request keeps the previous version of the course.
                            Course.DeleteCourse(registeredCourse);
                        }
                        using (stream)
                        {
                            // File.Create overwrites any existing file at course.FilePath; the
                            // body is copied in 2048-byte blocks until Read returns 0.
                            using (FileStream fs = File.Create(course.FilePath))
                            {
                                int len;
                                byte[] bytes = new byte[2048];
                                while ((len = stream.Read(bytes, 0, bytes.Length)) > 0)
                                {
                                    fs.Write(bytes, 0, len);
                                }
                                fs.Flush();
                            }
                        }

                        XElement document = null;

                        // tcxファイルでない場合、読み込めないはず
                        try
                        {
                            // Loading the saved file as XML is the only check on its content; a
                            // body that is not well-formed XML makes Load throw, and document
                            // stays null.
                            document = XElement.Load(course.FilePath);
                        }
                        catch (Exception e)
                        {
                            Logger.E(e?.ToString() ?? "");
                        }

                        // When the check fails the file is deleted and nothing is registered.
                        // Because the old entry was already deleted above, that route has no local
                        // course until a later sync downloads it again.
                        if (document == null)
                        {
                            // tcxファイルでない場合、読み込めなかったファイルを破棄する
                            File.Delete(course.FilePath);
                        }
                        else
                        {
                            // One successful registration makes the whole result CHANGED, and
                            // nothing later in the loop sets it back.
                            Course.RegisterCourse(course);
                            result = DOWNLOAD_RESULT.CHANGED;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// ユーザID取得
        /// </summary>
        /// <returns></returns>
        private static async Task<int> GetUserId()
        {
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.RIDE_WITH_GPS) as CooporationServiceAccount;
            if (account == null || string.IsNullOrEmpty(account.AccessToken))
            {
                return -1;
            }
            string accessToken = account.AccessToken;

            MyHttpClient.DefaultRequestHeaders.Clear();
            // User info is requested with a POST whose form body carries the key, version and
            // token, unlike the route requests, which put them in the URL.
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "apikey", API_KEY },
                { "version", API_VERSION },
                { "auth_token", accessToken },
            });
            HttpResponseMessage response = await MyHttpClient.PostAsync(URL_RWGPS_USER_INFO, content, Cts.Token);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + URL_RWGPS_USER_INFO);
                return -1;
            }
            string body = await response.Content.ReadAsStringAsync();

            try
            {
                // The expected shape is {"user": {"id": <integer>}}, and any missing key or wrong
                // type returns -1. A user value that is not an object makes the cast below throw,
                // and a body that is not JSON fails to parse; the catch turns both into -1.
                JObject obj = JObject.Parse(body);
                if (!obj.ContainsKey("user"))
                {
                    Logger.W("not found user:" + body);
                    return -1;
                }
                var userObj = (JObject)obj["user"];

                if (userObj.Type != JTokenType.Object)
                {
                    Logger.W("illegal json data:" + body);
                    return -1;
                }
                if (!userObj.ContainsKey("id"))
                {
                    Logger.W("not found user.id:" + body);
                    return -1;
                }
                var userId = (JValue)userObj["id"];
                if (userId.Type != JTokenType.Integer)
                {
                    Logger.W("illegal json data:" + body);
                    return -1;
                }
                // Json.NET holds integer values as Int64, so the value is unboxed as long first
                // and then narrowed to int.
                return (int)(Int64)(userId.Value);
            }
            catch
            {
                Logger.W("json parse failure:" + URL_RWGPS_USER_INFO + ":" + body);
                return -1;
            }
        }

        /// <summary>
        /// コースリストを取得
        /// </summary>
        /// <param name="userId">ユーザID</param>
        /// <returns></returns>
        private static async Task<IList<Course>> GetCourseList(int userId)
        {
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.RIDE_WITH_GPS) as CooporationServiceAccount;
            if (account == null || string.IsNullOrEmpty(account.AccessToken))
            {
                return null;
            }
            var accessToken = account.AccessToken;

            MyHttpClient.DefaultRequestHeaders.Clear();
            IList<Course> courseList = new List<Course>();
            bool isGotCourse = false;
            // Routes are fetched 20 per page, advancing offset by 20 until a page comes back
            // empty. Example: with 45 routes, the requests at offsets 0, 20 and 40 return 20, 20
            // and 5, and the request at 60 returns 0, ending the loop with 45 courses.
            int countPerPage = 20;
            int offset = 0;
            while (true)
            {
                var url = string.Format(URL_RWGPS_USER_ROUTES, userId, offset, countPerPage, API_KEY, API_VERSION, accessToken);
                // A non-OK page discards everything gathered so far and returns null, which makes
                // the whole sync fail before any local pruning.
                HttpResponseMessage response = await MyHttpClient.GetAsync(url, Cts.Token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + url.Replace(accessToken, "***"));
                    return null;
                }
                string body = await response.Content.ReadAsStringAsync();

                JObject obj = null;
                try
                {
                    obj = JObject.Parse(body);
                }
                catch
                {
                    Logger.W("json parse failure:" + body);
                    return null;
                }
                if (!obj.ContainsKey("results"))
                {
                    Logger.W("not found results:" + body);
                    return null;
                }
                var results = JArray.FromObject(obj["results"]);
                if (results.Type != JTokenType.Array)
                {
                    Logger.W("illegal data:" + body);
                    return null;
                }
                Logger.D("array count=" + results.Count);
                if (results.Count == 0)
                {
                    //0件=mustでよし
                    isGotCourse = (offset == 0);
                    Logger.D("GetCourseList:complete");
                    break;
                }

                foreach (JObject course in results)
                {
                    // A single route with any of the five fields missing, or with a wrong JSON
                    // type, rejects the entire list instead of skipping that route.
                    if (!course.ContainsKey("id")
                        || !course.ContainsKey("name")
                        || !course.ContainsKey("distance")
                        || !course.ContainsKey("elevation_gain")
                        || !course.ContainsKey("updated_at"))
                    {
                        Logger.W("not found (id|name|distance|elevation_gain):" + body);
                        return null;
                    }
                    JValue idObj = (JValue)(course["id"]);
                    JValue nameObj = (JValue)(course["name"]);
                    JValue distanceObj = (JValue)(course["distance"]);
                    JValue elevationObj = (JValue)(course["elevation_gain"]);
                    JValue updatedObj = (JValue)(course["updated_at"]);

                    // distance and elevation_gain may be integer or float, while updated_at must
                    // already have been read as a Date token by Json.NET.
                    if (idObj.Type != JTokenType.Integer
                        || nameObj.Type != JTokenType.String
                        || (distanceObj.Type != JTokenType.Float && distanceObj.Type != JTokenType.Integer)
                        || (elevationObj.Type != JTokenType.Float && elevationObj.Type != JTokenType.Integer)
                        || updatedObj.Type != JTokenType.Date)
                    {
                        Logger.W("illegal json data:" + body);
                        return null;
                    }
                    long id = (long)(idObj.Value);
                    string name = ((JValue)nameObj).ToString();
                    // Distance is truncated to a uint and elevation to an int when the Course is
                    // built; for example 12345.9 becomes 12345. The updated value is the date
                    // token's string form, and DownloadAndDbRegist compares that string with the
                    // stored UpdatedAt.
                    double distance = Convert.ToDouble(distanceObj.Value);
                    double elevation = Convert.ToDouble(elevationObj.Value);
                    var updated = ((JValue)updatedObj).ToString();

                    var directory = DeviceAppPath.GetCourseDirectory();
                    var fileName = Course.GenerateFileNameForRideWithGps(id.ToString(), name);
                    // The local path is the course directory plus a file name built from the route
                    // id and name; nothing is written here, because DownloadAndDbRegist creates
                    // the TCX file at this path.
                    var filePath = directory + "/" + fileName;
                    Course course_ = new Course(id.ToString(), name, CacheDataProvider.COURSE_SOURCE.RIDE_WITH_GPS, (uint)(distance), (int)(elevation), filePath, updated);
                    courseList.Add(course_);
                }
                offset = offset + countPerPage;
            }

            if (isGotCourse)
            {
                // rwgps上にコースが一つもなかった場合、それが正常でも、異常でもMustで挙げておく
                DebugModeUtility.WriteWLog($"Get 0 course from RwGPS!{Environment.NewLine}URL : {string.Format(URL_RWGPS_USER_ROUTES, userId, 0, countPerPage, API_KEY, API_VERSION, "***")}", true);
            }
            return courseList;
        }
    }
}
