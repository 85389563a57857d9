/*
 * Fetches the athlete's starred Strava segments and keeps, for each one, a leaderboard,
 * segment-detail and live JSON file in the live-segment directory, alongside a text list of the
 * starred IDs. Download and DownloadAndTransmit wait on the shared BLE semaphore, create the
 * static Cts and run DownloadInternal. DownloadInternal checks the network, account, user setting
 * and subscription, writes the ID list through DownloadStarredSegmentList, removes directories of
 * segments no longer starred and runs DownloadJson for each ID concurrently. Registered callbacks
 * fire only when a segment's files were rewritten or DeleteAll emptied a non-empty list. Cancel
 * stops requests through Cts while a download holds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.ServiceProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceApp.Model.Strava {
    internal class LiveSegmentManager {
        private static string URL_STRAVA_STARRED => View.OAuthAccountSignIn.Constants.StravaApiUrl + "segments/starred";
        private static string URL_STRAVA_SEGMENT => View.OAuthAccountSignIn.Constants.StravaApiUrl + "segments/";
        private static string URL_STRAVA_LIVE => View.OAuthAccountSignIn.Constants.StravaApiUrl + "live/segments/";
        /// <summary>
        /// The leaderboard and segment-detail URLs share this base. DownloadJson appends the
        /// segment ID, and for the leaderboard also "/leaderboard" with its query.
        /// </summary>
        private static string URL_STRAVA_LEADERBOARD => View.OAuthAccountSignIn.Constants.StravaApiUrl + "segments/";

        /// <summary>
        /// One client serves every request here. DownloadStarredSegmentList sets its default
        /// headers, while DownloadJson puts the authorization header on each request message.
        /// </summary>
        private static HttpClient MyHttpClient = new HttpClient();
        public delegate void OnLiveSegmentChanged();
        /// <summary>
        /// Created at the start of each download while the semaphore is held, and set back to null
        /// before release. Every request and the 401 token refresh inside that run read their token
        /// from it, so Cancel has an effect only during a download.
        /// </summary>
        private static CancellationTokenSource Cts;
        /// <summary>
        /// A multicast delegate: each RegisterCallBack adds a handler and RemoveCallBack takes one
        /// away, so registering twice fires the handler twice.
        /// </summary>
        private static OnLiveSegmentChanged LiveSegmentChangedCallback;

        public static void RegisterCallBack(OnLiveSegmentChanged c)
        {
            LiveSegmentChangedCallback += c;
        }

        public static void RemoveCallBack(OnLiveSegmentChanged c)
        {
            LiveSegmentChangedCallback -= c;
        }

        public static void Cancel()
        {
            Logger.D($"Cancel,{nameof(LiveSegmentManager)}");
            // When no download is running Cts is null, and the call only logs.
            if (Cts != null) {
                Cts.Cancel();
            }
        }

        public static async Task<bool> DownloadAndTransmit()
        {
            Logger.D("[S]DownloadAndTransmit");
            // The semaphore is shared with cycle-computer sync, so a download never overlaps other
            // work that holds it. After ConfigureAwait(false) the rest may run on a pool thread.
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new CancellationTokenSource();
            try {
                var res = await DownloadInternal();
                if (res == DOWNLOAD_RESULT.CHANGED) {
                    // Handlers run only for CHANGED. NOT_CHANGED and FAILURE leave listeners
                    // unnotified.
                    LiveSegmentChangedCallback.Invoke();
                }
            } catch (Exception ex) {
                Logger.W(ex.ToString());
            }
            // Cts is cleared before the release, so the next holder of the semaphore creates its
            // own source.
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();
            try {
                // Transmission runs outside the semaphore and also after a failed or cancelled
                // download, sending whatever files are already on disk.
                await SyncCycleComputer.LiveSegmentTransmitToCycleComputer();
            } catch (Exception ex) {
                Logger.W(ex.ToString());
            }
            Logger.D("[E]DownloadAndTransmit");

            // Always true, so the result does not tell callers whether anything was downloaded.
            return true;
        }

        /// <summary>
        /// Same sequence as DownloadAndTransmit but without the transmit step.
        /// </summary>
        public static async Task<bool> Download()
        {
            Logger.D("[S]Download");

            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
            Cts = new CancellationTokenSource();
            try {
                var res = await DownloadInternal();
                if (res == DOWNLOAD_RESULT.CHANGED) {
                    LiveSegmentChangedCallback.Invoke();
                }
            } catch (Exception ex) {
                Logger.W(ex.ToString());
            }
            Cts = null;
            SyncCycleComputer.SemaphoreForBLE.Release();

            Logger.D("[E]Download");

            return true;
        }

        /// <summary>
        /// Pages through the starred list 30 IDs at a time until a page comes back empty. For 45
        /// starred segments, page 1 returns 30, page 2 returns 15 and page 3 returns 0, which stops
        /// the loop, and the file then holds 45 lines. On a 401 it refreshes the token once and
        /// starts again from page 1 with doNotRefreshToken set, so a second 401 returns FAILURE.
        /// </summary>
        private static async Task<RESULT_CODE> DownloadStarredSegmentList(bool doNotRefreshToken = false)
        {
            var serviceProviderAccessor = App.GetServiceProviderAccessor();
            var account = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                return RESULT_CODE.NO_ACCESS_TOKEN;
            }
            var accessToken = account.AccessToken;

            var segmentIds = new List<long>();
            var page = 1;
            while (true) {
                var urlStravaStarred = URL_STRAVA_STARRED + "?page=" + page + "&per_page=30";
                var headers = MyHttpClient.DefaultRequestHeaders;
                // The headers live on the shared client, so they are cleared before the bearer
                // token is added to avoid stacking a second authorization value.
                headers.Clear();
                headers.Add("authorization", "Bearer " + accessToken);
                var response = await MyHttpClient.GetAsync(urlStravaStarred, Cts.Token);
                if (response.StatusCode != HttpStatusCode.OK) {
                    Logger.E("response code ng:" + response.StatusCode + ":" + urlStravaStarred);
                    if (!doNotRefreshToken && response.StatusCode == HttpStatusCode.Unauthorized) {
                        if (await StravaUtility.TokenRefresh(Cts)) {
                            // The retry rereads the account, picks up the refreshed token and
                            // drops any IDs gathered from earlier pages.
                            return await DownloadStarredSegmentList(true);
                        }
                    }
                    return RESULT_CODE.FAILURE;
                }

                var responseString = await response.Content.ReadAsStringAsync();
                JArray jsonRoot = null;
                try {
                    jsonRoot = JArray.Parse(responseString);
                } catch {
                    Logger.W("json parse failure:" + responseString);
                    return RESULT_CODE.FAILURE;
                }
                Logger.D("array count=" + jsonRoot.Count);
                // An empty array marks the end of the list and is the only way out of the loop
                // besides an error return.
                if (jsonRoot.Count == 0) {
                    Logger.D("get starredList:complete");
                    break;
                }
                foreach (var s in jsonRoot) {
                    // A non-object element makes this cast throw. The exception leaves this method
                    // and is caught in Download or DownloadAndTransmit.
                    var jo = (JObject)s;
                    if (!jo.ContainsKey("id")) {
                        Logger.W("illegal json data #1:" + urlStravaStarred + ":" + responseString);
                        return RESULT_CODE.FAILURE;
                    }
                    var sid = (JValue)jo["id"];
                    if (sid.Type != JTokenType.Integer) {
                        Logger.W("illegal json data #2:" + urlStravaStarred + ":" + responseString);
                        return RESULT_CODE.FAILURE;
                    }
                    var id = (long)sid.Value;
                    segmentIds.Add(id);
                    Logger.D("segmentId:" + id);
                }
                page++;
            }

            // IDs are written one per line with a trailing newline, so 12 and 34 give "12\n34\n".
            // No starred segments gives an empty file, which DeleteAll treats as holding nothing.
            var starredText = "";
            foreach (var id in segmentIds) {
                starredText += id + "\n";
            }
            var starredTextFilePath = SyncCycleComputer.StarredTextFilePath();
            // Reached only when every page parsed, so any error return leaves the previous list
            // file as it was.
            File.WriteAllText(starredTextFilePath, starredText);

            Logger.D("saved:" + starredTextFilePath);

            return RESULT_CODE.SUCCESS;
        }

        /// <summary>
        /// Removes every subdirectory (one per segment) but leaves files lying directly in the
        /// directory. It stops and returns FAILURE at the first directory it cannot delete.
        /// </summary>
        private static RESULT_CODE CleanupLiveSegmentDirectory()
        {
            var liveSegmentDir = DeviceAppPath.GetLiveSegmentDirectory();

            var dirArray = Directory.GetDirectories(liveSegmentDir);

            foreach (var d in dirArray) {
                if (!DeviceAppPath.DeleteDirectory(d)) {
                    Logger.E("directory delete failure:" + liveSegmentDir);
                    return RESULT_CODE.FAILURE;
                }
            }
            return RESULT_CODE.SUCCESS;
        }

        /// <summary>
        /// Returns true when the starred list had content before it was emptied. DownloadInternal
        /// uses this to report CHANGED. The cleanup result is not checked.
        /// </summary>
        public static bool DeleteAll()
        {
            Logger.D($"DeleteAll");
            bool res = File.ReadAllText(SyncCycleComputer.StarredTextFilePath()) != "";
            File.WriteAllText(SyncCycleComputer.StarredTextFilePath(), "");
            CleanupLiveSegmentDirectory();
            return res;
        }

        /// <summary>
        /// The checks run in order: network, account, live-segment setting, token refresh,
        /// subscription, starred list. Each early exit returns without downloading segments, and
        /// the last three exits also clear the stored data.
        /// </summary>
        private static async Task<DOWNLOAD_RESULT> DownloadInternal()
        {
            var deviceAppConfigAccessor = App.GetDeviceAppConfigAccessor();
            if (!deviceAppConfigAccessor.CanDownload()) {
                Logger.D("invalid network");
                return DOWNLOAD_RESULT.FAILURE;
            }

            var serviceProviderAccessor = App.GetServiceProviderAccessor();
            var account = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            if (account == null || string.IsNullOrEmpty(account.AccessToken)) {
                //not authorized by user or error
                DeleteAll();
                return DOWNLOAD_RESULT.FAILURE;
            }

            var cyclecomputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // With no current cycle computer the setting check is skipped and the download goes
            // ahead.
            if (cyclecomputer != null) {
                var setting = cyclecomputer.CreateStravaConfig();
                if (!setting.Value.LiveSegment) {
                    //by user setting
                    return DeleteAll() ? DOWNLOAD_RESULT.CHANGED : DOWNLOAD_RESULT.NOT_CHANGED;
                }
            }

            // Uses its own token source rather than Cts, so Cancel does not stop it, and its
            // result is ignored. DownloadStarredSegmentList still handles a 401 on its own.
            await StravaUtility.TokenRefresh(new CancellationTokenSource());

            // Free accounts get no live segments. Their stored list and directories are cleared,
            // and CHANGED is reported only if a list existed.
            var paymentType = await StravaUtility.CheckPayment(Cts, false);
            if (paymentType == StravaUtility.StravaPaymentType.StravaPaymentTypeFree) {
                return DeleteAll() ? DOWNLOAD_RESULT.CHANGED : DOWNLOAD_RESULT.NOT_CHANGED;
            }

            var result = await DownloadStarredSegmentList();
            if (result != RESULT_CODE.SUCCESS) {
                Logger.D("downloadStarredSegmentList failure:" + result);
                return DOWNLOAD_RESULT.FAILURE;
            }

            // Reads back the file just written rather than an in-memory list. ReadAllLines drops
            // the final trailing newline, so "12\n34\n" gives two IDs.
            var starredList = File.ReadAllLines(SyncCycleComputer.StarredTextFilePath());

            var liveSegmentDir = DeviceAppPath.GetLiveSegmentDirectory();
            var registeredSegmentIdDirs = Directory.GetDirectories(liveSegmentDir);
            foreach (var registeredSeg in registeredSegmentIdDirs) {
                // A directory is kept when its path contains any starred ID as a substring. With
                // 123 starred, ".../123" stays and so does ".../1234". An empty list deletes every
                // directory.
                if (!starredList.Any((segmentId) => registeredSeg.Contains(segmentId))) {
                    Directory.Delete(registeredSeg, true);
                }
            }
            if (starredList == null) {
                starredList = new string[] { };
            }
            Logger.D("starred count=" + starredList.Length);

            // Every DownloadJson call starts before any is awaited, so the segments download
            // concurrently. The awaits below only collect results in order. A task that throws
            // ends the collection at its await and passes the exception to the caller.
            IList<Task<DOWNLOAD_RESULT>> tasks = new List<Task<DOWNLOAD_RESULT>>();
            foreach (var starredSegmentId in starredList) {
                var task = DownloadJson(starredSegmentId);
                tasks.Add(task);
            }
            var tastResults = new List<DOWNLOAD_RESULT>();
            foreach (var task in tasks) {
                tastResults.Add(await task);
            }
            Logger.D("task completed");

            // One CHANGED segment is enough. FAILURE results count the same as NOT_CHANGED.
            if (tastResults.Any(res => res == DOWNLOAD_RESULT.CHANGED)) {
                return DOWNLOAD_RESULT.CHANGED;
            } else {
                return DOWNLOAD_RESULT.NOT_CHANGED;
            }
        }

        /// <summary>
        /// Makes up to three requests: leaderboard, segment detail and live. The live request and
        /// all file writes are skipped when both the first leaderboard start_date and the PR
        /// elapsed time match the stored files. Any non-OK status, unparsable body or missing key
        /// returns FAILURE before anything is written, and the three files are written only when
        /// all three responses passed.
        /// </summary>
        private static async Task<DOWNLOAD_RESULT> DownloadJson(String segmentId)
        {
            Logger.D("start:" + segmentId);
            var serviceProviderAccessor = App.GetServiceProviderAccessor();
            var account = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            var accessToken = account.AccessToken;

            JObject segmentJson = null;
            JObject leaderboardJson = null;
            JObject liveJson = null;

            var liveSegmentDir = DeviceAppPath.GetLiveSegmentDirectory();
            // The segment's directory is named by its ID. The JSON file paths come from
            // SyncCycleComputer helpers keyed by the same ID.
            var thisSegmentDir = liveSegmentDir + "/" + segmentId;

            var sameLeaderboard = false;
            var sameSegment = false;
            var dataProvider = DataProviderAccessor.GetCacheDataProvider();
            var rider = dataProvider.GetSyvoTorRider();
            // The leaderboard is filtered by the rider's gender. It is "M" unless a rider exists
            // and is female.
            var gender = "M";
            if ((rider != null) && rider.Gender == GENDER.FEMALE) {
                gender = "F";
            }

            //cheeck leaderboard
            var urlStravaLeaderBoard = URL_STRAVA_LEADERBOARD + segmentId + "/leaderboard?page=1&per_page=5&gender=" + gender;
            // Asks for only the top five entries of page 1, which is enough to compare the first
            // entry's start_date.
            var request = new HttpRequestMessage(HttpMethod.Get, urlStravaLeaderBoard);
            request.Headers.Add("authorization", "Bearer " + accessToken);
            var response = await MyHttpClient.SendAsync(request, Cts.Token);
            if (response.StatusCode != HttpStatusCode.OK) {
                Logger.E("response code ng:" + response.StatusCode + ":" + urlStravaLeaderBoard);
                return DOWNLOAD_RESULT.FAILURE;
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var leaderboardJsonRoot = new JObject();
            try {
                leaderboardJsonRoot = JObject.Parse(responseString);
            } catch {
                Logger.W("json parse failure:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }
            // A body without effort_count is treated as malformed even when it parsed.
            if (!leaderboardJsonRoot.ContainsKey("effort_count")) {
                Logger.W("illegal json data:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }
            var addGender = new JProperty("gender", new JValue(gender));
            // The stored leaderboard starts with the gender used for the request.
            leaderboardJsonRoot.AddFirst(addGender);
            leaderboardJson = leaderboardJsonRoot;

            var legerBoardPath = SyncCycleComputer.LeaderboardJsonPath(segmentId);
            // Without a stored file sameLeaderboard stays false, so a segment's first download
            // always counts as changed.
            if (File.Exists(legerBoardPath)) {
                // If a stored or new leaderboard has no readable first start_date, for example
                // because its entries are empty, the leaderboard counts as changed and is
                // refreshed.
                var oldStartDate = GetStartDate(File.ReadAllText(legerBoardPath));
                if (oldStartDate == null) {
                    Logger.W("oldStartDate read failure");
                }

                var newStartDate = GetStartDate(responseString);
                if (newStartDate == null) {
                    Logger.W("newStartDate read failure");
                }

                // Both start_date strings must be present and equal. If either one could not be
                // read, the leaderboard counts as changed.
                if (oldStartDate != null && oldStartDate.Equals(newStartDate)) {
                    Logger.D("same start_date:" + segmentId + "-->" + newStartDate);
                    sameLeaderboard = true;
                }
            }

            //check segments 
            urlStravaLeaderBoard = URL_STRAVA_LEADERBOARD + segmentId;
            // The same base URL with only the ID returns the segment detail, which carries
            // activity_type and the athlete's PR stats.
            request = new HttpRequestMessage(HttpMethod.Get, urlStravaLeaderBoard);
            request.Headers.Add("authorization", "Bearer " + accessToken);
            response = await MyHttpClient.SendAsync(request, Cts.Token);
            if (response.StatusCode != HttpStatusCode.OK) {
                Logger.E("response code ng:" + response.StatusCode + ":" + urlStravaLeaderBoard);
                return DOWNLOAD_RESULT.FAILURE;
            }
            responseString = await response.Content.ReadAsStringAsync();
            JObject segmentJsonRoot = null;
            try {
                segmentJsonRoot = JObject.Parse(responseString);
            } catch {
                Logger.W("json parse failure:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }
            if (!segmentJsonRoot.ContainsKey("id") ||
                !segmentJsonRoot.ContainsKey("activity_type")) {
                Logger.W("illegal json data:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }

            // If activity_type is an object or array, this cast throws, and the exception leaves
            // DownloadJson through the task awaited in DownloadInternal.
            var typeValue = (JValue)segmentJsonRoot["activity_type"];
            if (typeValue.Type != JTokenType.String) {
                Logger.W("illegal json data:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }

            var type = typeValue.ToString();
            //ride以外は対象外
            if (!type.Equals("Ride")) {
                Logger.W("not covered activity type:" + segmentId + ":" + type);
                return DOWNLOAD_RESULT.FAILURE;
            }
            //pr_elapsed_timeはNullをありえるので最後に書いておく
            segmentJson = segmentJsonRoot;

            var segmentPath = SyncCycleComputer.SegmentJsonPath(segmentId);
            if (File.Exists(segmentPath)) {
                var oldpr = GetPrElapsedTime(File.ReadAllText(segmentPath));
                // A missing or null PR counts as 0. Two null PRs therefore match, while an old
                // null and a new 95 compare as 0 and 95 and count as changed.
                var oldElapsedTime = oldpr == null ? 0 : (long)oldpr;

                var newpr = GetPrElapsedTime(responseString);
                var newElapsedTime = newpr == null ? 0 : (long)newpr;

                if (oldElapsedTime == newElapsedTime) {
                    Logger.D("same pr_elapsed_time:" + segmentId + "-->" + oldElapsedTime + ":" + newElapsedTime);
                    sameSegment = true;
                }
            }

            // Both parts must match to skip the update. A newer first leaderboard entry with an
            // unchanged PR still refreshes all three files.
            if (sameLeaderboard & sameSegment) {
                Logger.D("not update:" + segmentId);
                return DOWNLOAD_RESULT.NOT_CHANGED;
            }

            // Live data is fetched only when the leaderboard or PR changed, and it is written
            // together with the other two.
            urlStravaLeaderBoard = URL_STRAVA_LIVE + segmentId;
            request = new HttpRequestMessage(HttpMethod.Get, urlStravaLeaderBoard);
            request.Headers.Add("authorization", "Bearer " + accessToken);
            response = await MyHttpClient.SendAsync(request, Cts.Token);
            if (response.StatusCode != HttpStatusCode.OK) {
                Logger.E("response code ng:" + response.StatusCode + ":" + urlStravaLeaderBoard);
                return DOWNLOAD_RESULT.FAILURE;
            }
            responseString = await response.Content.ReadAsStringAsync();
            JObject liveJsonRoot = null;
            try {
                liveJsonRoot = JObject.Parse(responseString);
            } catch {
                Logger.W("json parse failure:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }
            // The live response is checked for the key "segmentId", spelled in a different style
            // from the "id" key used in the other two responses.
            if (!liveJsonRoot.ContainsKey("segmentId")) {
                Logger.W("illegal json data:" + urlStravaLeaderBoard + ":" + responseString);
                return DOWNLOAD_RESULT.FAILURE;
            }
            liveJson = liveJsonRoot;

            if ((segmentJson == null) || (leaderboardJson == null) || (liveJson == null)) {
                return DOWNLOAD_RESULT.FAILURE;
            }

            // The directory is created only after all three responses passed, so a failed segment
            // leaves no new directory behind.
            if (!DeviceAppPath.SafeCreateDirectory(thisSegmentDir)) {
                Logger.W("create directory failure:" + thisSegmentDir);
                return DOWNLOAD_RESULT.FAILURE;
            }

            var legderBoardJsonFilePath = SyncCycleComputer.LeaderboardJsonPath(segmentId);
            var leaderboardJsonData = JsonConvert.SerializeObject(leaderboardJson);
            // The three files are overwritten in place. The next run compares against these
            // leaderboard and segment files.
            File.WriteAllText(legderBoardJsonFilePath, leaderboardJsonData);

            var segmentJsonFilePath = SyncCycleComputer.SegmentJsonPath(segmentId);
            var segmentJsonData = JsonConvert.SerializeObject(segmentJson);
            File.WriteAllText(segmentJsonFilePath, segmentJsonData);

            var liveJsonFilePath = SyncCycleComputer.LiveJsonPath(segmentId);
            var liveJsonData = JsonConvert.SerializeObject(liveJson);
            File.WriteAllText(liveJsonFilePath, liveJsonData);
            Logger.D("compete:" + segmentId);

            return DOWNLOAD_RESULT.CHANGED;
        }

        /// <summary>
        /// Returns the first leaderboard entry's start_date as a string. It returns null when the
        /// text does not parse, entries is missing or empty, or the first entry lacks start_date.
        /// The result is compared only as a string, never as a date.
        /// </summary>
        private static string GetStartDate(String leaderboardJson)
        {
            JObject leaderboardJsonRoot = null;
            try {
                leaderboardJsonRoot = JObject.Parse(leaderboardJson);
            } catch {
                Logger.W("json parse failure:" + leaderboardJson);
                return null;
            }
            if (!leaderboardJsonRoot.ContainsKey("entries")) {
                Logger.W("not found entries array" + leaderboardJson);
                return null;
            }
            var entryrArray = JArray.FromObject(leaderboardJsonRoot["entries"]);
            if (entryrArray.Count == 0) {
                Logger.W("entries count is 0" + leaderboardJson);
                return null;
            }
            // The first entry in the returned order, which is the top of page 1 as requested in
            // DownloadJson.
            var entry = entryrArray.First.ToObject<JObject>();
            if (!entry.ContainsKey("start_date")) {
                Logger.W("start_date not found:" + leaderboardJson);
                return null;
            }
            return ((JValue)entry["start_date"]).ToString();
        }

        /// <summary>
        /// Reads athlete_segment_stats.pr_elapsed_time. It returns null when the text does not
        /// parse, when either key is missing, when the value is JSON null or when it is not an
        /// integer. DownloadJson turns null into 0 before comparing.
        /// </summary>
        private static long? GetPrElapsedTime(String segmentJson)
        {
            JObject jsonRoot = null;
            try {
                jsonRoot = JObject.Parse(segmentJson);
            } catch {
                Logger.W("json parse failure:" + segmentJson);
                return null;
            }
            if (!jsonRoot.ContainsKey("athlete_segment_stats")) {
                Logger.W("not found athlete_segment_stats" + segmentJson);
                return null;
            }
            var entry = JObject.FromObject(jsonRoot["athlete_segment_stats"]);
            if (!entry.ContainsKey("pr_elapsed_time")) {
                Logger.W("pr_elapsed_time not found:" + segmentJson);
                return null;
            }
            var value = (JValue)entry["pr_elapsed_time"];
            // A null PR is expected for segments the athlete has not completed, so it returns null
            // without logging a warning.
            if (value.Type == JTokenType.Null) {
                return null;
            } else if (value.Type != JTokenType.Integer) {
                Logger.W("illegal json data" + segmentJson);
                return null;
            }
            return (long)value.Value;
        }

    }
}
