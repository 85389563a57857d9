/*
 * Resolves the app's data folders and files, all under the local application data folder, and
 * creates or deletes them. CreateDeviceAppDirectory sets up the core folders at startup. Some
 * getters also create their folder on every call, while others only return a path.
 */
using System.IO;
using System;
using Environment = System.Environment;
using DeviceApp.Common;

namespace DeviceApp.Model
{
    public class DeviceAppPath
    {
        /// <summary>
        /// Creates the folders in a fixed order and stops at the first one that reports failure.
        /// Later folders are then not created.
        /// </summary>
        public static bool CreateDeviceAppDirectory()
        {
            if (!SafeCreateDirectory(GetSQLiteDirectory()))
            {
                return false;
            }

            if (!SafeCreateDirectory(GetWorkoutLogDirectory()))
            {
                return false;
            }

            if (!SafeCreateDirectory(GetDataFieldDirectory()))
            {
                return false;
            }

            if (!SafeCreateDirectory(GetCourseDirectory()))
            {
                return false;
            }

            if (!SafeCreateDirectory(GetMapDirectory()))
            {
                return false;
            }

            if (!SafeCreateDirectory(GetLiveSegmentDirectory()))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// An existing folder counts as success. Exceptions from CreateDirectory are not caught
        /// here, so they reach the caller.
        /// </summary>
        public static bool SafeCreateDirectory(string path)
        {
            if(!Directory.Exists(path))
            {
                if(Directory.CreateDirectory(path) == null)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Deletes recursively, contents included. A folder that does not exist counts as success.
        /// Any exception is logged and returns false.
        /// </summary>
        public static bool DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

            }catch(Exception e)
            {
                Logger.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only builds the path. Nothing here creates the folder.
        /// </summary>
        public static string UnhandledExceptionPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnhandledException");

            }
        }

        public static string GetSQLiteDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DB");
        }

        public static string GetSQLitePath()
        {
            return Path.Combine(GetSQLiteDirectory(), "DeviceApp.db3");
        }
        
        public static string GetWorkoutLogDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Log");
        }

        public static string GetDataFieldDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DataField");
        }

        /// <summary>
        /// Firmware and AGPS folders are neither created here nor in CreateDeviceAppDirectory.
        /// </summary>
        public static string GetFirmwareDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Firmware");
        }

        /// <summary>
        /// This getter, like the LiveSegment, Training and DebugLog getters, creates its folder on
        /// each call. Creation errors are logged and swallowed, so the path is returned even if the
        /// folder could not be made.
        /// </summary>
        public static string GetCourseDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Course");
            CreateDirectory(dir);
            return dir;
        }

        public static string GetMapDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Map");
        }

        public static string GetAGPSDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AGPS");
        }

        public static string AGpsFileFullPath()
        {
            return Path.Combine(GetAGPSDirectory(), "agps.ubx");
        }

        /// <summary>
        /// All members are static, so this private constructor blocks instances.
        /// </summary>
        private DeviceAppPath()
        {
        }

        public static string GetLiveSegmentDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LiveSegment");
            CreateDirectory(dir);
            return dir;
        }

        public static string GetTrainingDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Training");
            CreateDirectory(dir);
            return dir;
        }

        public static string GetDebugLogDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DebugLog");
            CreateDirectory(dir);
            return dir;            
        }

        /// <summary>
        /// An existing folder is left as is. Failures are only logged, so callers cannot tell
        /// whether the folder exists afterwards.
        /// </summary>
        public static void CreateDirectory(string directoryPath)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception e)
            {
                Logger.E(e.ToString());
            }
        }
    }
}
