/*
 * Copies local data to the current cycle computer over BLE: live segments, courses, training files
 * and the A-GPS file. Each public transmit method resets the shared CancelFlag, except the A-GPS
 * one, and holds SemaphoreForBLE around its work. The matching Internal method compares local
 * files with the list the device reports, uploads new or changed items, then removes device files
 * that are no longer wanted locally. syncAll runs the four kinds in a fixed order, one after
 * another.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Common;

using Xamarin.Forms;
using DeviceApp.Model.Strava;
using DeviceApp.Model.TrainingPeaks;
using CacheDataProvider;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.ServiceProvider;
using System.Threading.Tasks;
using DeviceApp.Resource;
using DeviceApp.Model.AGPS;

namespace DeviceApp.Model {
	class SyncCycleComputer {
		/// <summary>
		/// Interval in seconds: 604800 = 7 × 24 × 3600, compared with the seconds value computed in
		/// AGpsTransmitToCycleComputer.
		/// </summary>
		private const int AGPS_INTERVAL = 604800;		//interval of A-GPS file send

		/// <summary>
		/// Every public transmit method waits on this before talking to the device and releases it
		/// after its try/catch; the Internal methods never take it themselves and run under the
		/// caller's hold.
		/// </summary>
		public static SemaphoreSlim SemaphoreForBLE = new SemaphoreSlim(1, 1);		// BLEの同期処理は、一度にひとつのみ実行

		/// <summary>
		/// Checked between items in the course, live segment, training and removal loops. The three
		/// Live/Course/Training wrappers clear it on entry, so a Cancel made before one of them
		/// starts does not carry over. The A-GPS path never reads it.
		/// </summary>
		public static bool CancelFlag = false;
		public static void Cancel() {
			Logger.D("Cancel");
			CancelFlag = true;
		}

		/// <summary>
		/// Name of the file in the training directory whose lines are the training ids to keep on
		/// the device; RemoveTraining deletes device training files whose id is not listed.
		/// </summary>
		public static string TP_LIST_FILE_NAME = "tp_list.txt";
		/// <summary>
		/// While this file exists in a training directory, a training already on the device is
		/// uploaded again; it is deleted after a successful upload.
		/// </summary>
		public static string UPDATE_MARK_FILE_NAME = "update_mark.txt";

		/// <summary>
		/// Skipped along with the update mark when picking the training file out of a training
		/// directory.
		/// </summary>
		public static string LAST_MODIFIED_FILE_NAME = "last_modified_date.txt";

		/// <summary>
		/// Starts the sequence without awaiting it, so this returns as soon as the first await
		/// yields and the result of syncAllInternal is not observed.
		/// </summary>
		public static void syncAll() {
			syncAllInternal();
		}
		// @NOTE return: this output is have no meaning of this class
		private static async Task<bool> syncAllInternal() {
			// Each step is awaited before the next, so the four steps take the semaphore in turn;
			// a false result from one does not stop the ones after it.
			await LiveSegmentTransmitToCycleComputer();
			await CourseTransmitToCycleComputer();
			await TrainingTransmitToCycleComputer();

			await AGpsTransmitToCycleComputer();
			return true;
		}

		public static async Task<bool> AGpsTransmitToCycleComputer()
		{
			CycleComputer.CycleComputer cyCom = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (cyCom == null) {
				Logger.I("none CycleComputer object");
				return false;
			}
			string bleId = cyCom.BleID;

			// When the A-GPS config does not validate, stored A-GPS information is removed and
			// nothing is sent.
			if (cyCom.CreateAGPSConfig().Value.Validation == false) {
				Logger.D("none use setting, A-GPS");
				AGPSAccessor.RemoveAGPSInformation();
                return false;
            }
			string fullPath = DeviceAppPath.AGpsFileFullPath();
			if (File.Exists(fullPath) == false) {
				Logger.D("file not found:" + fullPath);
				return false;
			}
			FileInfo fi = new FileInfo(fullPath);
			Logger.D("A-GPS file size:" + fi.Length);

			Logger.D("[S]AGpsTransmitToCycleComputer");
			bool result = true;

			// The semaphore is taken only after the local checks, so the early returns above need
			// no release.
			await SemaphoreForBLE.WaitAsync().ConfigureAwait(false);

			string debugMsg = string.Empty;

			try {
				// The last transfer time is compared with DateTime.UtcNow, so it is handled as
				// UTC; it is converted to local time only for the message text.
				DateTime transferDateTime = await cyCom.CreateAGPSTransferDateTimeConfig().GetTranserDateTime();
				// timestamp diff
				long lTickDiff = transferDateTime.Ticks;
				DateTime utcNow = DateTime.UtcNow;
				long tickDiff = utcNow.Ticks - lTickDiff;
				// Ticks are 100 ns, so ×100 gives ns and /1e9 gives whole seconds, truncated at
				// each division. Example: a transfer 8 days ago is 6,912,000,000,000 ticks →
				// 691,200,000,000,000 ns → 691,200 s, which is ≥ 604,800, so the file is sent.
				tickDiff = tickDiff * 100 / 1000 / 1000 / 1000;

				// A difference of exactly 604800 seconds sends the file; anything smaller,
				// including a negative difference from a later stored time, skips it.
				if (tickDiff >= AGPS_INTERVAL)
				{
					DebugModeUtility.WriteDLog("A-GPS file upload start. (TimeStampDiff：" + tickDiff + "s)");
					ERROR_CODE ercd = await CycleComputerAccessor.GetBLEAccessor().AGPSFileUploadAsync(bleId, fullPath);
					if (ercd != ERROR_CODE.NO_ERROR) {
						DebugModeUtility.WriteWLog("A-GPS file upload failure. errorCode：" + ercd);
						result = false;
						debugMsg = string.Format("CA600へAGPSファイルを送信しましたが、失敗しました（Error:{0}）", ercd);
                    } else {
						DebugModeUtility.WriteDLog("A-GPS file upload complete");
						debugMsg = "CA600へAGPSファイルを送信しました";
					}
				} else {
					DebugModeUtility.WriteDLog("A-GPS file upload skipped. (TimeStampDiff：" + tickDiff + "s)");
					debugMsg = "前回の送信日から１週間以内であるため、CA600へAGPSファイルを送信しません\n前回送信日：" + transferDateTime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
				}
			}
			catch (Exception e)
			{
				result = false;
				DebugModeUtility.WriteELog(e.Message);
				debugMsg = string.Format("AGPSファイル送信時に例外が発生しました\n{0}", e);
			}

			// Runs on both the normal and the exception path, because the catch swallows every
			// exception.
			SemaphoreForBLE.Release();
			// debugMsg is set on every path through the try/catch, so with debug enabled each run
			// that got past the file check shows one alert. It is posted to the main thread
			// because after ConfigureAwait(false) this code may run on a pool thread.
			if (App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().EnableDebug && debugMsg != string.Empty) {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                    await Application.Current.MainPage.DisplayAlert(string.Empty, debugMsg, AppResources.OK);
                });
            }

			Logger.D("[E]AGpsTransmitToCycleComputer");
			return result;
		}

		/// <summary>
		/// Same pattern as the course and training wrappers: clear CancelFlag, hold the semaphore,
		/// run the Internal method, turn any exception into false, release.
		/// </summary>
		public static async Task<bool> LiveSegmentTransmitToCycleComputer() {
			Logger.D("[S]LiveSegmentTransmitToCycleComputer");
			CancelFlag = false;

			bool result = true;
			await SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
			try {
				result = await LiveSegmentTransmitToCycleComputerInternal();

				if (result == false) {
					DebugModeUtility.WriteWLog("LiveSegment file upload failure");
				}
			} catch (Exception e) {
				result = false;
				DebugModeUtility.WriteELog(e.Message);
			}
			SemaphoreForBLE.Release();
			Logger.D("[E]LiveSegmentTransmitToCycleComputer");
			return result;
		}

		public static async Task<bool> CourseTransmitToCycleComputer() {
			Logger.D("[S]CourseTransmitToCycleComputer");
			CancelFlag = false;

			bool result = true;
			await SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
			try {
				result = await CourseTransmitToCycleComputerInternal();
				if (result == false) {
					DebugModeUtility.WriteWLog("Course file upload failure");
				}
			} catch (Exception e) {
				result = false;
				DebugModeUtility.WriteELog(e.Message);
			}
			SemaphoreForBLE.Release();
			Logger.D("[E]CourseTransmitToCycleComputer");
			return result;
		}

		public static async Task<bool> TrainingTransmitToCycleComputer() {
			Logger.D("[S]TrainingTransmitToCycleComputer");
			CancelFlag = false;

			bool result = true;
			await SemaphoreForBLE.WaitAsync().ConfigureAwait(false);
			try {
				result = await TrainingTransmitToCycleComputerInternal();
				if (result == false) {
					DebugModeUtility.WriteWLog("Training file upload failure");
				}
			} catch (Exception e) {
				result = false;
				DebugModeUtility.WriteELog(e.Message);
			}
			SemaphoreForBLE.Release();
			Logger.D("[E]TrainingTransmitToCycleComputer");
			return result;
		}

		/// <summary>
		/// Each live segment directory holds segment.json, leaderboard.json and live.json; their
		/// SHA1 values are compared with the digest the device reports for that segment.
		/// </summary>
		public static string SegmentJsonPath(string segmentId) {
			return DeviceAppPath.GetLiveSegmentDirectory() +"/"+segmentId+"/segment.json";
		}
		public static string LeaderboardJsonPath(string segmentId) {
			return DeviceAppPath.GetLiveSegmentDirectory() + "/"+segmentId + "/leaderboard.json";
		}
		public static string LiveJsonPath(string segmentId) {
			return DeviceAppPath.GetLiveSegmentDirectory() + "/"+segmentId + "/live.json";
		}
		/// <summary>
		/// starred.txt lists the segment ids to keep; registered segments missing from it are
		/// removed from the device.
		/// </summary>
		public static string StarredTextFilePath() {
			return DeviceAppPath.GetLiveSegmentDirectory() + "/starred.txt";
		}
		public static string TrainingPeaksTrainingListFilePath() {
			return DeviceAppPath.GetTrainingDirectory() + "/"+TP_LIST_FILE_NAME;
		}

		/// <summary>
		/// Cleans the local course list, uploads courses the device lacks or that changed, then
		/// deletes device courses with sync-style names that are not in the local list. It returns
		/// false only when the device or its file list is unavailable; cancellation, upload errors
		/// and delete errors still give true.
		/// </summary>
		private static async Task<bool> CourseTransmitToCycleComputerInternal() {
			CycleComputer.CycleComputer cyCom = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (cyCom == null) {
				Logger.I("none CycleComputer object");
				return false;
			}

			// A course whose source service has no access token is deleted from the local list in
			// the loop below.
			bool stravaEnable = true;
			CooporationServiceAccount stravaAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);
			if (stravaAccount == null || string.IsNullOrEmpty(stravaAccount.AccessToken)) {
				stravaEnable = false;
			}
			bool rwGpsEnable = true;
			CooporationServiceAccount rwGpsAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.RIDE_WITH_GPS);
			if (rwGpsAccount == null || string.IsNullOrEmpty(rwGpsAccount.AccessToken)) {
				rwGpsEnable = false;
			}
			// Route courses count as enabled only when both the RIDE_WITH_GPS account has a token and the
			// Route config switch is on.
			var spAccess = App.GetServiceProviderAccessor().GetConfig();
			if (spAccess.Route == false) {
				rwGpsEnable = false;
			}

			string bleId = cyCom.BleID;

			// ------------------------------------------------
			// Get Before Registered List
			// ------------------------------------------------
			IList<BLE.CycleComputer.Data.ListedFileData> beforeList;
			try {
				// The device's course list is read once and serves both the skip decision and the
				// deletion pass.
				beforeList = await CycleComputerAccessor.GetBLEAccessor().GetFileListAsync(bleId, CacheDataProvider.FILE_TYPE.COURSE_FILE);
			} catch (Exception e) {
				Logger.W("GetFileListAsync(COURSE_FILE) failure:" + e);
				return false;
			}
			if (beforeList == null) {
				Logger.W("GetFileListAsync(COURSE_FILE) is null");
				return false;
			}

			// ------------------------------------------------
			// Course Transfer Main Process
			// ------------------------------------------------
			var courseListDb = CycleComputer.Config.Map.Course.GetCourseList();
			bool isOutputLog = true;
			foreach (CycleComputer.Config.Map.Course course in courseListDb) {
				if (CancelFlag == true) {
					break;	// @NOTE canceled
				}

				// ------------------------------------------------
				// Organization
				// ------------------------------------------------
				if (course.Sourse == CacheDataProvider.COURSE_SOURCE.STRAVA && stravaEnable == false) {
					Logger.I("delete:" + course.FileName);
					CycleComputer.Config.Map.Course.DeleteCourse(course);
					continue;
				}
				if (course.Sourse == CacheDataProvider.COURSE_SOURCE.RIDE_WITH_GPS && rwGpsEnable == false) {
					Logger.I("delete:" + course.FileName);
					CycleComputer.Config.Map.Course.DeleteCourse(course);
					continue;
				}
				if (File.Exists(course.FilePath) == false) {
					Logger.W("file not found:" + course.FilePath);
					CycleComputer.Config.Map.Course.DeleteCourse(course);
					continue;
				}

				// ------------------------------------------------
				// Registered or not Decision
				// ------------------------------------------------
				bool skipFlag = false;
				foreach (BLE.CycleComputer.Data.ListedFileData l in beforeList) {
					// A course is skipped only when the device already has its file name and
					// ChangedFlag is 0; a changed course is uploaded again even though the name is
					// present. The loop does not stop at the first match.
					if (course.FileName.Equals(l.FileName) && course.ChangedFlag == 0) {
						Logger.D("skip:"+course.FileName);
						skipFlag = true;
					}
				}
				if (skipFlag == true) {
					continue;
				}
				// The start and complete log lines are written only when at least one upload was
				// attempted.
				if (isOutputLog == true) {
					isOutputLog = false;
					DebugModeUtility.WriteDLog("Course file upload start", true);
				}

				// ------------------------------------------------
				// File Transfer
				// ------------------------------------------------
				try {
					// ChangedFlag is cleared only on NO_ERROR; on another code or an exception it
					// stays set, so the next sync tries again.
					ERROR_CODE ercd = await CycleComputerAccessor.GetBLEAccessor().CourseFileUploadAsync(bleId, course.FilePath);
					DebugModeUtility.WriteDLog("course upload:" + course.FileName + ":" + ercd);
					if (ercd == ERROR_CODE.NO_ERROR) {
						course.ClearChangedFlag();
					}
				} catch (Exception e) {
					DebugModeUtility.WriteELog("course upload failure:" + course.FileName + ":" + e);
					continue;
				}
			}

			// ------------------------------------------------
			// Deleting Course
			// ------------------------------------------------
			foreach (BLE.CycleComputer.Data.ListedFileData beforeFile in beforeList)
			{
				// ------------------------------------------------
				// Cancel
				// ------------------------------------------------
				if (CancelFlag == true) {
					break;	// @NOTE cancelled
				}

				// ------------------------------------------------
				// Filename Check
				// ------------------------------------------------
				string cc600FileName = beforeFile.FileName;
				// Only device files that IsSyncFileName accepts can be deleted; other courses on
				// the device are left alone.
				if (CycleComputer.Config.Map.Course.IsSyncFileName(cc600FileName) == false) {
					continue;
				}

				// ------------------------------------------------
				// Exsit Check
				// ------------------------------------------------
				bool isExsit = false;
				// Matches against courseListDb as read before the upload loop.
				foreach (CycleComputer.Config.Map.Course course in courseListDb)
				{
					if (course.FileName.Equals(cc600FileName))
					{
						isExsit = true;
						break;
					}
				}
				if (isExsit)
				{
					continue;
				}

				// ------------------------------------------------
				// Delete Course
				// ------------------------------------------------
				DebugModeUtility.WriteDLog("delete:" + cc600FileName);
				// A failed delete is only logged; the pass goes on with the next file.
				bool delRet = await CycleComputerAccessor.GetBLEAccessor().RemoveFileAsync(bleId, CacheDataProvider.FILE_TYPE.COURSE_FILE, cc600FileName);
				if (delRet == false)
				{
					Logger.W("delete failure:" + cc600FileName);
				}
			}

			if (isOutputLog == false) {
				DebugModeUtility.WriteDLog("Course file upload complete", true);
			}
			return true;
		}

		private static async Task<bool> LiveSegmentTransmitToCycleComputerInternal() {
			// ------------------------------------------------
			// Check
			// ------------------------------------------------
			CycleComputer.CycleComputer CyCom = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (CyCom == null) {
				Logger.I("none CycleComputer object");
				return false;
			}

			// ------------------------------------------------
			// Get Device Register Live Segment List
			// ------------------------------------------------
			Hashtable ca600Registered = await GetCa600RegisteredLiveSegmentList();
			if (ca600Registered == null) {
				Logger.D("GetCa600RegisteredList failure");
				return false;
			}

			// ------------------------------------------------
			// Is Enable Live Segment
			// ------------------------------------------------
			bool liveSegEnable = true;
			CooporationServiceAccount stravaAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);
			if (stravaAccount == null || string.IsNullOrEmpty(stravaAccount.AccessToken)) {
				liveSegEnable = false;
			}
			// Live segments count as enabled only with a STRAVA token and the LiveSegment config
			// switch on; otherwise LiveSegmentManager.DeleteAll runs before the directory scan.
			if (CyCom.CreateStravaConfig().Value.LiveSegment == false) {
				liveSegEnable = false;
			}
			if (liveSegEnable == false) {
				LiveSegmentManager.DeleteAll();
			}

			// ------------------------------------------------
			// Live Segment Upload Process
			// ------------------------------------------------
			string[] paths = Directory.GetDirectories(DeviceAppPath.GetLiveSegmentDirectory());
			bool isOutputLog = true;
			foreach (string path in paths) {
				if (CancelFlag == true) {
					Logger.D("Canceled");
					return false;
				}

				// The id is the last '/'-separated part of the path, e.g. ".../123" gives "123".
				string[] dirName = path.Split(new char[] { '/' });
				string segmentId = dirName[dirName.Length - 1];
				Logger.D("processing:" + segmentId);

				// ------------------------------------------------
				// Registered or not Decision
				// ------------------------------------------------
				bool isUploadTarget = true;
				if (ca600Registered.ContainsKey(segmentId)) {
					string digestString = (string)ca600Registered[segmentId];		//Digest
					string[] keyValue = digestString.Split(new char[] { '/' });
					// The device digest has the form "segmentSha1/leaderboardSha1/liveSha1"; the
					// three parts are compared with hashes of the local JSON files.
					if (keyValue.Length == 3) {
						string segmentDigest = keyValue[0];
						string leaderboardDigest = keyValue[1];
						string liveDigest = keyValue[2];

						// JSON file SHA1は、オリジナルを使用したほうが良さそう
						string segmentJsonDigest = Common.Utility.FileSha1(SegmentJsonPath(segmentId));
						string leaderboardJsonDigest = Common.Utility.FileSha1(LeaderboardJsonPath(segmentId));
						string liveJsonDigest = Common.Utility.FileSha1(LiveJsonPath(segmentId));
						// Upload is skipped only when all three hashes match; if even one differs
						// the whole segment directory is sent again.
						if (segmentDigest.Equals(segmentJsonDigest)
							&& leaderboardDigest.Equals(leaderboardJsonDigest)
							&& liveDigest.Equals(liveJsonDigest)) {
							Logger.D("skip:" + segmentId);
							isUploadTarget = false;
						} else {
							Logger.D("update:" + segmentId);
						}
					} else {
						Logger.W("illegal format:" + digestString);
						// A digest without exactly three parts is not uploaded, but its id stays
						// in the table, so the removal step still treats it as registered.
						isUploadTarget = false;
					}
				} else {
					Logger.D("new:" + segmentId);
				}

				// ------------------------------------------------
				// File Transfer
				// ------------------------------------------------
				if (isUploadTarget) {
					if (isOutputLog == true) {
						isOutputLog = false;
						DebugModeUtility.WriteDLog("LiveSegment file upload start", true);
					}
					string bleId = CyCom.BleID;
					try {
						string targetDir = DeviceAppPath.GetLiveSegmentDirectory() + "/" + segmentId;
						// The result code is only logged; no local state records a failure, so a
						// failed segment shows up as a hash mismatch or a new id on the next run.
						ERROR_CODE ercd = await CycleComputerAccessor.GetBLEAccessor().LiveSegmentDirectoryUploadAsync(bleId, targetDir);
						DebugModeUtility.WriteDLog("segment upload:" + segmentId + ":" + ercd);
					} catch (Exception e) {
						DebugModeUtility.WriteELog("segment upload failure:"+e);
					}
				}
			}

			// ------------------------------------------------
			// Get New Liste
			// ------------------------------------------------
			string[] newList = new string[0];
			string newListFilePath = StarredTextFilePath();
			if (File.Exists(newListFilePath)) {
				newList = File.ReadAllLines(newListFilePath);
				if (newList == null) {
					newList = new string[0];
				}
			}
			Logger.D("starred count=" + newList.Length);

			// ------------------------------------------------
			// Deleting Segment
			// ------------------------------------------------
			await RemoveNotStarSegment(newList, ca600Registered);
			if (isOutputLog == false) {
				DebugModeUtility.WriteWLog("LiveSegment file upload complete", true);
			}
			return true;
		}

		/// <summary>
		/// Returns null when the device or its list is unavailable, which the caller keeps apart
		/// from an empty table (nothing registered).
		/// </summary>
		private static async Task<Hashtable> GetCa600RegisteredLiveSegmentList() {
			// ------------------------------------------------
			// Get Before Registered List
			// ------------------------------------------------
			Hashtable ca600Registered = new Hashtable();
			CycleComputer.CycleComputer cycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (cycleComputer == null) {
				Logger.E("not found, CycleComputer Object");
				return null;
			}
			string bleId = cycleComputer.BleID;

			IList<BLE.CycleComputer.Data.ListedFileData> registeredList = new List<BLE.CycleComputer.Data.ListedFileData>();
			try {
				registeredList = await CycleComputerAccessor.GetBLEAccessor().GetFileListAsync(bleId, CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE);
			} catch (Exception e) {
				Logger.W("GetFileListAsync(LIVE_SEGMENT_FILE) failure:" + e);
				return null;
			}
			if (registeredList == null) {
				Logger.W("GetFileListAsync(LIVE_SEGMENT_FILE) is null");
				return null;
			}
			foreach (BLE.CycleComputer.Data.ListedFileData registeredfile in registeredList) {
				string fileName = registeredfile.FileName;
				// Device names have the form "id=digest", e.g. "123=aa/bb/cc" gives key "123" and
				// value "aa/bb/cc"; a name with no '=' or more than one is skipped, and a repeated
				// id keeps the last value.
				string[] ele = fileName.Split('=');
				if (ele.Length != 2) {
					Logger.W("illegal format:" + fileName);
					continue;
				}
				string segId = ele[0];
				string digest = ele[1];
				Logger.D("CA600 Registered:" + segId + "="+digest);
				ca600Registered[segId] = digest;
			}
			return ca600Registered;
		}

		private static async Task<bool> RemoveNotStarSegment(string[] segmentIds, Hashtable ca600Registered) {
			CycleComputer.CycleComputer cycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (cycleComputer == null) {
				Logger.W("not found CycleComputer object");
				return false;
			}
			string bleId = cycleComputer.BleID;

			// Used as a set of starred ids; only the keys matter, the "*" value is never read.
			Hashtable newSegumentIds = new Hashtable();
			foreach (string id in segmentIds) {
				newSegumentIds[id] = "*";
			}
			// ------------------------------------------------
			// Deleting Segment 
			// ------------------------------------------------
			foreach (string ca600RegisteredSegmentId in ca600Registered.Keys)
			{
				if (CancelFlag == true)
				{
					Logger.D("Canceled");
					return false;
				}
				// Deletion is requested by segment id, not by the full "id=digest" file name.
				if (newSegumentIds.ContainsKey(ca600RegisteredSegmentId) == false)
				{
					Logger.D("delete:" + ca600RegisteredSegmentId);
					bool del = await CycleComputerAccessor.GetBLEAccessor().RemoveFileAsync(bleId, CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE, ca600RegisteredSegmentId);
					if (del == false)
					{
						Logger.W("delete failure:" + ca600RegisteredSegmentId);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Picks one training file per training directory, uploads new or marked ones in descending
		/// workout-day order, then removes device training files whose id is not in the training
		/// list file. Like the course path, it returns false only for a missing device, an
		/// unreadable device list or cancellation during the scan.
		/// </summary>
		static async Task<bool> TrainingTransmitToCycleComputerInternal() {
			// ------------------------------------------------
			// Check
			// ------------------------------------------------
			CycleComputer.CycleComputer CyCom = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (CyCom == null) {
				Logger.I("none CycleComputer object");
				return false;
			}

			// ------------------------------------------------
			// Is Enable Workout Menu
			// ------------------------------------------------
			// If disable, delete all training menu
			bool workoutEnable = true;
			CooporationServiceAccount trainingPeasksAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.TRAINING_PEAKS);
			if (trainingPeasksAccount == null || string.IsNullOrEmpty(trainingPeasksAccount.AccessToken)) {
				workoutEnable = false;
			}
			if (CyCom.CreateTrainingPeaksConfig().Value.TrainingMenu == false) {
				workoutEnable = false;
			}
			// Workouts need a TRAINING_PEAKS token and the TrainingMenu switch; otherwise
			// TPeaksTrainingManager.DeleteAll runs before the scan.
			if (workoutEnable == false) {
				TPeaksTrainingManager.DeleteAll();
			}

			string bleId = CyCom.BleID;

			// ------------------------------------------------
			// Get Before Registered List
			// ------------------------------------------------
			IList<BLE.CycleComputer.Data.ListedFileData> registeredList = new List<BLE.CycleComputer.Data.ListedFileData>();
			try {
				// Read once before uploads and used again by RemoveTraining at the end.
				registeredList = await CycleComputerAccessor.GetBLEAccessor().GetFileListAsync(bleId, CacheDataProvider.FILE_TYPE.TRAINING_FILE);
			} catch (Exception e) {
				Logger.W("GetFileListAsync(TRAINING_FILE) failure:" + e);
				return false;
			}
			if (registeredList == null) {
				Logger.W("GetFileListAsync(TRAINING_FILE) is null:");
				return false;
			}

			// ------------------------------------------------
			// Get Training File List
			// ------------------------------------------------
			List<UploadTraining> uploadTarget = new List<UploadTraining>();
			string[] paths = Directory.GetDirectories(DeviceAppPath.GetTrainingDirectory());
			foreach (string path in paths) {
				if (CancelFlag == true) {
					Logger.D("Canceled");
					return false;
				}
				string[] dirName = path.Split(new char[] { '/' });
				string trainingId = dirName[dirName.Length - 1];
				Logger.D("processing:" + trainingId);

				// ------------------------------------------------
				// Search Training File
				// ------------------------------------------------
				bool isExistsFile = false;
				string iPath = null;
				string fullpath = null;
				// The first file that is not one of the two marker files is taken as the training
				// file; the order of Directory.GetFiles is not specified, so each directory should
				// hold only one such file.
				string[] files = Directory.GetFiles(path); 
				foreach (string file in files) {
					string[] subdir = file.Split(new char[] { '/' });
					string basename = subdir[subdir.Length - 1];

					if (basename.Equals(UPDATE_MARK_FILE_NAME) || basename.Equals(LAST_MODIFIED_FILE_NAME)) {
						continue;
					}
					iPath = basename;
					fullpath = file;
					isExistsFile = true;
					break;
				}

				// ------------------------------------------------
				// Error Check
				// ------------------------------------------------
				if (isExistsFile == false) {
					// A directory that is empty or holds only marker files is deleted and skipped.
					Logger.W("illegal directory:" + path);
					DeviceAppPath.DeleteDirectory(path);
					continue;
				}

				// ------------------------------------------------
				// Registered or not Decision
				// ------------------------------------------------

				// Whether it is a registered file
				bool beforeExist = false;
				foreach (BLE.CycleComputer.Data.ListedFileData f in registeredList) {
					if (f.FileName.Equals(iPath)) {
						beforeExist = true;
						break;
					}
				}

				// Whether files have been updated
				bool isUploadTarget = true;
				// Not on the device → upload; on the device with an update mark → upload; on the
				// device without one → skip.
				if (beforeExist) {
					string uMark = path + "/" + UPDATE_MARK_FILE_NAME;
					if (File.Exists(uMark) == false) {
						Logger.D("skip:" + iPath);
						isUploadTarget = false;
					} else {
						Logger.D("update:" + iPath);
					}
				} else {
					Logger.D("new:" + iPath);
				}

				// ------------------------------------------------
				// Add Upload Target List
				// ------------------------------------------------
				if (isUploadTarget) {
					UploadTraining target = new UploadTraining();
					target.Directory = path;
					target.TrainingFileFullpath = fullpath;
					// The workout day comes from the file name and drives both the sort and the
					// pause between days.
					target.WorkoutDay = TPeaksUtility.GetWorkoutDay(iPath);
					uploadTarget.Add(target);
				}
			}

			// ------------------------------------------------
			// Sort
			// ------------------------------------------------
			uploadTarget.Sort((UploadTraining a, UploadTraining b) => {
				int ret = String.CompareOrdinal(b.WorkoutDay, a.WorkoutDay);
				if(ret != 0){
					return ret;
				}
				return String.CompareOrdinal(b.TrainingFileFullpath, a.TrainingFileFullpath);
			});

			// ------------------------------------------------
			// File transfer
			// ------------------------------------------------
			if (uploadTarget.Count != 0) {
				DebugModeUtility.WriteDLog("Training file upload start", true);
			}
			// Holds the workout day of the last upload that returned without an exception; null
			// before the first upload.
			string workoutDay = null;
			foreach (UploadTraining target in uploadTarget) {
				try {
					// Pauses 1300 ms only when the day changes from the previous upload, never
					// before the first; for days X, X, Y there is one pause, before Y.
					if (workoutDay != null && !workoutDay.Equals(target.WorkoutDay)) {
						Logger.D("delaying:" + workoutDay + "->" + target.WorkoutDay);
						await Task.Delay(1300);
					}

					ERROR_CODE ercd = await CycleComputerAccessor.GetBLEAccessor().TrainingFileUploadAsync(bleId, target.TrainingFileFullpath);
					DebugModeUtility.WriteDLog("training upload:" + target.TrainingFileFullpath + ":" + ercd);
					workoutDay = target.WorkoutDay;
					if (ercd == ERROR_CODE.NO_ERROR) {
						// Removing the update mark after NO_ERROR makes the next sync skip this
						// file while it stays on the device.
						string uMark = target.Directory + "/" + UPDATE_MARK_FILE_NAME;
						try {
							File.Delete(uMark);
						} catch (Exception) {
							Logger.W("delete failure:" + uMark);
						}
					}

				} catch (Exception e) {
					DebugModeUtility.WriteELog("training upload failure:"+e);
					continue;
				}
			}

			// ------------------------------------------------
			// Get New Liste
			// ------------------------------------------------
			string[] newList = new string[0];
			// A missing list file means an empty list, so every recognised training file on the
			// device is removed.
			string newListFilePath = TrainingPeaksTrainingListFilePath();
			if (File.Exists(newListFilePath)) {
				newList = File.ReadAllLines(newListFilePath);
				if (newList == null) {
					newList = new string[0];
				}
			}
			Logger.D("newTrainingFiles count=" + newList.Length);

			// ------------------------------------------------
			// Remove not exist day
			// ------------------------------------------------
			await RemoveTraining(newList, registeredList);
			if (uploadTarget.Count != 0) {
				DebugModeUtility.WriteDLog("Training file upload complete", true);
			}
			return true;
		}

		/// <summary>
		/// Deletes each device training file that TPeaksUtility recognises and whose id is not in
		/// trainingIdList; other device files are left alone. Cancellation stops the pass and
		/// returns false.
		/// </summary>
		private static async Task<bool> RemoveTraining(string[] trainingIdList, IList<BLE.CycleComputer.Data.ListedFileData> ca600Registered) {
			CycleComputer.CycleComputer cycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			if (cycleComputer == null) {
				Logger.W("not found CycleComputer object");
				return false;
			}
			string bleId = cycleComputer.BleID;

			foreach (BLE.CycleComputer.Data.ListedFileData ca600File in ca600Registered) {
				if (CancelFlag == true) {
					Logger.D("Canceled");
					return false;
				}
				if (TPeaksUtility.IsTPeaksTrainingFile(ca600File.FileName)) {
					string trainingId = TPeaksUtility.GetTrainingId(ca600File.FileName);
					bool found = false;
					// A linear scan without early exit; any matching entry keeps the file.
					foreach (string tId in trainingIdList) {
						if (tId.Equals(trainingId)) {
							found = true;
						}
					}
					if (found == false) {
						Logger.D("delete:" + ca600File.FileName);

						// A failed delete is only logged, and the next device file is checked.
						bool del = await CycleComputerAccessor.GetBLEAccessor().RemoveFileAsync(bleId, CacheDataProvider.FILE_TYPE.TRAINING_FILE, ca600File.FileName);
						if (del == false) {
							Logger.W("delete failure:" + ca600File.FileName);
						}
					}
				}
			}
			return true;
		}

	}
}
