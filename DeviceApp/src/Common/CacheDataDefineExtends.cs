/*
 * Turns enum values from CacheDataProvider into display strings taken from the localized resources
 * in Resource.AppResources. Each ToText overload is a switch from one enum value to one resource
 * string. Most of them send an unlisted value to the Empty resource, but DEVICE_STATUS falls back
 * to Disable, PARTNER_TYPE to Partner, COUNTDOWN_TIME to its 5-second text, and the direction,
 * display-time and model-name methods to string.Empty. The ToTextList overloads run ToText over a
 * sequence and collect the results, in order, into a new list. ToOptimizedText is the one method
 * whose label depends on more than the value: lighting and flash levels are numbered by their
 * position in a list of modes the caller passes in. No state is kept; every method is static and
 * reads only its arguments and the resources.
 */
using CacheDataProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace DeviceApp.Common
{
	/// <summary>
	/// Holds only extension methods, so a call reads as value.ToText() on the enum itself. The
	/// overload is chosen by the enum type of the receiver, and ToText(SENSOR_TYPE, DEVICE_TYPE) is
	/// the only one that takes a second enum.
	/// </summary>
	public static class CacheDataDefineExtends
	{
		/// <summary>
		/// The wording for POWER_METER and SMART_TRAINER comes from the power meter and smart
		/// trainer resources.
		/// </summary>
		public static string ToText(this SENSOR_TYPE sensorType)
		{
			// Each listed sensor type maps to one resource string. An unlisted value, such as a
			// number cast into the enum, falls to the default and returns the Empty resource.
			switch (sensorType)
			{
				case SENSOR_TYPE.DI2:
					return Resource.AppResources.Di2;
				case SENSOR_TYPE.POWER_METER:
					return Resource.AppResources.CycloDataItemPowerMeter;
				case SENSOR_TYPE.SMART_TRAINER:
					return Resource.AppResources.SmartTrainer;
				case SENSOR_TYPE.SHIFTER:
					return Resource.AppResources.Shifter;
				case SENSOR_TYPE.PMS_R:
					return Resource.AppResources.PedalingMonitorR;
				case SENSOR_TYPE.PMS_L:
					return Resource.AppResources.PedalingMonitorL;
				case SENSOR_TYPE.HEARTRATE:
					return Resource.AppResources.HeartRate;
				case SENSOR_TYPE.SPEED_AND_CADENCE:
					return Resource.AppResources.SpeedAndCadence;
				case SENSOR_TYPE.CADENCE:
					return Resource.AppResources.Cadence;
				case SENSOR_TYPE.SPEED:
					return Resource.AppResources.Speed;
				case SENSOR_TYPE.LIGHT:
					return Resource.AppResources.BikeLight;
				default:
					return Resource.AppResources.Empty;
			}
		}

		/// <summary>
		/// Splits the sensor types into two groups. DI2, LIGHT and the two pedaling monitors ignore
		/// deviceType and return the single-argument text unchanged. Every other listed type gets
		/// the device text in front of its own text, and unlisted types return Empty.
		/// </summary>
		public static string ToText(this SENSOR_TYPE sensorType, DEVICE_TYPE deviceType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.DI2:
				case SENSOR_TYPE.LIGHT:
				case SENSOR_TYPE.PMS_R:
				case SENSOR_TYPE.PMS_L:
					return sensorType.ToText();
				case SENSOR_TYPE.POWER_METER:
				case SENSOR_TYPE.SMART_TRAINER:
				case SENSOR_TYPE.SHIFTER:
				case SENSOR_TYPE.HEARTRATE:
				case SENSOR_TYPE.SPEED_AND_CADENCE:
				case SENSOR_TYPE.CADENCE:
				case SENSOR_TYPE.SPEED:
					// The two texts are joined with no separator. For example, BLE with HEARTRATE
					// gives the BLE resource directly followed by the HeartRate resource. An
					// unlisted deviceType puts the Empty resource in front instead.
					return deviceType.ToText() + sensorType.ToText();
				default:
					return Resource.AppResources.Empty;
			}
		}

		/// <summary>
		/// Only ANT and BLE have text. Any other device type gives the Empty resource, which the
		/// two-argument sensor overload then uses as its prefix.
		/// </summary>
		public static string ToText(this DEVICE_TYPE deviceType)
		{
			switch (deviceType)
			{
				case DEVICE_TYPE.ANT:
					return Resource.AppResources.ANT;
				case DEVICE_TYPE.BLE:
					return Resource.AppResources.BLE;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static string ToText(this BATTERY_STATUS batteryStatus)
		{
			// Six battery states have their own resource, CHARGING included. Any unlisted state
			// gives the Empty resource.
			switch (batteryStatus)
			{
				case BATTERY_STATUS.CRITICAL:
					return Resource.AppResources.BattStateCritical;
				case BATTERY_STATUS.GOOD:
					return Resource.AppResources.BattStateGood;
				case BATTERY_STATUS.LOW:
					return Resource.AppResources.BattStateLow;
				case BATTERY_STATUS.NEW:
					return Resource.AppResources.BattStateNew;
				case BATTERY_STATUS.OK:
					return Resource.AppResources.BattStateOK;
				case BATTERY_STATUS.CHARGING:
					return Resource.AppResources.BattStateCharging;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static string ToText(this DEVICE_STATUS deviceStatus)
		{
			// An enabled sensor that is not connected, or still connecting, shows as Searching.
			// INVALID (a disabled sensor) and any unknown status show as Disable.
			switch (deviceStatus)
			{
				case CacheDataProvider.DEVICE_STATUS.CONNECTED:
					return Resource.AppResources.Connected;
				case CacheDataProvider.DEVICE_STATUS.DISCONNECTED:
				case CacheDataProvider.DEVICE_STATUS.CONNECTING:
					return Resource.AppResources.Searching;
				case CacheDataProvider.DEVICE_STATUS.INVALID:
				default:
					return Resource.AppResources.Disable;
			}
		}

		/// <summary>
		/// COARCH is shown as Coach and ignores partnerNumber. Every other partner type, including
		/// unlisted values, gets the Partner resource with the number appended by string.Format
		/// with no space. For example, partnerNumber 2 gives the Partner text followed by 2, and a
		/// negative number keeps its minus sign.
		/// </summary>
		public static string ToText(this PARTNER_TYPE partnerType, int partnerNumber)
		{
			switch (partnerType)
			{
				case PARTNER_TYPE.COARCH:
					return Resource.AppResources.Coach;
				default:
					return string.Format("{0}{1}", Resource.AppResources.Partner, partnerNumber);
			}
		}

		/// <summary>
		/// Makes the same choice as the numbered overload, but without the number. COARCH gives
		/// Coach, and every other value, listed or not, gives the Partner resource.
		/// </summary>
		public static string ToText(this PARTNER_TYPE partnerType)
		{
			switch (partnerType)
			{
				case PARTNER_TYPE.COARCH:
					return Resource.AppResources.Coach;
				default:
					return Resource.AppResources.Partner;
			}
		}

		public static string ToText(this COUNTDOWN_TIME countdownTime)
		{
			// Unlike most methods here, an unlisted countdown value does not give Empty. It gives
			// the 5-second text, the same as SEC_MIDDLE, so an unknown value is shown as the
			// middle setting.
			switch (countdownTime)
			{
				case COUNTDOWN_TIME.SEC_SHORT:
					return Resource.AppResources.TrainingCountdown3s;
				case COUNTDOWN_TIME.SEC_MIDDLE:
					return Resource.AppResources.TrainingCountdown5s;
				case COUNTDOWN_TIME.SEC_LONG:
					return Resource.AppResources.TrainingCountdown10s;
				default:
					return Resource.AppResources.TrainingCountdown5s;
			}
		}

		public static IList<string> ToTextList(this IEnumerable<COUNTDOWN_TIME> enumerable)
		{
            // Projects each value through its ToText in sequence order and copies the results into
            // a new list. Duplicates stay, an empty input gives an empty list, and later changes
            // to the source do not change the result. A null source makes Select throw
            // ArgumentNullException. The other ToTextList overloads work the same way for their
            // own enum types.
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this AUTO_LAP_TYPE autoLapType)
		{
			// POINT is labelled with the Position resource and TIME with the TimeJikan resource.
			// Any other value gives Empty.
			switch (autoLapType)
			{
				case AUTO_LAP_TYPE.POINT:
					return Resource.AppResources.Position;
				case AUTO_LAP_TYPE.DISTANCE:
					return Resource.AppResources.Distance;
				case AUTO_LAP_TYPE.TIME:
					return Resource.AppResources.TimeJikan;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static IList<string> ToTextList(this IEnumerable<AUTO_LAP_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this REMINDER_INTERVAL reminder)
		{
		    // SEC_30 reuses the sec30 resource and SEC_60 reuses min1. These are the same strings
		    // the back-light timer shows, so editing either resource changes both settings.
		    switch (reminder)
		    {
		        case REMINDER_INTERVAL.SEC_10:
		            return Resource.AppResources.Msg_10sec;
		        case REMINDER_INTERVAL.SEC_30:
		            return Resource.AppResources.sec30;
		        case REMINDER_INTERVAL.SEC_60:
		            return Resource.AppResources.min1;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<REMINDER_INTERVAL> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
        }

		public static string ToText(this LOG_INTERVAL logInterval)
		{
		    // SEC_AUTO shares the Auto resource with PEDAL_COPY_TYPE.AUTO and LIGHT_UP_MODE.AUTO.
		    // The second-based values share the Msg_ resources with the message and display-time
		    // methods.
		    switch (logInterval)
		    {
		        case LOG_INTERVAL.SEC_AUTO:
		            return Resource.AppResources.Auto;
		        case LOG_INTERVAL.SEC_1:
		            return Resource.AppResources.Msg_1sec;
		        case LOG_INTERVAL.SEC_3:
		            return Resource.AppResources.Msg_3sec;
		        case LOG_INTERVAL.SEC_5:
		            return Resource.AppResources.Msg_5sec;
		        case LOG_INTERVAL.SEC_10:
		            return Resource.AppResources.Msg_10sec;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<LOG_INTERVAL> enumerable)
		{			
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this CacheDataProvider.MESSAGE_TIME time)
		{
		    // Only SEC_1, SEC_3 and SEC_5 have text, using the same Msg_ resources as the log
		    // interval. Any other value gives Empty.
		    switch (time)
		    {
		        case CacheDataProvider.MESSAGE_TIME.SEC_1:
		            return Resource.AppResources.Msg_1sec;
		        case CacheDataProvider.MESSAGE_TIME.SEC_3:
		            return Resource.AppResources.Msg_3sec;
		        case CacheDataProvider.MESSAGE_TIME.SEC_5:
		            return Resource.AppResources.Msg_5sec;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<CacheDataProvider.MESSAGE_TIME> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		/// <summary>
		/// 2D and 3D are fixed strings that are never localized. NOT_FIX and unknown values show
		/// nothing.
		/// </summary>
		public static string ToText(this GPS_STATUS gps)
		{
		    switch (gps)
		    {
		        // NOT_FIX is listed on its own, but it gives the same Empty resource as the
		        // default, so a status without a fix shows no text.
		        case GPS_STATUS.NOT_FIX:
		            return Resource.AppResources.Empty;
		        case GPS_STATUS.GPS_2D:
		            return "2D";
		        case GPS_STATUS.GPS_3D:
		            return "3D";
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static string ToText(this LANGUAGE language)
		{
		    switch (language)
		    {
		        case LANGUAGE.CHINESE:
		            return Resource.AppResources.Chinese;
		        case LANGUAGE.DUTCH:
		            return Resource.AppResources.Dutch;
		        case LANGUAGE.ENGLISH:
		            return Resource.AppResources.English;
		        case LANGUAGE.FRENCH:
		            return Resource.AppResources.French;
		        case LANGUAGE.GERMANY:
		            return Resource.AppResources.Garmany;
		        case LANGUAGE.ITALIAN:
		            return Resource.AppResources.Italian;
		        case LANGUAGE.JAPANESE:
		            return Resource.AppResources.Japanese;
		        case LANGUAGE.SPANISH:
		            return Resource.AppResources.Spanish;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<LANGUAGE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this DATE_TYPE dateType)
		{
		    // Only returns the label for a date order; no date is formatted here. An unlisted
		    // value gives Empty.
		    switch (dateType)
		    {
		        case DATE_TYPE.MMDDYYYY:
		            return Resource.AppResources.Msg_Date_Type_MMddyyyy;
		        case DATE_TYPE.DDMMYYYY:
		            return Resource.AppResources.Msg_Date_Type_ddMMyyyy;
		        case DATE_TYPE.YYYYMMDD:
		            return Resource.AppResources.Msg_Date_Type_yyyyMMdd;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<DATE_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this UNIT_TYPE unitType)
		{
		    switch (unitType)
		    {
		        case UNIT_TYPE.SI:
		            return Resource.AppResources.Units1;
		        case UNIT_TYPE.NOT_SI:
		            return Resource.AppResources.Units2;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<UNIT_TYPE> enumerable)
		{
           return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this BACK_LIGHT_TIMER timerType)
		{
		    // ALWAYS is labelled with the plain ON resource rather than a time. SEC_60 uses the
		    // min1 text it shares with the reminder interval.
		    switch (timerType)
		    {
		        case BACK_LIGHT_TIMER.ALWAYS:
		            return Resource.AppResources.ON;
		        case BACK_LIGHT_TIMER.SEC_15:
		            return Resource.AppResources.sec15;
		        case BACK_LIGHT_TIMER.SEC_30:
		            return Resource.AppResources.sec30;
		        case BACK_LIGHT_TIMER.SEC_60:
		            return Resource.AppResources.min1;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<BACK_LIGHT_TIMER> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this SPEED_PRIORITY speedPriority)
		{
		    // SMART shares the SmartTrainer resource with SENSOR_TYPE.SMART_TRAINER in the same
		    // way POWER does below. SPEED and GPS have texts of their own.
		    switch (speedPriority)
		    {
		        case SPEED_PRIORITY.SPEED:
		            return Resource.AppResources.SpeedorSCsensor;
		        // A power meter speed source reuses the POWER_METER sensor label, so the two
		        // texts always stay the same.
		        case SPEED_PRIORITY.POWER:
		            return Resource.AppResources.CycloDataItemPowerMeter;
		        case SPEED_PRIORITY.SMART:
		            return Resource.AppResources.SmartTrainer;
		        case SPEED_PRIORITY.GPS:
		            return Resource.AppResources.GPSSpeed;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<SPEED_PRIORITY> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this PEDAL_COPY_TYPE pedalCopyType)
		{
		    // AUTO and DISABLE reuse the general Auto and Disable resources, while the two copy
		    // directions have their own texts. The member spelled COPy_R_TO_L must be written that
		    // way in the case label.
		    switch (pedalCopyType)
		    {
		        case PEDAL_COPY_TYPE.AUTO:
		            return Resource.AppResources.Auto;
		        case PEDAL_COPY_TYPE.COPY_L_TO_R:
		            return Resource.AppResources.CopyLtoR;
		        case PEDAL_COPY_TYPE.COPy_R_TO_L:
		            return Resource.AppResources.CopyRtoL;
		        case PEDAL_COPY_TYPE.DISABLE:
		            return Resource.AppResources.Disable;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<PEDAL_COPY_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this DI2_COMMAND_TYPE di2CommandType)
		{
		    // Most commands map straight to one resource, and DISABLE reuses the general Disable
		    // text. The two menu-button commands build their label from two resources instead.
		    switch (di2CommandType)
		    {
		        case DI2_COMMAND_TYPE.LOG_START_STOP:
		            return Resource.AppResources.LogStartStop;
		        case DI2_COMMAND_TYPE.LAP:
					return Resource.AppResources.Lap;
                case DI2_COMMAND_TYPE.SCROLL_TO_RIGHT_PAGE:
                    return Resource.AppResources.ScrollRight;
                case DI2_COMMAND_TYPE.SCROLL_TO_LEFT_PAGE:
                    return Resource.AppResources.ScrollLeft;
                case DI2_COMMAND_TYPE.CLICK_MENU_BUTTON:
		            // The two resources are joined with a single space, so the word order is fixed
		            // in code and a translation cannot change it. For example, CLICK_MENU_BUTTON
		            // gives the Press text, a space, then the MenuBackButton text.
		            return Resource.AppResources.Press + " " + Resource.AppResources.MenuBackButton;
		        case DI2_COMMAND_TYPE.LONG_PRESS_MENU_BUTTON:
		            return Resource.AppResources.PressAndHold + " " + Resource.AppResources.MenuBackButton;
		        case DI2_COMMAND_TYPE.CALIBRATION:
		            return Resource.AppResources.CalibrationStart;
		        case DI2_COMMAND_TYPE.CAPTURE:
		            return Resource.AppResources.Capture;
		        case DI2_COMMAND_TYPE.DISABLE:
		            return Resource.AppResources.Disable;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<DI2_COMMAND_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this UPLOAD_STATUS uploadStatus)
		{
		    // Seven upload states map to status texts. NOT_LOADING shows the WaitingToSend text
		    // and NETWORK_UNAVAILABLE shows the Offline text, while unlisted states give Empty.
		    switch (uploadStatus)
		    {
		        case UPLOAD_STATUS.NOT_LOADING:
		            return Resource.AppResources.WaitingToSend;
		        case UPLOAD_STATUS.LOADING:
		            return Resource.AppResources.Sending;
		        case UPLOAD_STATUS.LOADED:
		            return Resource.AppResources.Sent;
		        case UPLOAD_STATUS.FAILED:
		            return Resource.AppResources.Failure;
		        case UPLOAD_STATUS.INVALID:
		            return Resource.AppResources.InvalidFile;
		        case UPLOAD_STATUS.FAILED_LOGIN:
		            return Resource.AppResources.LoginFailed;
		        case UPLOAD_STATUS.NETWORK_UNAVAILABLE:
		            return Resource.AppResources.Offline;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static string ToText(this AVERAGE_TYPE averageType)
		{
		    switch (averageType)
		    {
		        case AVERAGE_TYPE.WITH_ZERO_VALUE:
		            return Resource.AppResources.WithZero;
		        case AVERAGE_TYPE.WITHOUT_ZERO_VALUE:
		            return Resource.AppResources.WithoutZero;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<AVERAGE_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this GENDER gender)
		{
		    // SECRET is shown with the NA resource rather than a gender word. Unlisted values give
		    // Empty.
		    switch (gender)
		    {
		        case GENDER.SECRET:
		            return Resource.AppResources.NA;
		        case GENDER.FEMALE:
		            return Resource.AppResources.Female;
		        case GENDER.MALE:
		            return Resource.AppResources.Male;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<GENDER> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this AUTO_LIGHT_TYPE autoLightType)
		{
		    switch (autoLightType)
		    {
		        case AUTO_LIGHT_TYPE.LOGGING_INTERLOCKING:
		            return Resource.AppResources.LoggingInterlocking;
		        case AUTO_LIGHT_TYPE.CYCLE_COMPUTER_INTERLOCKING:
		            return Resource.AppResources.CycomInterlocking;
                // NONE has no label and shows as Empty, the same as an unknown value.
                case AUTO_LIGHT_TYPE.NONE:
                default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<AUTO_LIGHT_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this LIGHT_TYPE lightType)
		{
		    // OTHER has its own Other label, which is separate from unlisted values; those give
		    // Empty.
		    switch (lightType)
		    {
		        case LIGHT_TYPE.HEAD_LIGHT:
		            return Resource.AppResources.Headlight;
		        case LIGHT_TYPE.TAIL_LIGHT:
		            return Resource.AppResources.Taillight;
		        case LIGHT_TYPE.SIGNAL_LIGHT:
		            // SIGNAL_LIGHT uses the SignalLight resource.
		            return Resource.AppResources.SignalLight;
		        case LIGHT_TYPE.LEFT_SIGNAL_LIGHT:
		            return Resource.AppResources.LeftSignalLight;
		        case LIGHT_TYPE.RIGHT_SIGNAL_LIGHT:
		            return Resource.AppResources.RightSignalLight;
		        case LIGHT_TYPE.OTHER:
		            return Resource.AppResources.Other;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

	    /// <summary>
	    /// Labels a light mode relative to the modes one particular light offers. Fixed modes map
	    /// straight to resources, while lighting levels, flash speeds and custom modes get numbered
	    /// labels.
	    /// </summary>
	    public static string ToOptimizedText(this LIGHT_UP_MODE lightUpMode, IList<LIGHT_UP_MODE> availableModeList)
	    {
            // The availability check runs before the switch, so any mode not in the list gives
            // Empty whatever its kind, and the index lookups below only run for a mode the list
            // contains. A null list throws NullReferenceException here.
            if (!availableModeList.Contains(lightUpMode))
                return Resource.AppResources.Empty;

	        switch (lightUpMode)
	        {
	            case LIGHT_UP_MODE.OFF:
	                return Resource.AppResources.OFF;
	            case LIGHT_UP_MODE.AUTO:
	                return Resource.AppResources.Auto;
	            case LIGHT_UP_MODE.RANDOM_FLASH:
	                return Resource.AppResources.RandomFlash;
	            case LIGHT_UP_MODE.LEFT_SELF_CANCELLING:
	                return Resource.AppResources.TurnSignalLeftSelfCancelling;
	            case LIGHT_UP_MODE.LEFT_ON_GOING:
	                return Resource.AppResources.TurnSignalLeftOngoing;
	            case LIGHT_UP_MODE.RIGHT_SELF_CANCELLING:
	                return Resource.AppResources.TurnSignalRightSelfCancelling;
	            case LIGHT_UP_MODE.RIGHT_ON_GOING:
	                return Resource.AppResources.TurnSignalRightOngoing;
	            case LIGHT_UP_MODE.HAZARD_LIGHT:
	                return Resource.AppResources.HazardLight;
	            case LIGHT_UP_MODE.STEADY_81_100:
	            case LIGHT_UP_MODE.STEADY_61_80:
	            case LIGHT_UP_MODE.STEADY_41_60:
	            case LIGHT_UP_MODE.STEADY_21_40:
	            case LIGHT_UP_MODE.STEADY_0_20:
	                // Number the lighting modes by their position among the available lighting
	                // modes rather than by their enum value. For example, with an available list
	                // of OFF, STEADY_61_80, STEADY_21_40 and FAST_FLASH, STEADY_21_40 is at index 1 and
	                // shows as LightUp2. This keeps the labels gap-free for lights that support
	                // only some levels. The range test assumes STEADY_81_100 through STEADY_0_20 sit
	                // next to each other in the enum, so any value placed between them would shift
	                // the numbering.
	                var lightUpIndex = availableModeList.Where(mode => LIGHT_UP_MODE.STEADY_81_100 <= mode && mode <= LIGHT_UP_MODE.STEADY_0_20).IndexOf(lightUpMode);
	                // Indexes 0 to 4 map to LightUp1 to LightUp5. If the list repeats lighting
	                // levels before this mode, the index can pass 4, and such an index gives
	                // Empty, as does an index of -1.
	                switch (lightUpIndex)
	                {
	                    case 0:
	                        return Resource.AppResources.LightUp1;
	                    case 1:
	                        return Resource.AppResources.LightUp2;
	                    case 2:
	                        return Resource.AppResources.LightUp3;
	                    case 3:
	                        return Resource.AppResources.LightUp4;
	                    case 4:
	                        return Resource.AppResources.LightUp5;
	                    default:
	                        return Resource.AppResources.Empty;
	                }
	            case LIGHT_UP_MODE.SLOW_FLASH:
	            case LIGHT_UP_MODE.FAST_FLASH:
	                // This uses the same positional numbering as the lighting modes. If FAST_FLASH is
	                // the only flash mode available, it is labelled Flash1.
	                var flashIndex = availableModeList.Where(mode => LIGHT_UP_MODE.SLOW_FLASH <= mode && mode <= LIGHT_UP_MODE.FAST_FLASH).IndexOf(lightUpMode);
	                // Only two flash labels exist, so any index other than 0 or 1 gives Empty.
	                switch (flashIndex)
	                {
	                    case 0:
	                        return Resource.AppResources.Flash1;
	                    case 1:
	                        return Resource.AppResources.Flash2;
	                    default:
	                        return Resource.AppResources.Empty;
	                }
	            case LIGHT_UP_MODE.CUSTOM_1:
	            case LIGHT_UP_MODE.CUSTOM_2:
	            case LIGHT_UP_MODE.CUSTOM_3:
	            case LIGHT_UP_MODE.CUSTOM_4:
	            case LIGHT_UP_MODE.CUSTOM_5:
	            case LIGHT_UP_MODE.CUSTOM_6:
	            case LIGHT_UP_MODE.CUSTOM_7:
	            case LIGHT_UP_MODE.CUSTOM_8:
                case LIGHT_UP_MODE.CUSTOM_9:
                case LIGHT_UP_MODE.CUSTOM_10:
                case LIGHT_UP_MODE.CUSTOM_11:
                case LIGHT_UP_MODE.CUSTOM_12:
                case LIGHT_UP_MODE.CUSTOM_13:
                case LIGHT_UP_MODE.CUSTOM_14:
                case LIGHT_UP_MODE.CUSTOM_15:
                case LIGHT_UP_MODE.CUSTOM_16:
                    // Custom modes are not renumbered by position; the number comes from the enum
                    // member name itself. For example, CUSTOM_12 becomes "12", which fills the
                    // placeholder in the CustomLight format resource. Renaming these members would
                    // change the shown number.
                    var enumName = Enum.GetName(typeof(LIGHT_UP_MODE), lightUpMode).Replace("CUSTOM_", "");
	                return String.Format(Resource.AppResources.CustomLight, enumName);
	            default:
	                return Resource.AppResources.Empty;
	        }
	    }

	    /// <summary>
	    /// Returns a model name only for pairings that are shown here. For PM930, the left pedaling
	    /// monitor gets the L name and any other sensor type gets the R name. PW530 gets a name
	    /// only on the left side. Everything else gives string.Empty, not the Empty resource.
	    /// </summary>
	    public static string ToModelName(this PMS_MODEL pmsModel, SENSOR_TYPE type)
		{
		    switch (pmsModel)
		    {
		        case PMS_MODEL.PM930:
		            return type == SENSOR_TYPE.PMS_L ?
                        Resource.AppResources.SGY_PM930L : Resource.AppResources.SGY_PM930R;
		        case PMS_MODEL.PW530:
		            return type == SENSOR_TYPE.PMS_L ? Resource.AppResources.SGY_PW530L : string.Empty;
		        default:
		            return string.Empty;
		    }
		}

        public static string ToText(this DIRECTION direction)
        {
            // Eight compass points map to their direction words. Like the display-time and
            // model-name methods, an unlisted value gives string.Empty rather than the Empty
            // resource that most methods here return.
            switch (direction)
            {
                case DIRECTION.NORTH:
                    return Resource.AppResources.North;
                case DIRECTION.NORTH_EAST:
                    return Resource.AppResources.Northeast;
                case DIRECTION.EAST:
                    return Resource.AppResources.East;
                case DIRECTION.SOUTH_EAST:
                    return Resource.AppResources.Southeast;
                case DIRECTION.SOUTH:
                    return Resource.AppResources.South;
                case DIRECTION.SOUTH_WEST:
                    return Resource.AppResources.Southwest;
                case DIRECTION.WEST:
                    return Resource.AppResources.West;
                case DIRECTION.NORTH_WEST:
                    return Resource.AppResources.Northwest;
                default:
                    return string.Empty;
            }
        }

        public static string ToText(this ANCS_DISPLAY_TIME ancsDisplayTime)
        {
            // NONE is shown with the DashDash resource instead of being left blank, so it still
            // has visible text. The timed values share the Msg_ second resources with the log
            // interval, and an unlisted value gives string.Empty.
            switch (ancsDisplayTime)
            {
                case ANCS_DISPLAY_TIME.NONE:
                    return Resource.AppResources.DashDash;
                case ANCS_DISPLAY_TIME.SEC_3:
                    return Resource.AppResources.Msg_3sec;
                case ANCS_DISPLAY_TIME.SEC_5:
                    return Resource.AppResources.Msg_5sec;
                case ANCS_DISPLAY_TIME.SEC_10:
                    return Resource.AppResources.Msg_10sec;
                default:
                    return string.Empty;
            }
        }
	}
}
