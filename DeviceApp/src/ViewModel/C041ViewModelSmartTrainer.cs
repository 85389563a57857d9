/*
 * Backs a detail screen for a smart trainer sensor and exposes its training-link and course-link
 * flags as bindable switches. Each switch change writes the new flag to the sensor through
 * UpdateAsync on the main thread. If the write fails, both the sensor model and the switch are
 * restored to the previous value.
 */
using System;

using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.BLE.CycleComputer;
using Xamarin.Forms;
using DeviceApp.View;
using System.Threading.Tasks;

namespace DeviceApp.ViewModel
{
	public class C041ViewModelSmartTrainer : C041ViewModelBase
	{
		private bool isEnableTrainingLink;
		private bool isEnableCourseLink;


		public bool IsEnableTrainingLink
		{
			get { return isEnableTrainingLink; }
			set
			{
				if (isEnableTrainingLink != value)
				{
					isEnableTrainingLink = value;
					OnPropertyChanged(nameof(IsEnableTrainingLink));
					ToggleTrainingLinkSwitch(value);
				}
			}
		}

		public bool IsEnableCourseLink
		{
			get { return isEnableCourseLink; }
			set
			{
				if (isEnableCourseLink != value)
				{
					isEnableCourseLink = value;
					OnPropertyChanged(nameof(IsEnableCourseLink));
					ToggleCourseLinkSwitch(value);
				}
			}
		}


		public C041ViewModelSmartTrainer(INavigation navigation, BikeSmartTrainerSensor smartTrainer) : base(navigation, smartTrainer)
		{
			// Fields are set directly, so building the view model raises no notifications and
			// sends nothing to the sensor.
			isEnableTrainingLink = smartTrainer.Sensor.TrainingLink;
			isEnableCourseLink = smartTrainer.Sensor.CourseLink;
		}


		protected override void UpdateSensorInfo(bool isFirst)
		{
			if(Configable is BikeSmartTrainerSensor smartTrainer)
			{
				if (isFirst)
				{
					IsEnableTrainingLink = smartTrainer.Sensor.TrainingLink;
					IsEnableCourseLink = smartTrainer.Sensor.CourseLink;
				}
			}
		}

        protected override async Task PopNavigationAsync()
        {
			await NavigationU.SafePopAsync(Navigation, typeof(C041SmartTrainerDetailMenu));
        }


        private void ToggleTrainingLinkSwitch(bool isEnable)
		{
			if (Configable is BikeSmartTrainerSensor sensor)
			{
				// Because of this equality check, a setter call from a first refresh or from the
				// revert below does nothing, since the model already holds that value.
				if (sensor.Sensor.TrainingLink != isEnable)
				{
					Device.BeginInvokeOnMainThread(async () => 
					{
						sensor.Sensor.TrainingLink = isEnable;
						if (await Configable.UpdateAsync() != ERROR_CODE.NO_ERROR)
						{
							// The model is restored first, so when the property setter re-enters
							// this method it finds the values equal and does not write again.
							sensor.Sensor.TrainingLink = !isEnable;
							IsEnableTrainingLink = !isEnable;
						}
					});
				}
			}
		}

		private void ToggleCourseLinkSwitch(bool isEnable)
		{
			if (Configable is BikeSmartTrainerSensor sensor)
			{
				if (sensor.Sensor.CourseLink != isEnable)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						sensor.Sensor.CourseLink = isEnable;
						if (await Configable.UpdateAsync() != ERROR_CODE.NO_ERROR)
						{
							// Same ordering as the training link: the model is reset before the
							// property, so the re-entry from the setter is a no-op.
							sensor.Sensor.CourseLink = !isEnable;
							IsEnableCourseLink = !isEnable;
						}
					});
				}
			}
		}
	}
}
