/*
 * Stores and reads a navigation's NavigationActions value inside its NavigationParameters, under
 * one fixed key, as a NavigationActionWrapper. The NavigationContext and journal-entry overloads
 * forward to the parameters overloads, so every overload reads and writes the same key. Reading
 * falls back to NavigationActions.New whenever no value is stored.
 */
using Microsoft.Practices.Prism.Regions;
namespace MelraZo.Common.Navigation
{
    public static class NavigationActionEx
    {
        #region Key 常量

        private const string NavigationActionKey = "NavigationAction";

        #endregion

        #region NavigationContext

        public static NavigationActions GetNavigationAction(this NavigationContext context)
        {
            return GetNavigationAction(context.Parameters);
        }

        public static void SetNavigationAction(this NavigationContext context, NavigationActions value)
        {
            SetNavigationAction(context.Parameters, value);
        }

        #endregion

        #region IRegionNavigationJournalEntry

        /// <summary>
        /// A journal entry with no parameters counts as a new navigation.
        /// </summary>
        public static NavigationActions GetNavigationAction(this IRegionNavigationJournalEntry entry)
        {
            var paras = entry.Parameters;
            if (paras == null)
            {
                return NavigationActions.New;
            }
            return GetNavigationAction(paras);
        }

        /// <summary>
        /// When the entry has no parameters, a new parameters object is created and attached to it
        /// so the action has somewhere to live.
        /// </summary>
        public static void SetNavigationAction(this IRegionNavigationJournalEntry entry, NavigationActions value)
        {
            var paras = entry.Parameters;
            if (paras == null)
            {
                paras = entry.Parameters = new NavigationParameters();
            }

            SetNavigationAction(paras, value);
        }

        #endregion

        #region NavigationParameters

        /// <summary>
        /// Anything under the key that is not a wrapper holding a value, including a missing entry,
        /// reads as New.
        /// </summary>
        public static NavigationActions GetNavigationAction(this NavigationParameters parameters)
        {
            var navigationState = parameters[NavigationActionKey] as NavigationActionWrapper;
            if (navigationState == null || !navigationState.NavigationAction.HasValue)
            {
                return NavigationActions.New;
            }
            return navigationState.NavigationAction.Value;
        }

        /// <summary>
        /// An existing wrapper is updated in place rather than replaced, so anything holding that
        /// same wrapper sees the new action.
        /// </summary>
        public static void SetNavigationAction(this NavigationParameters parameters, NavigationActions value)
        {
            var navigationState = (parameters[NavigationActionKey] as NavigationActionWrapper);
            if (navigationState == null)
            {
                navigationState = new NavigationActionWrapper();
                parameters.Add(NavigationActionKey, navigationState);
            }
            navigationState.NavigationAction = value;
        }

        #endregion
    }
}
