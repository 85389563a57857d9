using CacheDataProvider;
using DeviceApp.Model.SyvoTor.JSON;
using System;

namespace DeviceApp.Model.SyvoTor
{
    /// <seealso cref="DeviceApp.Model.SyvoTor.JSON.UsersJson" />
    public class Users : UsersJson
    {
        /// <summary>
        /// Specify settable flags
        /// </summary>
        public enum CONFIG_ITEM
        {
            /// <summary>
            /// Values are single bits so that they can be OR-ed into EditFlag. 16 is not used.
            /// </summary>
            BIRTHDAY = 1,
            DATE_FORMAT = 2,
            FTP = 4,
            GENDER = 8,
            LANGUAGE_CODE = 32,
            MEASUREMENT_UNIT = 64,
            NICKNAME = 128,
            SHAREDSTATUS = 256,
            STATUS = 512,
            TIME_FORMAT = 1024,
            WEIGHT = 2048
        }

        /// <summary>
        /// Bit set of CONFIG_ITEM values whose setters have run. It is never cleared, so edits keep
        /// adding up for the life of this object.
        /// </summary>
        private int EditFlag;

        /// <summary>
        /// Wrapped instance. With the UsersJson constructor, setters change the caller's object,
        /// not a copy.
        /// </summary>
        private UsersJson Self { get; }
        public string Birthday { get { return Self.birthday; } set { EditFlag |= (int)CONFIG_ITEM.BIRTHDAY; Self.birthday = value; } }
        public int DateFormat { get { return Self.date_format.GetValueOrDefault(); } set { EditFlag |= (int)CONFIG_ITEM.DATE_FORMAT; Self.date_format = value; } }
        /// <summary>
        /// Getter throws NullReferenceException when ftp is null. Setting the value clears
        /// timestamp, so the last one set of FtpValue and FtpUpdate decides the timestamp.
        /// </summary>
        public float FtpValue { get { return Self.ftp.value; } set { EditFlag |= (int)CONFIG_ITEM.FTP; if(Self.ftp == null) { Self.ftp = new UsersJson.Ftp(); } Self.ftp.value = value; Self.ftp.timestamp = null; } }
        /// <summary>
        /// A null ftp or timestamp reads as Unix time 0. The setter stores the time as Unix
        /// milliseconds, as the getter reads it.
        /// </summary>
        public DateTime FtpUpdate { get { return Common.Utility.ConvertUnixMilliTimeToDateTime(Self.ftp == null || Self.ftp.timestamp == null ? 0 : Self.ftp.timestamp.Value); } set { EditFlag |= (int)CONFIG_ITEM.FTP; if (Self.ftp == null) { Self.ftp = new UsersJson.Ftp(); } Self.ftp.timestamp = Common.Utility.ConvertDateTimeToUnixMilliTime(value); } }
        public GENDER Gender { get { return Self.gender.GetValueOrDefault(); } set { EditFlag |= (int)CONFIG_ITEM.GENDER; Self.gender = value; } }
        public string LanguageCode { get { return Self.language_code; } set { EditFlag |= (int)CONFIG_ITEM.LANGUAGE_CODE; Self.language_code = value; } }
        public int MeasurementUnit { get { return Self.measurement_unit.GetValueOrDefault(); } set { EditFlag |= (int)CONFIG_ITEM.MEASUREMENT_UNIT; Self.measurement_unit = value; } }
        public string Nickname { get { return Self.nickname; } set { EditFlag |= (int)CONFIG_ITEM.NICKNAME; Self.nickname = value; } }
        public SharedStatus SharedStatusValue { get { return Self.sharedStatus; } set { EditFlag |= (int)CONFIG_ITEM.SHAREDSTATUS; Self.sharedStatus = value; } }
        public int Status { get { return Self.status.GetValueOrDefault(); } set { EditFlag |= (int)CONFIG_ITEM.STATUS; Self.status = value; } }
        public int TimeFormat { get { return Self.time_format.GetValueOrDefault(); } set { EditFlag |= (int)CONFIG_ITEM.TIME_FORMAT; Self.time_format = value; } }
        /// <summary>
        /// Same rules as FtpValue: getter throws on a null weight, and setting the value clears
        /// timestamp.
        /// </summary>
        public float WeightValue { get { return Self.weight.value; } set { EditFlag |= (int)CONFIG_ITEM.WEIGHT; if (Self.weight == null) { Self.weight = new UsersJson.Weight(); } Self.weight.value = value; Self.weight.timestamp = null; } }
        /// <summary>
        /// Same as FtpUpdate: stores the time as Unix milliseconds.
        /// </summary>
        public DateTime WeightUpdate { get { return Common.Utility.ConvertUnixMilliTimeToDateTime(Self.weight == null || Self.weight.timestamp == null ? 0 : Self.weight.timestamp.Value); } set { EditFlag |= (int)CONFIG_ITEM.WEIGHT; if (Self.weight == null) { Self.weight = new UsersJson.Weight(); } Self.weight.timestamp = Common.Utility.ConvertDateTimeToUnixMilliTime(value); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Users"/> class.
        /// </summary>
        public Users()
        {
            Self = new UsersJson();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Users"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public Users(UsersJson json)
        {
            Self = json;
        }

        /// <summary>
        /// Creates an object in UsersJson format to set the CycleComputer side
        /// </summary>
        public UsersJson GetEditableJson()
        {
            // Builds a new object with only the edited fields. Language code, shared status and
            // status are never copied even when their flags are set.
            var json = new UsersJson();
            var result = false;

            if ((EditFlag & (int)CONFIG_ITEM.NICKNAME) != 0)
            {
                json.nickname = Self.nickname;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.GENDER) != 0)
            {
                // Gender.Value throws if the flag is set while gender is null. The setter always
                // stores a value, so this only happens if Self was changed outside the setters.
                json.gender = Self.gender.Value;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.WEIGHT) != 0)
            {
                // Shares the same Weight and Ftp instances with Self, not copies.
                json.weight = Self.weight;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.FTP) != 0)
            {
                json.ftp = Self.ftp;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.BIRTHDAY) != 0)
            {
                json.birthday = Self.birthday;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.DATE_FORMAT) != 0)
            {
                json.date_format = Self.date_format;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.MEASUREMENT_UNIT) != 0)
            {
                json.measurement_unit = Self.measurement_unit;
                result = true;
            }

            if ((EditFlag & (int)CONFIG_ITEM.TIME_FORMAT) != 0)
            {
                json.time_format = Self.time_format;
                result = true;
            }
            
            // Null means no field that this method sends has been edited.
            return result ? json : null;
        }

        /// <summary>
        /// Converts to devicetype.
        /// </summary>
        /// <param name="syvoTorDateType">Type of the cyclo sphere date.</param>
        public static DATE_TYPE ConvertToDeviceAppDateType(int syvoTorDateType)
        {
            // Service codes 1, 2 and 3. Any other value falls back to MMDDYYYY, the same as 1.
            switch (syvoTorDateType)
            {
                case 1:
                    return DATE_TYPE.MMDDYYYY;
                case 2:
                    return DATE_TYPE.DDMMYYYY;
                case 3:
                    return DATE_TYPE.YYYYMMDD;
                default:
                    return DATE_TYPE.MMDDYYYY;
            }
        }

        /// <summary>
        /// Converts to system3datetype.
        /// </summary>
        /// <param name="deviceAppDateType">Type of the device application date.</param>
        public static int ConvertToCycleSphereDateType(DATE_TYPE deviceAppDateType)
        {
            // Inverse of ConvertToDeviceAppDateType. Unknown types give 1.
            switch (deviceAppDateType)
            {
                case DATE_TYPE.MMDDYYYY:
                    return 1;
                case DATE_TYPE.DDMMYYYY:
                    return 2;
                case DATE_TYPE.YYYYMMDD:
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Converts to deviceapp unit type.
        /// </summary>
        /// <param name="syvoTorUnitType">Type of the cyclo sphere unit.</param>
        public static UNIT_TYPE ConvertToDeviceAppUnitType(int syvoTorUnitType)
        {
            // 1 is metric and 2 is British. Any other code is treated as metric.
            switch (syvoTorUnitType)
            {
                case 1:
                    return UNIT_TYPE.SI;
                case 2:
                    return UNIT_TYPE.NOT_SI;
                default:
                    return UNIT_TYPE.SI;
            }
        }

        /// <summary>
        /// Converts to system3unittype.
        /// </summary>
        /// <param name="deviceAppUnitType">Type of the device application unit.</param>
        public static int ConvertToCycleSphereUnitType(UNIT_TYPE deviceAppUnitType)
        {
            switch (deviceAppUnitType)
            {
                case UNIT_TYPE.SI:
                    return 1;
                case UNIT_TYPE.NOT_SI:
                    return 2;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Convert to SYSTEM3 side timeformat
        /// </summary>
        /// <param name="timeFormat">system3 24-hour clock format</param>
        public static TWENTYFOUR_HOUR_CLOCK ConvertToSystem3ConfigTimeFormat(int timeFormat)
        {
            // 1 is 24-hour and 2 is 12-hour. Unknown codes default to 24-hour.
            switch(timeFormat)
            {
                case 1:
                    return TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR;
                case 2:
                    return TWENTYFOUR_HOUR_CLOCK.TWELVE;
                default:
                    return TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR;
            }
        }

        public static int ConvertToSyvoTorTimeFormat(TWENTYFOUR_HOUR_CLOCK timeFormat)
        {
            // Every value except TWELVE maps to 1 (24-hour). This is the inverse of
            // ConvertToSystem3ConfigTimeFormat.
            return timeFormat != TWENTYFOUR_HOUR_CLOCK.TWELVE ? 1 : 2;
        }
    }
}
