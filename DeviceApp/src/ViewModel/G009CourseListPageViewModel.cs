/*
 * Turns the stored course list into display rows and deletes a course after the user confirms.
 * Refresh reloads both the Course list and the bound CourseContactList. DeleteCommand records the
 * tapped row, and OnDeletButton finds the matching Course by file path. Refresh must therefore run
 * before a delete can find anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Refractored.XamForms.PullToRefresh;

using DeviceApp.Resource;
using DeviceApp.Model;

using DeviceApp.Model.CycleComputer.Config.Map;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Lists stored routes, marks those already sent to the device with a leading "* ", and deletes
    /// only routes whose source is IMPORT after the user confirms.
    /// </summary>
    public class G009CourseListPageViewModel
    {
        /// <summary>
        /// deleteTarget is the tapped display row and deleteTargetCourse is the Course matched to
        /// it. onDeleteButtonClicked needs both.
        /// </summary>
        private CourseContacts deleteTarget;
        private Course deleteTargetCourse;
        /// <summary>
        /// Holds the Course objects from the last Refresh. It starts empty, so IsCourseNotFound
        /// returns true until a refresh finds courses.
        /// </summary>
        List<Course> courseContacts = new List<Course>();

        public ObservableCollection<CourseContacts> CourseContactList { get; } = new ObservableCollection<CourseContacts>();

        private IReadOnlyList<string> uploadedCourseList;

        /// <summary>
        /// The uploaded list holds file names that are compared with Course.FileName. A null list
        /// counts as nothing uploaded.
        /// </summary>
        public G009CourseListPageViewModel(IReadOnlyList<string> uploadedList)
        {         
            uploadedCourseList = uploadedList;

            //to delete contacs list

            DeleteCommand = new Command((sender) =>
            {
                deleteTarget = sender as CourseContacts;
                OnDeletButton();
            });
        }

        public void OnAppearing()
        {
                  
        }

        public void OnDisappearing()
        {
            CourseContactList.Clear();

        }

        public async void OnDeletButton()
        {
            // Linear search on file path, where the first match wins.
            for (int i = 0; i < courseContacts.Count; i++)
            {
                if (deleteTarget.filePath == courseContacts[i].FilePath)
                {
                    deleteTargetCourse = courseContacts[i];
                    break;
                }
            }

            // No dialog is shown when no course has been matched.
            if (deleteTargetCourse == null) return;

            // Courses whose source is anything but IMPORT get an information alert only.
            // DisplayAlert with two buttons returns true for OK.
            if (deleteTargetCourse.Sourse != CacheDataProvider.COURSE_SOURCE.IMPORT)
            {
                await Application.Current.MainPage.DisplayAlert(   
                    "", 
                    AppResources.G009CannotDelete,                          
                    AppResources.OK);
            }
            else
            {
                var result = await Application.Current.MainPage.DisplayAlert(
                    "",
                    deleteTarget.CourseName + AppResources.G009AlertLabel,                    
                    AppResources.OK, AppResources.Cancel);

                if (result)
                {
                    onDeleteButtonClicked();
                };
            }

        }

        public void Refresh()
        {
            CourseContactList.Clear();

            courseContacts = Course.GetCourseList();

            for (int i = 0; i < courseContacts.Count; i++)
            {
                var course = courseContacts[i];

                // Each Course is copied into a new row object, so editing a row does not change
                // the Course.
                var trg = new CourseContacts(false);

                // Imported courses are labelled by file name and all others by their stored name.
                if(course.Sourse == CacheDataProvider.COURSE_SOURCE.IMPORT)
                {
                    trg.CourseName = course.FileName;
                } else
                {
                    trg.CourseName = course.Name;
                }

                // For example, an uploaded "ride.gpx" becomes "* ride.gpx". Any other course gets
                // two spaces, so every label has the same prefix length.
                var isUploaded = uploadedCourseList?.Contains(course.FileName) ?? false;
                var numberAttachedName = isUploaded ? "* " : "  ";

                trg.CourseName = numberAttachedName + trg.CourseName;

                trg.Distance = (float)course.Distance;
                trg.Sourse = course.Sourse;
                trg.Elevation = course.Elevation;
                trg.filePath = course.FilePath;

                Console.WriteLine(trg.Distance);

                CourseContactList.Add(trg);

            }
        }

        public bool IsCourseNotFound()
        {
            if (courseContacts.Count == 0)
                return true;
            else
                return false;
        }

        #region delete buttuon

        public ICommand DeleteCommand { get; }

        /// <summary>
        /// The row leaves the bound list before the course is deleted from storage. courseContacts
        /// still holds the Course until the next Refresh.
        /// </summary>
        public void onDeleteButtonClicked()
        {
            CourseContactList.Remove(deleteTarget);
            Course.DeleteCourse(deleteTargetCourse);


        }
        #endregion
    }
}
