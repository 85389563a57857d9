/*
 * Lists the live segments saved locally, one per numerically named directory that holds a file
 * whose path contains "segment". That file is read as JSON for the name, distance and average
 * grade. A segment is marked uploaded when its directory name is in the id list passed in. The
 * constructor opens a popup that pops the page when there are no segment directories, starts a
 * download, and builds the list. A callback registered in OnAppearing rebuilds the list when the
 * download completes.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json.Linq;

using DeviceApp.Common;
using DeviceApp.Model.Strava;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;

namespace DeviceApp.ViewModel
{
	internal class G014ViewModel : NotifyPropertyChangedBase
	{
		private List<SegmentInfo> liveSegmentInfoList;
		public List<SegmentInfo> LiveSegmentInfoList
		{
			get { return liveSegmentInfoList; }
			set
			{
				liveSegmentInfoList = value;
				OnPropertyChanged(nameof(LiveSegmentInfoList));
			}
		}

		public string Header => AppResources.G014Supplement + "\n" + AppResources.TransferredMarkDescription;

		public class SegmentInfo
		{
			private long segmentId;
			public string LiveSegmentInfoString
			{
				// "* " marks a segment already on the device, two spaces otherwise, followed by
				// the name and the numeric id in parentheses.
				get => string.Format("{0}{1} ({2})", isUploaded ? "* " : "  ", segmentName, segmentId);
			}

			private string segmentName;
			private string distance;
			private string averageGrade;
			public string LiveSegmentDetailsString
			{
				// Example: a distance of 1234.5 and a grade of "3.2" read "1.23km / 3.2%".
				get => string.Format("{0} / {1}%", distance, averageGrade);
			}

			private bool isUploaded;						

			public SegmentInfo(long id, string name, double dist, string aveGrade, bool isUp)
			{
				segmentId = id;
				segmentName = name;
				distance = ConvertDistance(dist);
				averageGrade = aveGrade;
				isUploaded = isUp;
			}

			private string ConvertDistance(double dist)
			{
				// Under 1000 the value stays in meters, rounded to two places, e.g. 850.456
				// becomes "850.46m"; from 1000 up it becomes kilometers, e.g. 1234.5 becomes
				// "1.23km". Midpoints round away from zero.
				if(dist / 1000 < 1.0)
				{
					return Math.Round(dist, 2, MidpointRounding.AwayFromZero).ToString() + "m";
				}

				return Math.Round(dist / 1000, 2, MidpointRounding.AwayFromZero).ToString() + "km";
			}
		}

		private readonly IReadOnlyList<string> UploadedSegmentIdList;

		public G014ViewModel(INavigation navigation, IReadOnlyList<string> uploadedIdList)
		{
			var directories = Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetLiveSegmentDirectory());
			if(directories.Length == 0)
			{
				PopupUtility.PushAndRemovePage(AppResources.G014Popup, async () => await NavigationU.SafePopAsync(navigation, typeof(G014)));
			}

			// G014に遷移時に一度ダウンロードを行う
			LiveSegmentManager.Download();
			UploadedSegmentIdList = uploadedIdList;
			LiveSegmentInfoList = GetSavedLiveSegmentInfo(this.UploadedSegmentIdList);
		}

		public void OnAppearing()
		{
			LiveSegmentManager.RegisterCallBack(OnCompleteDLSegment);
		}

		public void OnDisappearing()
		{
			LiveSegmentManager.RemoveCallBack(OnCompleteDLSegment);
		}

		private void OnCompleteDLSegment()
		{
			LiveSegmentInfoList = GetSavedLiveSegmentInfo(UploadedSegmentIdList);
		}

		private List<SegmentInfo> GetSavedLiveSegmentInfo(IReadOnlyList<string> uploadedIdList)
		{
			var infos = new List<SegmentInfo>();
			var directories = Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetLiveSegmentDirectory());
			foreach(var dirPath in directories)
			{
				var dirName = Path.GetFileName(dirPath);
				var segmentFile = Directory.GetFiles(dirPath).FirstOrDefault((file) => file.Contains("segment"));
				// Directories with a non-numeric name, or with no matching file, are left out.
				if(!string.IsNullOrEmpty(segmentFile) && long.TryParse(dirName, out var idNum))
				{
					// ライブセグメント情報を画面表示用データに変換
					JObject json = JObject.Parse(File.ReadAllText(segmentFile));
					// アップロード済みはマークを付けて表示用のListを作る
					infos.Add(new SegmentInfo(idNum, json["name"].ToString(), double.Parse(json["distance"].ToString()), json["average_grade"].ToString(), uploadedIdList != null && uploadedIdList.Contains(dirName)));
				}
			}
			return infos;
		}
	}
}
