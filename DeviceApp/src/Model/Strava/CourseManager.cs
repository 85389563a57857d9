/*
 * Keeps the locally stored Strava-sourced courses in step with the athlete's starred Strava
 * routes. Each public entry point takes the shared BLE semaphore and creates the cancellation
 * source that Cancel() and the HTTP requests here use. It then runs DownloadInternal and invokes
 * the registered callbacks when stored courses changed. DownloadInternal checks the network, the
 * Strava account and the cycle computer's route setting, refreshes the token, reads the athlete id
 * and pages through the route list. It then deletes stored Strava courses that are no longer
 * starred and downloads TCX files for new or updated routes. All requests go through one static
 * HttpClient whose default Authorization header is reset before each phase.
 */
using System;
using Xamarin.Auth;
using System.Net.Http;
using System.Threading;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.ServiceProvider;
using System.Threading.Tasks;

namespace DeviceApp.Model.Strava {
    using Common = global::DeviceApp.Common;

    class CourseManager {
        /// <summary>
        /// Invoked with no arguments once a download run has deleted or written at least one
        /// course.
        /// </summary>
        public delegate void OnCourseChanged();

        /// <summary>
        /// FAILURE means the run stopped early (network, athlete id or route list); CHANGED means
        /// at least one course was deleted or written.
        /// </summary>
        public enum DOWNLOAD_RESULT {
            FAILURE,
            CHANGED,
            NOT_CHANGED
        }

        public enum RESULT_CODE {
            SUCCESS,
            NO_ACCESS_TOKEN,
            FAILURE
        }

        /// <summary>
        /// Shared by the athlete, route-list and route-download requests. Its default headers are
        /// cleared and set again from the stored account before each phase, so a token refreshed in
        /// between is picked up.
        /// </summary>
        static HttpClient MyHttpClient = new HttpClient();

        static string URL_STRAVA_ATHLETE => View.OAuthAccountSignIn.Constants.StravaApiUrl + "athlete";
        /// <summary>
        /// {0} is the athlete id and {1} a 1-based page number; pages of 30 are requested until one
        /// comes back empty.
        /// </summary>
        static string URL_STRAVA_ROUTES_LIST => View.OAuthAccountSignIn.Constants.StravaApiUrl + "athletes/{0}/routes?page={1}&per_page=30";
        /// <summary>
        /// {0} is the Strava route id; the response body is written unchanged as the course file.
        /// </summary>
        static string URL_STRAVA_ROUTE_DOWNLOAD => View.OAuthAccountSignIn.Constants.StravaApiUrl + "routes/{0}/export_tcx";

        /// <summary>
        /// Non-null only while a download runs under the semaphore. The private request methods
        /// read Cts.Token, so they must run inside Download or DownloadAndTransmit.
        /// </summary>
        private static CancellationTokenSource Cts;

        private static OnCourseChanged CourseChangedCallback;

        public static void RegistCallBack(OnCourseChanged c) {
            CourseChangedCallback += c;
        }

        public static void RemoveCallBack(OnCourseChanged c) {
            CourseChangedCallback -= c;
        }

        /// <summary>
        /// The semaphore is held only for the download, and download exceptions (including
        /// cancellation) are logged and swallowed so it is released. The returned value does not
        /// reflect whether the download succeeded.
        /// </summary>
        public static async Task<bool> DownloadAndTransmit() {
            Common.Logger.D("[S]DownloadAndTransmit");
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new CancellationTokenSource();
            try {
                if (await DownloadInternal() == DOWNLOAD_RESULT.CHANGED) {
                    CourseChangedCallback();
                }
            }
            catch (Exception e) {
                Common.Logger.W(e.ToString());
            }
            // Cleared before the release so that a later Cancel() does nothing.
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();

            try {
                // Transmission is attempted even when the download failed or changed nothing.
                await SyncCycleComputer.CourseTransmitToCycleComputer();
            }
            catch (Exception e) {
                Common.Logger.W(e.ToString());
            }
            Common.Logger.D("[E]DownloadAndTransmit");
            return true;
        }

