/*
 * Keeps a local copy of the TrainingPeaks workouts for the next few days in step with the server,
 * then hands them to the cycle computer. Download and DownloadAndTransmit take
 * SyncCycleComputer.SemaphoreForBLE for the whole of DownloadInternal, so the download runs one at
 * a time with other holders of that semaphore; DownloadAndTransmit releases it before starting the
 * transfer. DownloadInternal checks network permission, the stored account and the device's
 * training menu setting, fetches the list through GetTrainingList, writes the ID list file and
 * prunes directories whose IDs left the list. DownloadTrainingFile then fetches changed FIT files.
 * The static Cts and the shared HttpClient's default headers are state used by all these calls,
 * and Cancel has an effect only while Cts is set.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.ServiceProvider;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceApp.Model.TrainingPeaks
{
    internal class TPeaksTrainingManager
    {

        /// <summary>
        /// Filled into the {1} slot of URL_TPEAKS_WOD_LIST next to today's date in GetTrainingList.
        /// </summary>
        private const int NumberOfDays = 3;
        /// <summary>
        /// Expression-bodied, so the server URL is read again on each access; {0} takes a
        /// yyyy-MM-dd date and {1} the day count.
        /// </summary>
        private static string URL_TPEAKS_WOD_LIST =>
            View.OAuthAccountSignIn.Constants.TrainingPeaksApiServerUrl + "v1/workouts/wod/{0}?numberOfDays={1}";
        /// <summary>
        /// {0} takes a workout Id; the response body is saved under a name built by
        /// TPeaksUtility.GenerateFileName, not under a name from the server.
        /// </summary>
        private static string URL_TPEAKS_WORKOUT_FILE =>
            View.OAuthAccountSignIn.Constants.TrainingPeaksApiServerUrl + "v1/workouts/wod/file/{0}/?format=fit";

        /// <summary>
        /// One client for every request in this class; GetTrainingList and DownloadTrainingFile
        /// clear DefaultRequestHeaders and add their own authorization header before each call, so
        /// the bearer header in effect is the one set last.
        /// </summary>
        private static HttpClient MyHttpClient = new HttpClient();

        // 取得動作キャンセル用
        private static CancellationTokenSource Cts;

        /// <summary>
        /// CHANGED means at least one workout file was written, or, with the training menu off,
        /// DeleteAll found directories to delete; only CHANGED makes Download and
        /// DownloadAndTransmit invoke TrainingChangedCallback.
        /// </summary>
        public enum DOWNLOAD_RESULT
        {
            FAILURE = 0,
            CHANGED = 1,
            NOT_CHANGED = 2
        }

        public enum RESULT_CODE
        {
            SUCCESS = 0,
            NO_ACCESS_TOKEN = 1,
            FAILURE = 2
        }

        // アプリケーション向けトレーニング一覧更新イベント (呼ばれる側でUIタスクが発行される)
        public delegate void OnTrainingChanged();

        // アプリケーション向けトレーニング一覧更新コールバック
        private static OnTrainingChanged TrainingChangedCallback;

        /// <summary>
        /// コールバックを登録する
        /// </summary>
        /// <param name="c">コールバック</param>
        public static void RegisterCallBack(OnTrainingChanged c)
        {
            // Delegate combination: registering the same method twice puts it in the invocation
            // list twice, so it runs twice per change.
            TrainingChangedCallback += c;
        }

        /// <summary>
        /// コールバックの登録を解除する
        /// </summary>
        /// <param name="c">コールバック</param>
        public static void RemoveCallBack(OnTrainingChanged c)
        {
            // Removes the last matching entry from the invocation list; removing a callback that
            // was never added leaves the list as it is.
            TrainingChangedCallback -= c;
        }

        /// <summary>
        /// TrainingPeaksからトレーニングファイルをダウンロードして、サイクロコンピュータに転送する
        /// </summary>
        /// <returns>true : 同期動作完了</returns>
        public static async Task<bool> DownloadAndTransmit()
        {
            Logger.D("[S]DownloadAndTransmit");
            // ここで他の動作と逐次動作に切り替える
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);

            // 新規キャンセルポインタ
            Cts = new CancellationTokenSource();

            // Any exception from DownloadInternal, including the one raised when Cancel aborts a
            // request, is logged here, so Cts is still cleared and the semaphore still released
            // below.
            try
            {
                // サーバまたはローカルキャッシュを更新し、変化があれば、画面遷移する
                if (await DownloadInternal() == DOWNLOAD_RESULT.CHANGED)
                {
                    TrainingChangedCallback();
                }
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }
            // Cleared before the release, so a Cancel made after the download part has nothing to
            // cancel.
            Cts = null;

            // ダウンロード完了後、他の動作と並列実行可能にする
            SyncCycleComputer.SemaphoreForBLE.Release();

            // The transfer runs after the semaphore is released; its exceptions are only logged,
            // and the method returns true whatever happened in either step.
            try
            {
                // 端末にトレーニングファイルを送信する
                await SyncCycleComputer.TrainingTransmitToCycleComputer();
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }
            Logger.D("[E]DownloadAndTransmit");
            return true;
        }

        /// <summary>
        /// TrainingPeaksからトレーニングファイルをダウンロードして
        /// ローカルファイルに保存する。
        /// </summary>
        /// <returns>true : ダウンロード処理動作完了</returns>
        public static async Task<bool> Download(bool doNotRefreshToken = false)
        {
            // Same sequence as DownloadAndTransmit without the transfer to the cycle computer, and
            // it also returns true whether or not the download worked.
            Logger.D("[S]Download");
            // ここで他の動作と逐次動作に切り替える
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);

            Cts = new CancellationTokenSource();

            try
            {
                // サーバまたはローカルキャッシュを更新し、変化があれば、画面遷移する
                if (await DownloadInternal() == DOWNLOAD_RESULT.CHANGED)
                {
                    TrainingChangedCallback();
                }
            }
            catch (Exception e)
            {
                Logger.W(e.ToString());
            }
            Cts = null;

            // ダウンロード完了後 他の動作と並列実行可能にする
            SyncCycleComputer.SemaphoreForBLE.Release();
            Logger.D("[E]Download");
            return true;
        }

        /// <summary>
        /// TrainingPeaksからトレーニングファイルを取得する動作をキャンセルする
        /// この処理で例外が発生することなどあり得ないため
        /// 無条件で関数を抜ける。
        /// </summary>
        public static void Cancel()
        {
            Logger.D("Cancel");
            // Cts is set only between a download taking the semaphore and releasing it, so a call
            // at any other time does nothing. Cancelling ends the GetAsync calls that use
            // Cts.Token and the TokenRefresh on a 401; the first TokenRefresh in DownloadInternal
            // uses its own source and is not affected.
            if (Cts != null)
            {
                // nullでない場合はリクエストを実施しているので、キャンセルする。
                Cts.Cancel();
            }
        }

        /// <summary>
        /// TrainingPeaksのトレーニング一覧を削除
        /// </summary>
        /// <returns>true : 削除するものが存在した, false : 削除するものがなかった</returns>
        public static bool DeleteAll()
        {
            Logger.D("DeleteAll");

            bool result = false;

            // Every subdirectory of the training directory counts as a workout; result reports
            // only whether any existed, so an empty directory gives false even when the ID list
            // file is removed.
            string[] directories = System.IO.Directory.GetDirectories(DeviceAppPath.GetTrainingDirectory());
            if (directories.Length != 0) result = true;

            foreach (string directory in directories)
            {
                DeviceAppPath.DeleteDirectory(directory);
            }

            // ローカルに保持している「更新済みトレーニングID」情報を削除
            string localTrainingListFilePath = SyncCycleComputer.TrainingPeaksTrainingListFilePath();
            if (System.IO.File.Exists(localTrainingListFilePath))
            {
                // 同期動作抜けのためファイル存在チェックと、削除をアトミックにできない。
                System.IO.File.Delete(localTrainingListFilePath);
            }

            return result;
        }

        /// <summary>
        /// FAILURE covers no network permission, no token and a list that could not be fetched.
        /// With the training menu off it only deletes local data. Otherwise the ID list file and
        /// the directories are brought in line with the server list before any file is downloaded.
        /// </summary>
        private static async Task<DOWNLOAD_RESULT> DownloadInternal()
        {
            // Wi-Fi/Mobile接続可/不可設定を確認する
            if (!App.GetDeviceAppConfigAccessor().CanDownload())
            {
                Logger.D("invalid network");
                return DOWNLOAD_RESULT.FAILURE; // 無条件にFailureという定義しか今はないので
            }

            // トークン取得
            CooporationServiceAccount account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.TRAINING_PEAKS);
            // A missing account also wipes local workouts, yet the result stays FAILURE even when
            // something was deleted, so no change callback fires.
            if ((account == null) || String.IsNullOrEmpty(account.AccessToken))
            {
                // なかったらトレーニング一覧ファイルを消してネットワーク接続失敗として終了
                DeleteAll();
                return DOWNLOAD_RESULT.FAILURE;
            }

            // ユーザ操作優先:設定で無効にされていたら消して終了
            CycleComputer.CycleComputer currentCycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // With no current cycle computer the setting check is skipped and the download goes
            // ahead.
            if (currentCycleComputer != null)
            {
                var trainingPeaksConfig = currentCycleComputer.CreateTrainingPeaksConfig();
                // With the menu off, CHANGED is reported only when DeleteAll found directories, so
                // the UI is told once and later runs return NOT_CHANGED.
                if (!trainingPeaksConfig.Value.TrainingMenu)
                {
                    if (DeleteAll())
                        return DOWNLOAD_RESULT.CHANGED;
                    else
                        return DOWNLOAD_RESULT.NOT_CHANGED;
                }
            }

            // 先にリフレッシュトークンで取得しておく(サーバ無応答の時などの回避)
            await TPeaksUtility.TokenRefresh(new CancellationTokenSource());

            // トレーニング一覧Json取得
            IList<TrainingInfo> trainingList = await GetTrainingList();
            // Null also comes back when GetTrainingList found no token, in which case it has
            // already called DeleteAll.
            if (trainingList == null)
            {
                // 一覧なし:ネットワーク接続失敗または解析に失敗
                return DOWNLOAD_RESULT.FAILURE;
            }

            // Each Id goes on its own line; for example Ids 101 and 205 give "101\n205\n". The
            // list file is written before any workout file is fetched.
            System.Text.StringBuilder builder = new System.Text.StringBuilder("");

            // IDのみテキストで保存
            foreach (TrainingInfo trainingInfo in trainingList)
            {
                builder.Append(trainingInfo.Id + "\n");
            }
            string localTrainingListFilePath = SyncCycleComputer.TrainingPeaksTrainingListFilePath();
            if (System.IO.File.Exists(localTrainingListFilePath))
            {
                // ファイル存在確認と削除の動作に
                // スキ間が発生しているが、この関数は逐次動作かつ
                // 以下3行の動作は、プログラム実行側の不具合以外で, メモリ資源のみで動作する。
                System.IO.File.Delete(localTrainingListFilePath);
            }
            System.IO.File.WriteAllText(localTrainingListFilePath, builder.ToString());

            Logger.D("saved:" + localTrainingListFilePath);

            // サーバでの一覧から、削除されたトレーニングをストレージから削除
            foreach (string trainingDirectory in System.IO.Directory.GetDirectories(DeviceAppPath.GetTrainingDirectory()))
            {
                // The directory name is the text after the last '/', compared with each Id as a
                // decimal string; a directory named 101 is kept only if Id 101 is in the new list.
                string[] split = trainingDirectory.Split('/');
                string dirname = split[split.Length - 1];
                bool flag = false;
                foreach (TrainingInfo trainingInfo in trainingList)
                {
                    if (dirname.Equals(trainingInfo.Id.ToString()))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    Logger.D("delete:" + trainingDirectory);
                    DeviceAppPath.DeleteDirectory(trainingDirectory);
                }
            }

            // Pruning has already happened, so the result reflects only downloads: a run that only
            // deleted directories returns NOT_CHANGED.
            return await DownloadTrainingFile(trainingList);
        }

        /// <summary>
        /// Returns null on a missing token, a non-OK status, a body that is not a JSON array, or
        /// any entry that lacks one of the four fields or has one of the wrong type; a single bad
        /// entry discards the whole list.
        /// </summary>
        private static async Task<IList<TrainingInfo>> GetTrainingList(bool doNotRefreshToken = false)
        {
            // 認証情報取得
            CooporationServiceAccount account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.TRAINING_PEAKS);
            if ((account == null) || String.IsNullOrEmpty(account.AccessToken))
            {
                // 連携設定されていない => ファイルを削除して正常終了とする
                DeleteAll();
                return null;
            }
            string accessToken = account.AccessToken;

            // ヘッダ情報初期化
            var headers = MyHttpClient.DefaultRequestHeaders;
            // Cleared first because the client and its default headers are shared with
            // DownloadTrainingFile.
            headers.Clear();

            // 認証情報設定
            headers.Add("authorization", "Bearer " + accessToken);

            // URL生成
            var trainingList = new List<TrainingInfo>();
            // Taken from the device's local clock, so the list window starts on the local day.
            DateTime dateTime = DateTime.Now;
            string today = dateTime.ToString("yyyy-MM-dd");
            string url = String.Format(URL_TPEAKS_WOD_LIST, today, NumberOfDays);

            // 取得
            HttpResponseMessage response = await MyHttpClient.GetAsync(url, Cts.Token);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                if (!doNotRefreshToken)
                {
                    // アクセストークンの期限が切れている場合
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // トークンの更新に成功したら再度トークンを取得して
                        // インターフェースをコール。
                        if (await TPeaksUtility.TokenRefresh(Cts))
                        {
                            // The retry passes doNotRefreshToken as true, so a second 401 ends in
                            // null instead of another refresh and another call.
                            return await GetTrainingList(true);
                        }
                    }
                }

                Logger.E("response code ng:" + response.StatusCode.ToString() + ":" + url);
                return null;
            }
            string jsonString = await response.Content.ReadAsStringAsync();

            // 解析
            JArray trainings = null;
            try
            {
                // The body must be a JSON array; an object or text that is not JSON goes to the
                // catch and gives null.
                trainings = JArray.Parse(jsonString);
            }
            catch
            {
                Logger.W("json parse failure:" + jsonString);
                return null;
            }

            // The foreach casts each element to JObject, so an element that is not an object
            // throws, and the caller's catch logs it.
            foreach (JObject training in trainings)
            {
                if (!(training.ContainsKey("Id")
                    && training.ContainsKey("LastModifiedDate")
                    && training.ContainsKey("WorkoutDay")
                    && training.ContainsKey("Title")))
                {
                    Logger.W("not found:(Id | LastModifiedDate | WorkoutDay | Title)");
                    return null;
                }

                JValue id = (JValue)training["Id"];
                JValue lastModified = (JValue)training["LastModifiedDate"];
                JValue workoutDay = (JValue)training["WorkoutDay"];
                JValue title = (JValue)training["Title"];

                // JArray.Parse turns ISO-style date strings into Date tokens by default, so both
                // date fields must arrive in a form Newtonsoft recognizes; a date it leaves as a
                // String token fails this check.
                if (!((id.Type == JTokenType.Integer)
                    && (lastModified.Type == JTokenType.Date)
                    && (workoutDay.Type == JTokenType.Date)
                    && (title.Type == JTokenType.String)))
                {
                    Logger.W("illegal json data:" + jsonString);
                    return null;
                }

                TrainingInfo trainingInfo = new TrainingInfo();
                // Integer tokens box a long, so the value is unboxed as long first and then
                // narrowed to int.
                trainingInfo.Id = (int)((long)id.Value);
                // This text is later compared with the LastModified file written on the previous
                // download; only exact string equality skips a download.
                trainingInfo.LastModifiedDate = lastModified.ToString();

                string dt = ((DateTime)workoutDay.Value).ToString("yyyyMMdd"); // 20180120
                string[] split = dt.Split(' ');
                // The yyyyMMdd format has no space, so Split returns one element and split[0] is
                // the whole formatted date.
                trainingInfo.WorkoutDay = split[0]; // 20180120, as GetWorkoutDay and G013 read it

                trainingInfo.Title = title.ToString();

                trainingList.Add(trainingInfo);
            }

            // 受信分析結果を返して終わり
            Logger.D("training count=" + trainingList.Count);
            return trainingList;
        }

        // トレーニングフォルダ以下のTPeaksトレーニングが最新かどうかをチェック & ダウンロード
        // 対象ディレクトリ例："トレーニングフォルダ/適切に付けられたID/TPEAKS用トレーニングファイル"
        // トレーニングIDは唯一性があるので、対象ディレクトリ以下に他ファイルが混入しないようにチェックを付けた形で全削除を行いながらファイルを取得する。
        private static async Task<DOWNLOAD_RESULT> DownloadTrainingFile(IList<TrainingInfo> trainingList)
        {
            // 認証情報取得
            CooporationServiceAccount account = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.TRAINING_PEAKS);
            if ((account == null) || String.IsNullOrEmpty(account.AccessToken))
            {
                return DOWNLOAD_RESULT.FAILURE;
            }
            string accessToken = account.AccessToken;

            // Starts as NOT_CHANGED and becomes CHANGED once any workout is written; the only
            // FAILURE return is the token check, single-workout failures are logged and skipped,
            // and exceptions propagate to the caller.
            DOWNLOAD_RESULT result = DOWNLOAD_RESULT.NOT_CHANGED;
            string trainingDir = DeviceAppPath.GetTrainingDirectory();
            foreach (TrainingInfo training in trainingList)
            {
                Logger.D("processing:" + training.Id);
                // The directory name is the decimal Id, matching the name check in
                // DownloadInternal's pruning loop.
                string currentTrainingDirectory = trainingDir + "/" + training.Id;

                // ディレクトリ存在チェック&作成
                if (!System.IO.Directory.Exists(currentTrainingDirectory))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(currentTrainingDirectory);
                    }
                    catch (Exception e)
                    {
                        Logger.E("create directory failure:" + currentTrainingDirectory + "--->" + e.ToString());
                        // A directory that cannot be created skips only this workout.
                        continue;
                    }
                }

                // Id.下のファイルのLastModifiedDateファイルの更新日時を見てダウンロードが必要かを判定
                bool needToBeUpdated = true;
                string lastModifiedFile = currentTrainingDirectory + "/" + SyncCycleComputer.LAST_MODIFIED_FILE_NAME;
                // A workout is skipped only when its LastModified file exists and holds exactly
                // the server's LastModifiedDate text; a new directory or any other text forces a
                // download.
                if (System.IO.File.Exists(lastModifiedFile) && System.IO.File.ReadAllText(lastModifiedFile).Equals(training.LastModifiedDate))
                {
                    needToBeUpdated = false;
                    Logger.D("same LastModifiedDate:" + training.Id + ":" + training.LastModifiedDate);
                }

                if (needToBeUpdated)
                {
                    // 認証情報設定
                    var headers = MyHttpClient.DefaultRequestHeaders;
                    headers.Clear();
                    headers.Add("authorization", "Bearer " + accessToken);

                    // ファイル取得
                    string fitDownloadUrl = String.Format(URL_TPEAKS_WORKOUT_FILE, training.Id.ToString());
                    // Uses the shared Cts, so Cancel aborts this file with an exception that
                    // leaves the loop; workouts already written stay updated.
                    HttpResponseMessage fitResponse = await MyHttpClient.GetAsync(fitDownloadUrl, Cts.Token);
                    if (fitResponse.StatusCode != HttpStatusCode.OK)
                    {
                        Logger.E("response code ng:" + fitResponse.StatusCode.ToString() + ":" + fitDownloadUrl);
                        continue;
                    }

                    // 取得したファイル名は"Download.dat"という決め打ちのファイル名になっているので、好きなファイル名に変更する
                    string fileName = TPeaksUtility.GenerateFileName(training.Title, training.WorkoutDay, training.Id.ToString());
                    string trainingFileFullPath = currentTrainingDirectory + "/" + fileName;

                    byte[] bytes = await fitResponse.Content.ReadAsByteArrayAsync();
                    // The body is read in full before anything is deleted, so a failed read leaves
                    // the old files in place. Every existing file, including the update mark and
                    // the LastModified file, is then deleted, and the new file, the update mark
                    // and LastModified are written in that order. An interruption after the delete
                    // leaves no LastModified file, so the next run downloads again.
                    Logger.D(fileName + " length:" + bytes.Length);

                    // ここまでのファイルシーケンスで網羅できていないファイルをここで全て削除する
                    foreach (string file in System.IO.Directory.GetFiles(currentTrainingDirectory))
                    {
                        Logger.D("delete old file:" + file);
                        System.IO.File.Delete(file);
                    }
                    // 正常系として正常な実行が支障なく行われた場合、作業ディレクトリには
                    // ダウンロード結果ファイルのみが残ることになる。

                    // トレーニングファイルをディレクトリに配置
                    System.IO.File.WriteAllBytes(trainingFileFullPath, bytes);


                    // gpx/fitファイル配置ディレクトリ内に
                    // 作業全体の完了フラグをおき、BLE側タスク完了
                    System.IO.File.WriteAllText(currentTrainingDirectory + "/" + SyncCycleComputer.UPDATE_MARK_FILE_NAME, "*");

                    // 更新終わったのでLastModifiedを保存
                    System.IO.File.WriteAllText(lastModifiedFile, training.LastModifiedDate);

                    // フラグを上げて
                    result = DOWNLOAD_RESULT.CHANGED;
                }
            }
            return result;
        }
    }
}
