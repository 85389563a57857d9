/*
 * Lists the training menus saved locally, one per numerically named directory that holds a .fit
 * file, and marks those whose file name is in the uploaded list passed in. The constructor opens a
 * popup that pops this page when the training directory has no subdirectories, starts a download,
 * and builds the list at once. While the page is shown, the download-complete callback rebuilds
 * the list from disk, and it still uses the uploaded list given at construction.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.TrainingPeaks;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;

namespace DeviceApp.ViewModel
{
	public class G013ViewModel : NotifyPropertyChangedBase
	{
		private List<TrainingInfo> trainingMenuList;

		public List<TrainingInfo> TrainingMenuList
		{
			get { return trainingMenuList; }
			set
			{
				trainingMenuList = value;
				OnPropertyChanged(nameof(TrainingMenuList));
			}
		}

		public string Header => AppResources.G013Supplement + "\n" + AppResources.TransferredMarkDescription;

		public class TrainingInfo
		{
			private readonly int trainingId;
			public string TrainingMenuString
			{
				// A "* " prefix marks an uploaded menu and two spaces keep other names aligned;
				// the directory number follows in parentheses.
				get => string.Format("{0}{1} ({2})", isUploadedToCycom ? "* " : "  ", name, trainingId);
			}

			public string TrainingFileName { get; private set; }
			private readonly bool isUploadedToCycom;

			private readonly string name;
			private readonly string date;
			public string TrainingDate => string.Format("{0} : {1}", AppResources.TrainingDate, date);

			public TrainingInfo(int id, string fileName, bool isUploaded)
			{
				trainingId = id;
				TrainingFileName = fileName;
				isUploadedToCycom = isUploaded;

				// Example: "Menu_12345678_trainingpeaks7.fit" gives name "Menu" and date
				// "1234/56/78", since Insert(4) yields "1234/5678" and Insert(7) then adds the
				// second slash. The greedy name group splits at the last underscore that is
				// followed by eight digits.
				var fileNameFormat = new Regex("(?<name>.*)_(?<date>[0-9]{8})_trainingpeaks[0-9]+.fit");
				var matchFileName = fileNameFormat.Match(TrainingFileName);
				// When the name does not match, name and date stay null, so the list line shows
				// only the mark and id and the date shows empty after the label.
				if(matchFileName.Success)
				{
					name = matchFileName.Groups["name"].Value;
					date = matchFileName.Groups["date"].Value.Insert(4, "/").Insert(7, "/");
				}
			}
		}

		private readonly IReadOnlyList<string> UploadedTrainingFileNameList;

		public G013ViewModel(INavigation navigation, IReadOnlyList<string> uploadedList)
		{
			var directories = Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetTrainingDirectory());
			if(directories.Length == 0)
			{
				PopupUtility.PushAndRemovePage(AppResources.G013Popup, async () => await NavigationU.SafePopAsync(navigation, typeof(G013)));
			}

			// G013に遷移時に一度ダウンロードを行う
			TPeaksTrainingManager.Download(false);

			UploadedTrainingFileNameList = uploadedList;
			TrainingMenuList = GetSavedTrainingMenuInfos(this.UploadedTrainingFileNameList).ToList();
		}

		public async void OnAppearing()
		{
			TPeaksTrainingManager.RegisterCallBack(OnCompleteDLTraining);
		}

		public async void OnDisappearing()
		{
			TPeaksTrainingManager.RemoveCallBack(OnCompleteDLTraining);
		}

		private void OnCompleteDLTraining()
		{
			TrainingMenuList = GetSavedTrainingMenuInfos(UploadedTrainingFileNameList).ToList();
		}

		private IList<TrainingInfo> GetSavedTrainingMenuInfos(IReadOnlyList<string> uploadedList)
		{
			var infos = new List<TrainingInfo>();
			var directories = Directory.GetDirectories(DeviceApp.Model.DeviceAppPath.GetTrainingDirectory());
			foreach(var dirPath in directories)
			{
				var dirName = Path.GetFileName(dirPath);
				var fitFile = Directory.GetFiles(dirPath).FirstOrDefault((file) => Path.GetExtension(file) == ".fit");
				// Directories whose name is not an integer, or that have no ".fit" file, are left
				// out of the list.
				if(!string.IsNullOrEmpty(fitFile) && int.TryParse(dirName, out var trainingId))
				{
					// アップロード済みはマークを付けて表示用のListを作る
					infos.Add(new TrainingInfo(trainingId, Path.GetFileName(fitFile), uploadedList != null && uploadedList.Contains(Path.GetFileName(fitFile))));
				}
			}

			return infos;
		}
	}
}