        /// <summary>
        /// Same download path as DownloadAndTransmit, without sending courses to the cycle computer
        /// afterwards.
        /// </summary>
        public static async Task<bool> Download(bool doNotRefreshToken = false) {
            Common.Logger.D("[S]Download");
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new CancellationTokenSource();
            try {
                if (await DownloadInternal() == DOWNLOAD_RESULT.CHANGED) {
                    CourseChangedCallback();
                }
            }
            catch (Exception e) {
                Common.Logger.W(e.ToString());
            }
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();
            Common.Logger.D("[E]Download");
            return true;
        }
        /// <summary>
        /// Cancelling the token makes the pending GetAsync throw; Download or DownloadAndTransmit
        /// catches and logs that. When no download is running, this has no effect.
        /// </summary>
        public static void Cancel() {
            Common.Logger.D("Cancel,CourseManager");
            if (Cts != null) {
                Cts.Cancel();
            }
        }

        // 保存済みのコースを削除する strava関係のみ
        private static bool DeleteAll() {
            Common.Logger.D("DeleteAll");
            // Becomes true only if at least one Strava course was deleted, which callers turn into
            // CHANGED.
            bool changed = false;
            foreach (Course c in Course.GetCourseList()) {
                if (c.Sourse == CacheDataProvider.COURSE_SOURCE.STRAVA) {
                    Common.Logger.I("delete course:" + c.FileName);
                    Course.DeleteCourse(c);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// The order matters: stored courses are removed only after the full route list has been
        /// read, so a failed or partial listing never deletes anything. When Strava is not linked,
        /// or routes are switched off, every Strava course is removed instead of downloading.
        /// </summary>
        private static async Task<DOWNLOAD_RESULT> DownloadInternal() {
            if (!App.GetDeviceAppConfigAccessor().CanDownload()) {
                Common.Logger.D("invalid network");
                return DOWNLOAD_RESULT.FAILURE;
            }
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);

            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                // Strava未連携の場合は保存済みのコースを削除する
                if (DeleteAll()) {
                    return DOWNLOAD_RESULT.CHANGED;
                }
                return DOWNLOAD_RESULT.NOT_CHANGED;
            }
            // With no current cycle computer, the route-setting check is skipped and the download
            // goes ahead.
            var cc = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            if (cc != null) {
                if (!cc.CreateStravaConfig().Value.Route) {
                    // Strava設定がルートじゃない場合は保存済みのコースを削除する
                    if (DeleteAll()) {
                        return DOWNLOAD_RESULT.CHANGED;
                    }
                    return DOWNLOAD_RESULT.NOT_CHANGED;
                }
            }

            // リフレッシュ
            await StravaUtility.TokenRefresh(new CancellationTokenSource());


            // アスリートID取得
            long athleteId = await GetAthleteId();
            // -1 is the failure sentinel from GetAthleteId for a missing token, an HTTP error or a
            // bad JSON body.
            if (athleteId == -1) {
                return DOWNLOAD_RESULT.FAILURE;
            }
            // コースリスト取得
            IList<Course> courseList = await GetCourseList(athleteId);
            // Null means some page failed, and the earlier pages are discarded with it.
            if (courseList == null) {
                return DOWNLOAD_RESULT.FAILURE;
            }

            // ダウンロード済みのコースでstarが外れているものをチェック
            bool changed = false;
            // Example: stored Strava routes 11 and 12 with starred routes 12 and 13; 11 is deleted
            // here, and 13 is downloaded by DownloadAndDbRegist.
            foreach (Course c in Course.GetCourseList()) {
                if (c.Sourse == CacheDataProvider.COURSE_SOURCE.STRAVA) {
                    var stravaCourseId = c.GetStravaCourseId();

                    bool find = false;
                    foreach (Course cNew in courseList) {
                        if (stravaCourseId.Equals(cNew.GetStravaCourseId())) {
                            find = true;
                            break;
                        }
                    }
                    if (!find) {
                        // starがはずれたコースの削除
                        Common.Logger.I("delete course:" + stravaCourseId + ":" + c.FileName);
                        Course.DeleteCourse(c);
                        changed = true;
                    }
                }
            }
            // courseListのダウンロード/リストの登録
            var ret = await DownloadAndDbRegist(courseList);

            // CHANGED if either the deletions above or the downloads altered the stored courses.
            if (changed || ret == DOWNLOAD_RESULT.CHANGED) {
                return DOWNLOAD_RESULT.CHANGED;
            }
            return DOWNLOAD_RESULT.NOT_CHANGED;
        }

        /// <summary>
        /// On a 401 the token is refreshed and the call repeats once with doNotRefreshToken set, so
        /// there is at most one retry.
        /// </summary>
        private static async Task<long> GetAthleteId(bool doNotRefreshToken = false) {
            // リクエスト発行
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);

            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                return -1;
            }
            var accessToken = account.AccessToken;

