/*
 * Carries a user feedback submission through a Prism interaction request: a category, subject and
 * description, whether to attach a log file, whether it is a crash report, and a view width. All
 * six properties are plain get/set pairs backed by fields, with no validation and no change
 * notification, so a view bound to them won't see later changes made in code.
 */
using MelraZo.Interfaces.Account.Model;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.ViewModels
{
    public class FeedbackNotification : Notification
    {
        private UserFeedbackCategories _feedbackCategory;
        public UserFeedbackCategories FeedbackCategory
        {
            get { return _feedbackCategory; }
            set { _feedbackCategory = value; }
        }

        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private bool _isSendLogFile;
        public bool IsSendLogFile
        {
            get { return _isSendLogFile; }
            set { _isSendLogFile = value; }
        }

        private bool _isCrashReport;
        public bool IsCrashReport
        {
            get { return _isCrashReport; }
            set { _isCrashReport = value; }
        }

        private double _viewWidth;
        public double ViewWidth
        {
            get { return _viewWidth; }
            set { _viewWidth = value; }
        }
    }
}
