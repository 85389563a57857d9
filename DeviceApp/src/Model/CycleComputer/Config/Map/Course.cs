/*
 * Holds one course file's metadata, builds and recognises sync file names, and maps courses to and
 * from CourceFileInformationTable rows in the cache database. A file name is a cleaned course
 * name, cut to a UTF-8 byte limit, followed by a source tag and a numeric id. The regex helpers
 * detect these names, and the id getters pull the number back out. The registration methods write
 * rows with ChangedFlag set to 1, and ClearChangedFlag writes the course back with 0. DeleteCourse
 * removes the database row before it touches the file, and then returns the list re-read through
 * GetCourseList.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DeviceApp.Common;
using DeviceApp.Model.DataProvider;
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.CycleComputer.Config.Map
{
    /// <summary>
    /// コース情報
    /// </summary>
    public class Course
    {
        /// <summary>
        /// Sqliteに登録するための自動インクリメントID
        /// </summary>
        public int AutoIncrementId { get; set; }

        /// <summary>
        /// バイクコンピュータの識別ID(0-99),SDMからは番号が付与されていないので新規番号を設定する必要あり
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// コース名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// コースの提供サービスサイト
        /// </summary>
        public COURSE_SOURCE Sourse { get; set; }

        /// <summary>
        /// コース全長 unit[m]
        /// </summary>
        public uint Distance { get; set; }

        /// <summary>
        /// コース上昇標高 unit[m]
        /// </summary>
        public int Elevation { get; set; }

        /// <summary>
        /// コースのファイル名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// コースファイルのフルパス
        /// </summary>
        public string FilePath
        {
            // Rebuilt on every read from the course directory and FileName, so changing FileName
            // moves the path too.
            get { return Path.Combine(DeviceAppPath.GetCourseDirectory(), FileName); }
        }

        /// <summary>
        /// 該当サービスサイト上でのコース最終更新日
        /// </summary>
        public string UpdatedAt { get; set; }

        /// <summary>
        /// アップロード済みかを判別するための移動済みフラグ
        /// </summary>
        public uint ChangedFlag { get; set; }

        /// <summary>
        /// Counted in UTF-8 bytes, not characters; CutCourseName enforces it.
        /// </summary>
        public const int CourseNameSizeMax = 130;

        public Course() { }

        /// <summary>
        /// ファイル名に利用できない文字を除去した文字列を返す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ToCleanFileName(string fileName)
        {
            // The invalid set depends on the platform, and each of its characters is removed
            // wherever it occurs. For example, "a/b" becomes "ab" because '/' is in the set.
            char[] invalids = Path.GetInvalidFileNameChars();

            string cleanFileName = fileName;
            foreach (char c in invalids)
            {
                cleanFileName = cleanFileName.Replace(c.ToString(), "");
            }

            return cleanFileName;
        }

        /// <summary>
        /// コース名が一定以上の文字数ならば、削除しその文字列を返す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string CutCourseName(string fileName)
        {
            // Drops one UTF-16 char at a time from the end until the UTF-8 size is at most 130
            // bytes. A name of 50 three-byte characters (150 bytes) ends at 43 characters (129
            // bytes). An empty name is returned unchanged.
            while (CourseNameSizeMax < Encoding.UTF8.GetByteCount(fileName))
            {
                fileName = fileName.Substring(0, fileName.Length - 1);
            }
            return fileName;
        }

        /// <summary>
        /// Strava用の拡張子付きのファイル名を生成し返す
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseName"></param>
        /// <returns></returns>
        public static string GenerateFileNameForStrava(string courseId, string courseName)
        {
            // Only the name part is cleaned and cut; the suffix is appended afterwards. For
            // example, ("123", "My Ride") gives "My Ride_strava123.tcx".
            return CutCourseName(ToCleanFileName(courseName)) + "_strava" + courseId + ".tcx";
        }

        /// <summary>
        /// Ride with GPS用の拡張子付きのファイル名を生成し返す
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseName"></param>
        /// <returns></returns>
        public static string GenerateFileNameForRideWithGps(string courseId, string courseName)
        {
            // Same layout as the Strava name, with the "_ridewithgps" tag before the id.
            return CutCourseName(ToCleanFileName(courseName)) + "_ridewithgps" + courseId + ".tcx";
        }

        /// <summary>
        /// ファイル名にサンクコースの拡張子が付いているかを確認する
        /// /sdcard/COURSE/GPX_TCXDATA/%s_strava%d.tcx
        /// /sdcard/COURSE/GPX_TCXDATA/%s_ridewithgps%d.tcx
        /// /sdcard/COURSE/GPX_TCXDATA/%s_import%d.tcx
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsSyncFileName(string fileName)
        {
            // True when any one of the three patterns matches anywhere in the name.
            if (IsStravaFileName(fileName) || IsRideWithGpsFileName(fileName) || IsImportFileName(fileName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ファイル名が、Strava用の拡張子になっているかを確認する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsStravaFileName(string fileName)
        {
            // The match is unanchored and case-insensitive, so "Hill_STRAVA12.tcx" counts as a
            // Strava name.
            return Regex.Match(fileName, @"_strava[0-9]+.tcx", RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// ファイル名が、Ride with GPS用の拡張子かになっているかを確認する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsRideWithGpsFileName(string fileName)
        {
            return Regex.Match(fileName, @"_ridewithgps[0-9]+.tcx", RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// ファイル名が、インポート時の拡張子になっているかを確認する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsImportFileName(string fileName)
        {
            // Imported files may be TCX or FIT, and either extension is accepted.
            var tcxImport = Regex.Match(fileName, @"_import[0-9]+.tcx", RegexOptions.IgnoreCase);
            var fitImport = Regex.Match(fileName, @"_import[0-9]+.fit", RegexOptions.IgnoreCase);
            return (tcxImport.Success || fitImport.Success);
        }

        public Course(string id,
            string name,
            COURSE_SOURCE sourse,
            uint distance,
            int elevation,
            string filePath,
            string updatedAt)
        {
            this.Id = id;
            this.Name = name;
            this.Sourse = sourse;
            this.Distance = distance;
            this.Elevation = elevation;
            // Only the file-name part of filePath is kept, so FilePath later resolves it under the
            // course directory whatever folder it came from.
            this.FileName = Path.GetFileName(filePath);
            this.UpdatedAt = updatedAt;
            this.ChangedFlag = 1;//wifi経由で取得したものには漏れなく１をいれておく。(=同期する対象)

        }

        /// <summary>
        /// Returns the id digits, or "" when the source is not Strava or the name does not match.
        /// Matching here is case-sensitive. For "Loop2_strava98765.tcx", the first regex isolates
        /// "_strava98765.tcx", so the "2" in the name is skipped and "98765" is returned.
        /// </summary>
        public string GetStravaCourseId()
        {
            if (Sourse != COURSE_SOURCE.STRAVA)
            {
                Logger.W("illegal sourse:" + Sourse.ToString());
                return "";
            }
            else
            {
                //トリップ名0-9,様々な文字列があるかもしれないのを考慮して
                //"_strava"で絞った後、0-9で
                var match = Regex.Match(FileName, @"_strava[0-9]+\.tcx");
                if (!match.Success)
                {
                    return "";
                }
                var number = Regex.Match(match.Value, @"[0-9]+");
                if (!number.Success)
                {
                    return "";
                }
                return number.Value;
            }
        }

        /// <summary>
        /// Works like GetStravaCourseId, using the "_ridewithgps" tag and requiring RIDE_WITH_GPS
        /// as the source.
        /// </summary>
        public string GetRideWithGPSCourseId()
        {
            if (Sourse != COURSE_SOURCE.RIDE_WITH_GPS)
            {
                Logger.W("illegal sourse:" + Sourse.ToString());
                return "";
            }
            else
            {
                //トリップ名0-9,様々な文字列があるかもしれないのを考慮して
                //"_ridewithgps"で絞った後、0-9で
                var match = Regex.Match(FileName, @"_ridewithgps[0-9]+\.tcx");
                if (!match.Success)
                {
                    return "";
                }
                var number = Regex.Match(match.Value, @"[0-9]+");
                if (!number.Success)
                {
                    return "";
                }
                return number.Value;
            }
        }

        public string FileHashString()
        {
            // Hashes the file contents at FilePath, not the metadata.
            return Model.Common.Utility.FileSha1(FilePath);
        }

        /// <summary>
        /// コースのリストをSQLite Course DBへ書き込む
        /// </summary>
        /// <param name="courses"></param>
        /// <returns></returns>
        public static bool RegisterCourses(List<Course> courses)
        {
            try
            {
                // RegisterCourse swallows its own exceptions and returns false, so this throw is
                // what turns a failed row into an exception out of the transaction delegate. The
                // outer catch logs it and returns false. An empty list returns true.
                DataProviderAccessor.GetCacheDataProvider().UsingTransaction(provider =>
                {
                    foreach (Course crs in courses)
                    {
                        if (!RegisterCourse(crs))
                        {
                            throw new Exception("Course Register Error : (" + crs.FileName + ")");
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 転送などで更新を行った時に、移動済みフラグを戻す
        /// </summary>
        /// <returns></returns>
        public bool ClearChangedFlag()
        {
            try
            {
                // The in-memory flag is set to 0 before the write and stays 0 even if the write
                // fails or throws.
                this.ChangedFlag = 0;

                // Every field is copied, including AutoIncrementId, so the written row matches
                // this course except for the cleared flag.
                var row = new CourceFileInformationTable();
                row.AutoIncrementId = this.AutoIncrementId;
                row.Id = this.Id;
                row.Name = this.Name;
                row.FileName = this.FileName;
                row.Distance = this.Distance;
                row.Elevation = this.Elevation;
                row.Sourse = this.Sourse;
                row.UpdatedAt = this.UpdatedAt;
                row.ChangedFlag = this.ChangedFlag;

                return DataProviderAccessor.GetCacheDataProvider().RegisterCourseFileInformation(row);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The stored flag is 1 whatever course.ChangedFlag holds, and the course object itself is
        /// not modified.
        /// </summary>
        public static bool RegisterCourse(Course course)
        {
            try
            {
                var row = new CourceFileInformationTable();
                row.AutoIncrementId = course.AutoIncrementId;
                row.Id = course.Id;
                row.Name = course.Name;
                row.FileName = course.FileName;
                row.Distance = course.Distance;
                row.Elevation = course.Elevation;
                row.Sourse = course.Sourse;
                row.UpdatedAt = course.UpdatedAt;
                row.ChangedFlag = 1;//与えられたものには漏れなく１をいれておく。(=同期する対象)

                return DataProviderAccessor.GetCacheDataProvider().RegisterCourseFileInformation(row);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// DBへ登録されているコース一覧を返す
        /// </summary>
        /// <returns></returns>
        public static List<Course> GetCourseList()
        {
            // If reading fails partway, the exception is logged and the courses added so far are
            // returned, which may be an empty list.
            var list = new List<Course>();
            try
            {
                foreach (var row in DataProviderAccessor.GetCacheDataProvider().GetRegisteredCourseFileInformations())
                {
                    var course = new Course();
                    course.AutoIncrementId = row.AutoIncrementId;
                    course.Id = row.Id;
                    course.Name = row.Name;
                    course.FileName = row.FileName;
                    course.Distance = row.Distance;
                    course.Elevation = row.Elevation;
                    course.Sourse = row.Sourse;
                    course.ChangedFlag = row.ChangedFlag;
                    course.UpdatedAt = row.UpdatedAt;

                    list.Add(course);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return list;
        }

        /// <summary>
        /// ファイルとDB上でのコース情報(DataProvider)を削除し、新しいコースリストを返す
        /// </summary>
        /// <param name="course"></param>
        /// <returns></returns>
        public static List<Course> DeleteCourse(Course course)
        {
            try
            {
                // UpdatedAt and ChangedFlag are not copied into the row used for deletion.
                var row = new CourceFileInformationTable();
                row.AutoIncrementId = course.AutoIncrementId;
                row.Id = course.Id;
                row.Name = course.Name;
                row.FileName = course.FileName;
                row.Distance = course.Distance;
                row.Elevation = course.Elevation;
                row.Sourse = course.Sourse;

                // The file is deleted only when the database delete reports success. A false
                // result leaves the file in place and raises no error.
                if (DataProviderAccessor.GetCacheDataProvider().DeleteCourseFileInformation(row))
                {
                    // DB削除の成功後は、ファイル削除
                    File.Delete(course.FilePath);
                }
                // Written whenever no exception occurs, whether or not the row was deleted.
                DebugModeUtility.WriteILog("Delete course file from DB." + Environment.NewLine
                       + string.Format("From[{0}] Name[{1}]", course.Sourse, course.FileName));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            // Re-read from the database in every case, so the caller gets the stored state even
            // after a failure.
            return GetCourseList();
        }
    }
}