            // Clearing first keeps a stale Authorization header from an earlier call from being
            // sent alongside the new one.
            var headers = MyHttpClient.DefaultRequestHeaders;
            headers.Clear();
            headers.Add("authorization", "Bearer " + accessToken);

            var response = await MyHttpClient.GetAsync(URL_STRAVA_ATHLETE, Cts.Token);
            if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                Common.Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + URL_STRAVA_ATHLETE);
                if (!doNotRefreshToken) {
                    // アクセストークンの期限切れ対応。
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        if (await StravaUtility.TokenRefresh(Cts)) {
                            // The retry reads the account again, so it sends the token saved by
                            // the refresh.
                            return await GetAthleteId(true);
                        }
                    }
                }
                return -1;
            }
            var responseStr = await response.Content.ReadAsStringAsync();
            try {
                // responseのJSONパース/エラーチェック
                JObject json = JObject.Parse(responseStr);
                if (!json.ContainsKey("id")) {
                    Common.Logger.W("not found id:" + responseStr);
                    return -1;
                }
                JValue id = (JValue)json["id"];
                // Only an integer "id" is accepted; a string or missing id yields -1.
                if ((id.Type != JTokenType.Integer)) {
                    Common.Logger.W("illegal json data:" + responseStr);
                    return -1;
                }
                return (long)id.Value;
            }
            catch {
                Common.Logger.W("json parse failure:" + URL_STRAVA_ATHLETE + ":" + responseStr);
                return -1;
            }
        }

        // 対象一覧を返却
        private static async Task<IList<Course>> GetCourseList(long athleteId) {
            // リクエスト発行
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);

            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                return null;
            }
            var accessToken = account.AccessToken;

            var headers = MyHttpClient.DefaultRequestHeaders;
            headers.Clear();
            headers.Add("authorization", "Bearer " + accessToken);
            IList<Course> courseList = new List<Course>();
            int page = 1;
            // The loop ends only on an empty page; any non-OK page, parse failure or missing or
            // mistyped field returns null.
            while (true) {
                string url = string.Format(URL_STRAVA_ROUTES_LIST, athleteId, page);
                var response = await MyHttpClient.GetAsync(url, Cts.Token);
                if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                    Common.Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + url);
                    return null;
                }
                var responseStr = await response.Content.ReadAsStringAsync();
                // responseのJSON配列部分をパースする
                JArray jarray = null;
                try {
                    jarray = JArray.Parse(responseStr);
                }
                catch {
                    Common.Logger.W("json parse failure:" + responseStr);
                    return null;
                }

                Common.Logger.D("array count=" + jarray.Count.ToString());
                if (jarray.Count == 0) {
                    Common.Logger.D("GetCourseList:complete");
                    break;
                }
                foreach (JObject j in jarray) {
                    // All six keys are required on every route, unstarred ones included, or the
                    // whole list is rejected.
                    if (!j.ContainsKey("id") || !j.ContainsKey("name")
                        || !j.ContainsKey("distance") || !j.ContainsKey("elevation_gain")
                        || !j.ContainsKey("updated_at") || !j.ContainsKey("starred")) {
                        Common.Logger.W("not found (id|name|distance|elevation_gain|updated_at|starred):" + responseStr);
                        return null;
                    }
                    JValue jId = (JValue)j["id"];
                    JValue jName = (JValue)j["name"];
                    JValue jDistance = (JValue)j["distance"];
                    JValue jElevationGain = (JValue)j["elevation_gain"];
                    JValue jUpdate_at = (JValue)j["updated_at"];
                    JValue jStarred = (JValue)j["starred"];
                    // "updated_at" must be a Date token, which Json.NET's default parsing produces
                    // from ISO date strings.
                    if (jId.Type != JTokenType.Integer
                        || jName.Type != JTokenType.String
                        || (jDistance.Type != JTokenType.Float && jDistance.Type != JTokenType.Integer)
                        || (jElevationGain.Type != JTokenType.Float && jElevationGain.Type != JTokenType.Integer)
                        || jUpdate_at.Type != JTokenType.Date
                        || jStarred.Type != JTokenType.Boolean) {
                        Common.Logger.W("illegal json data:" + responseStr);
                        return null;
                    }
                    long id = (long)jId.Value;
                    string name = jName.ToString();
                    double distance = Convert.ToDouble(jDistance.Value);
                    double elevationGain = Convert.ToDouble(jElevationGain.Value);
                    // Kept only as text and compared for equality with the stored course's
                    // UpdatedAt to decide whether to download again.
                    string updatedAt = jUpdate_at.ToString();

                    // Unstarred routes are validated but left out, so DownloadInternal treats them
                    // as removed.
                    if (!(bool)jStarred.Value) {
                        Common.Logger.D("not starred:" + id.ToString());
                        continue;
                    }
                    string fileDir = DeviceAppPath.GetCourseDirectory();
                    string fileName = Course.GenerateFileNameForStrava(id.ToString(), name);
                    string filePath = fileDir + "/" + fileName;

                    // Distance is truncated to uint and elevation to int; for example 12345.7
                    // becomes 12345 and 210.9 becomes 210.
                    Course course = new Course(id.ToString(), name, CacheDataProvider.COURSE_SOURCE.STRAVA, (uint)distance, (int)elevationGain, filePath, updatedAt);
                    courseList.Add(course);
                }
                page++;
            }

            return courseList;
        }

        /// <summary>
        /// Downloads each listed course that is new or whose UpdatedAt differs, replacing any
        /// stored entry. A failed route download is logged and skipped without touching the stored
        /// course or the result.
        /// </summary>
        private static async Task<DOWNLOAD_RESULT> DownloadAndDbRegist(IList<Course> courseList) {
            // リクエスト生成
            var account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);

            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                return DOWNLOAD_RESULT.FAILURE;
            }
            var accessToken = account.AccessToken;

            // Snapshot taken once, after DownloadInternal has already deleted the unstarred
            // courses.
            var courseListDb = Course.GetCourseList();
            var headers = MyHttpClient.DefaultRequestHeaders;
            headers.Clear();
            headers.Add("authorization", "Bearer " + accessToken);
            DOWNLOAD_RESULT result = DOWNLOAD_RESULT.NOT_CHANGED;
            foreach (Course course in courseList) {
                string stravaCourseId = course.GetStravaCourseId();
                Course registeredCourse = null;
                // A stored course matches either as a Strava course with the same route id or as
                // any course with the same file name.
                foreach (Course c in courseListDb) {
                    if (c.Sourse == CacheDataProvider.COURSE_SOURCE.STRAVA && c.GetStravaCourseId().Equals(stravaCourseId)) {
                        registeredCourse = c;
                        break;
                    }
                    if (c.FileName.Equals(course.FileName)) {
                        registeredCourse = c;
                        break;
                    }
                }

                // Example: a stored UpdatedAt equal to the listed one means no request is made for
                // that route.
                if (registeredCourse != null && registeredCourse.UpdatedAt.Equals(course.UpdatedAt)) {
                    Common.Logger.D("skip:" + course.FileName);
                    continue;
                }

                Common.Logger.D("Download Course:" + course.FileName);

                // コースファイルのダウンロード
                string routeDownloadUrl = string.Format(URL_STRAVA_ROUTE_DOWNLOAD, stravaCourseId);
                var routeResponse = await MyHttpClient.GetAsync(routeDownloadUrl, Cts.Token);
                if (routeResponse.StatusCode != System.Net.HttpStatusCode.OK) {
                    Common.Logger.E("response code ng:" + routeResponse.StatusCode.ToString() + ":" + routeDownloadUrl);
                    continue;
                }
                var courseStr = await routeResponse.Content.ReadAsStringAsync();
                // The old entry is deleted only after the new content has arrived, and then the
                // file is written and registered.
                if (registeredCourse != null) {
                    Course.DeleteCourse(registeredCourse);
                }
                System.IO.File.WriteAllText(course.FilePath, courseStr);
                Course.RegisterCourse(course);
                result = DOWNLOAD_RESULT.CHANGED;
                registeredCourse = null;
            }
            return result;
        }

    } // class CourseManager
} // namespace DeviceApp.Model.Strava
