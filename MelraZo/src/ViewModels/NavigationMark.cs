/*
 * Pairs a text key with a page name and carries a notification count. Only NotificationCount
 * raises PropertyChanged, so TextKey and PageName values assigned after construction are not
 * picked up by bindings.
 */
using Microsoft.Practices.Prism.Mvvm;
namespace MelraZo.ViewModels
{
    public class NavigationMark : BindableBase
    {
        private string _textKey;
        private string _pageName;

        public NavigationMark(string textKey, string pageName)
        {
            _textKey = textKey;
            _pageName = pageName;
        }

        public string TextKey
        {
            get { return _textKey; }
            set { _textKey = value; }
        }

        public string PageName
        {
            get { return _pageName; }
            set { _pageName = value; }
        }

        public const string NotificationCountPropertyName = "NotificationCount";
        private int _notificationCount;
        public int NotificationCount
        {
            get { return _notificationCount; }
            set
            {
                // Assigning the same count again raises no notification.
                if (_notificationCount == value)
                {
                    return;
                }
                _notificationCount = value;
                OnPropertyChanged(NotificationCountPropertyName);
            }
        }
    }
}
