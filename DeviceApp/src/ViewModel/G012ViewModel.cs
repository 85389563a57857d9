/*
 * Shows, for courses, live segments and training menus, how many locally saved items are also on
 * the current cycle computer, as a "matched/saved" count with a status word. Local names come from
 * the file system or the course list. Device names come from the BLE accessor's file list for each
 * file type, cut down to those saved locally. Counts are recomputed on appearing, on connection
 * changes, every 30 seconds while connected, and when a download manager reports completion. The
 * matched lists are kept and handed to the detail pages on tap, and OnAppearing and OnDisappearing
 * must be paired so events and callbacks are added and removed once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Timers;
using System.Threading.Tasks;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.Strava;
using DeviceApp.Model.RideWithGps;
using DeviceApp.Model.TrainingPeaks;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.Resource;

namespace DeviceApp.ViewModel
{
    public class G012ViewModel : NotifyPropertyChangedBase
	{
        /// <summary>
        /// Each of the three detail strings notifies only when its text really changes, so a
        /// periodic refresh with the same counts raises no property change.
        /// </summary>
        private string courseDetails;
		public string CourseDetails
		{
			get { return courseDetails; }
			set
			{
				if(courseDetails != value)
				{
					courseDetails = value;
					OnPropertyChanged(nameof(CourseDetails));
				}
			}
		}
		public ICommand CourseCommand { get; }

		private string liveSegmentDetails;
		public string LiveSegmentDetails
		{
			get { return liveSegmentDetails; }
			set
			{
				if(liveSegmentDetails != value)
				{
					liveSegmentDetails = value;
					OnPropertyChanged(nameof(LiveSegmentDetails));
				}
			}
		}
		public ICommand LiveSegmentCommand { get; }

		private string trainingMenuDetails;
		public string TrainingMenuDetails
		{
			get { return trainingMenuDetails; }
			set
			{
				if(trainingMenuDetails != value)
				{
					trainingMenuDetails = value;
					OnPropertyChanged(nameof(TrainingMenuDetails));
				}
			}
		}
		public ICommand TrainingMenuCommand { get; }

		private readonly INavigation Navigation;
		private readonly CycleComputerAccessor CycleComputerAccessor = App.GetCycleComputerAccessor();
		/// <summary>
		/// This is the device whose connection event is subscribed; it can be null, and every use
		/// checks for that before reading its status.
		/// </summary>
		private CycleComputer CurrentCycom;

		/// <summary>
		/// Null means no periodic refresh is running; it is only created and torn down under the
		/// lock in StartTimer and StopTimer.
		/// </summary>
		private Timer UpdateTimer;

		/// <summary>
		/// These hold the locally saved names found on the device at the last successful fetch;
		/// they stay null until then and keep their previous value when the device is disconnected
		/// or the fetch throws.
		/// </summary>
		private IReadOnlyList<string> uploadedCourseFileNameList; 
		private IReadOnlyList<string> uploadedSegmentIdList; 
		private IReadOnlyList<string> uploadedTrainingFileNameList;

		public G012ViewModel(INavigation navigation)
		{
			Navigation = navigation;
			// The device is read here but its event is only subscribed in OnAppearing, which
			// re-reads it.
			CurrentCycom = CycleComputerAccessor.GetCurrentCycleComputer();

			ResetDetails();

			CourseCommand = new Command(async () => await OnTappedCourse());
			LiveSegmentCommand = new Command (async () => await OnTappedSegment());
			TrainingMenuCommand = new Command(async () => await OnTappedTraining());
		}

		public async void OnAppearing()
		{
			// The old device is remembered so its handler is removed before subscribing the
			// current one; otherwise a device change between visits would leave a handler on the
			// old device.
			var tmpCycom = CurrentCycom;
			CurrentCycom = CycleComputerAccessor.GetCurrentCycleComputer();

			if(tmpCycom != null) tmpCycom.ChangeConnectionStateEvent -= OnChangeConnectionState;
			if(CurrentCycom != null) CurrentCycom.ChangeConnectionStateEvent += OnChangeConnectionState;

			// StartTimer does nothing unless connected, so a disconnected device gets only this
			// refresh until a connection event arrives.
			StartTimer();
			await RefreshDetails();

			// Each download callback recomputes only its own file type, and both course managers
			// share the course handler.
			CourseManager.RegistCallBack(OnCompleteDLCourse);
			RWGpsCourseManager.RegistCallBack(OnCompleteDLCourse);
			LiveSegmentManager.RegisterCallBack(OnCompleteDLLiveSegment);
			TPeaksTrainingManager.RegisterCallBack(OnCompleteDLTrainingMenu);
		}

		public void OnDisappearing()
		{
			if(CurrentCycom != null) CurrentCycom.ChangeConnectionStateEvent -= OnChangeConnectionState;
			StopTimer();
			// Texts go back to dashes so stale counts are not shown on the next visit before the
			// refresh finishes.
			ResetDetails();

			CourseManager.RemoveCallBack(OnCompleteDLCourse);
			RWGpsCourseManager.RemoveCallBack(OnCompleteDLCourse);
			LiveSegmentManager.RemoveCallBack(OnCompleteDLLiveSegment);
			TPeaksTrainingManager.RemoveCallBack(OnCompleteDLTrainingMenu);
		}

		private async void OnChangeConnectionState(object sender, CycleComputerEventArgs e)
		{
			// Dashes are shown first so old counts are not displayed while the awaited refresh
			// talks to the device.
			ResetDetails();
			if(e.Cycom.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
			{
				StartTimer();
			}
			else
			{
				StopTimer();
			}
			await RefreshDetails();
		}

		/// <summary>
		/// These callbacks do not check isRefreshing, so they can run alongside a full refresh and
		/// write the same property.
		/// </summary>
		private async void OnCompleteDLCourse()
		{
			var courseList = GetSavedCourseFileNameList();
			CourseDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.COURSE_FILE, courseList);
		}

		private async void OnCompleteDLLiveSegment()
		{
			var liveSegmentList = GetSavedSegmentIdList();
			LiveSegmentDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE, liveSegmentList);
		}

		private async void OnCompleteDLTrainingMenu()
		{
			var trainingList = GetSavedTrainingMenuFileNameList();
			TrainingMenuDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.TRAINING_FILE, trainingList);
		}

		private void StartTimer()
		{
			lock(this)
			{
				// The null check plus lock keeps at most one timer alive, even if connection
				// events and OnAppearing both call this.
				if(UpdateTimer == null && CurrentCycom != null && CurrentCycom.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
				{
					// Interval is in milliseconds: 30 * 1000 = 30 seconds, repeating until
					// StopTimer.
					UpdateTimer = new Timer(30 * 1000);
					UpdateTimer.Elapsed += OnElapsedTimer;
					UpdateTimer.Start();
				}
			}
		}
		private void StopTimer()
		{
			lock(this)
			{
				if(UpdateTimer != null)
				{
					UpdateTimer.Stop();
					UpdateTimer.Elapsed -= OnElapsedTimer;
					UpdateTimer.Dispose();
					// Clearing the field lets a later StartTimer build a fresh timer.
					UpdateTimer = null;
				}
			}
		}
		/// <summary>
		/// System.Timers raises Elapsed on a pool thread, so this refresh and the property changes
		/// it causes are moved to the UI thread.
		/// </summary>
		private void OnElapsedTimer(object sender, ElapsedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(async () => await RefreshDetails());
		}


		/// <summary>
		/// Stops overlapping full refreshes from the timer, appearing and connection events; a call
		/// made while one is running is dropped rather than queued.
		/// </summary>
		private bool isRefreshing;

		private async Task RefreshDetails()
		{
			if(isRefreshing) return;
			isRefreshing = true;

			Logger.D("G012 Refresh Details");

			// The three types are queried one after another, each awaiting its own device file
			// list.
			var courseList = GetSavedCourseFileNameList();
			CourseDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.COURSE_FILE, courseList);

			var liveSegmentList = GetSavedSegmentIdList();
			LiveSegmentDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE, liveSegmentList);

			var trainingList = GetSavedTrainingMenuFileNameList();
			TrainingMenuDetails = await GenerateDetailsString(CacheDataProvider.FILE_TYPE.TRAINING_FILE, trainingList);

			isRefreshing = false;
		}

		private void ResetDetails()
		{
			// DashDash is the placeholder for all three texts until real counts are known.
			CourseDetails = LiveSegmentDetails = TrainingMenuDetails = AppResources.DashDash;
		}


		private async Task OnTappedCourse()
		{
			// Passes the matched list from the last successful refresh, which may be null.
			await NavigationU.SafePushAsync(Navigation, new G009CoursePage(uploadedCourseFileNameList));
		}

		private async Task OnTappedSegment()
		{
			await NavigationU.SafePushAsync(Navigation, new G014(uploadedSegmentIdList));
		}

		private async Task OnTappedTraining()
		{
			await NavigationU.SafePushAsync(Navigation, new G013(uploadedTrainingFileNameList));
		}

		private List<string> GetSavedTrainingMenuFileNameList()
		{
			var fileNameList = new List<string>();

			// Each subdirectory of the training directory holds one menu; the first file whose
			// extension is exactly ".fit" gives its name, and directories without one are skipped.
			var directories = Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetTrainingDirectory());
			foreach(var dirPath in directories)
			{
				var fitFile = Directory.GetFiles(dirPath).FirstOrDefault((file) => Path.GetExtension(file) == ".fit");
				if(!string.IsNullOrEmpty(fitFile))
				{
					fileNameList.Add(Path.GetFileName(fitFile));
				}
			}

			return fileNameList;
		}

		private List<string> GetSavedSegmentIdList()
		{
			// Live segments are identified by their directory names, which are matched against
			// device names.
			return Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetLiveSegmentDirectory())
				.Select((dirPath) => Path.GetFileName(dirPath)).ToList();
		}

		private List<string> GetSavedCourseFileNameList()
		{
			return Course.GetCourseList().Select((course) => course.FileName).ToList();
		}

		private async Task<string> GenerateDetailsString(CacheDataProvider.FILE_TYPE fileType, List<string> savedFileNameList)
		{
			// No saved items gives a "0" count with dashes, whatever the connection state, and
			// skips the device query.
			if(savedFileNameList.Count == 0)
			{
				return string.Format(AppResources.C033Number, "0") + "　" + AppResources.DashDash;
			}

			if(CurrentCycom == null || CurrentCycom.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
			{
				// Disconnected shows dashes over the saved count, e.g. 3 saved gives "--/3" inside
				// the C033Number format.
				return string.Format(AppResources.C033Number, string.Format("{0}/{1}", AppResources.DashDash, savedFileNameList.Count)) + "　" + AppResources.DashDash;
			}

			var uploadedInfoList = new List<string>();
			try
			{
				// Any exception from the device query, such as a dropped link, falls to the same
				// "--/saved" text below.
				uploadedInfoList = (await CycleComputerAccessor.GetBLEAccessor().GetFileListAsync(CurrentCycom.BleID, fileType)).Select(info => info.FileName).ToList();
			}
			catch(Exception e)
			{
				Logger.LogException(e);
				return string.Format(AppResources.C033Number, string.Format("{0}/{1}", AppResources.DashDash, savedFileNameList.Count)) + "　" + AppResources.DashDash;
			}

			// ライブセグメントは表示修正が必要
			if(fileType == CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE)
			{
				// Device segment names carry extra text after '='; only the part before it is kept
				// so it matches a local directory name, e.g. "12345=abc" becomes "12345".
				uploadedInfoList = uploadedInfoList.Select(fileName => fileName.Split('=')[0]).ToList();
			}

			// cycomから取得した中から、ローカルにあるものをフィルター
			uploadedInfoList = uploadedInfoList.Where(name => savedFileNameList.Contains(name)).ToList();

			// マッピング用に保存
			switch(fileType)
			{
				case CacheDataProvider.FILE_TYPE.COURSE_FILE:
					uploadedCourseFileNameList = uploadedInfoList;
					break;
				case CacheDataProvider.FILE_TYPE.LIVE_SEGMENT_FILE:
					uploadedSegmentIdList = uploadedInfoList;
					break;
				case CacheDataProvider.FILE_TYPE.TRAINING_FILE:
					uploadedTrainingFileNameList = uploadedInfoList;
					break;
			}

			// Example: 3 saved and 2 found on the device gives "2/3" with Transferring, and 3
			// found gives "3/3" with Transferred.
			var detailsStatus = (savedFileNameList.Count == uploadedInfoList.Count) ? AppResources.Transferred : AppResources.Transferring;
			return string.Format(AppResources.C033Number, string.Format("{0}/{1}", uploadedInfoList.Count, savedFileNameList.Count)) + "　" + detailsStatus;
		}
	}
}
