/*
 * Turns a click on any generated item container into one ItemClick event that carries both the
 * container and the data item behind it. Each container is a ClickingSelectorItem. Preparing a
 * container subscribes to its Click event, and clearing it unsubscribes, so reused or removed
 * containers stop reporting. The shared click handler passes the sender to the raising method,
 * which looks up the matching item through the ItemContainerGenerator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelraZo.Modules.Games.Controls
{
    /// <summary>
    ///     Create a Selector which raise a <see cref="ItemClick" /> event.
    /// </summary>
    public class ClickingSelector : Selector
    {
        /// <summary>
        ///     Occurs when a <see cref="ClickingSelectorItem" /> is clicked.
        /// </summary>
        public event EventHandler<ClickingSelectorItemClickEventArgs> ItemClick;

        private void RaiseItemClick(ClickingSelectorItem clickedItemContainer)
        {
            // Copying the delegate into a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation.
            EventHandler<ClickingSelectorItemClickEventArgs> eh = ItemClick;
            if (eh != null)
            {
                var eventArgs = new ClickingSelectorItemClickEventArgs();
                eventArgs.ClickedItemContainer = clickedItemContainer;
                // ItemFromContainer returns the item this container was generated for, so handlers
                // get the data item (for example a Color taken from ItemsSource) rather than the
                // visual.
                eventArgs.ClickedItem = ItemContainerGenerator.ItemFromContainer(clickedItemContainer);
                eh(this, eventArgs);
            }
        }

        #region Constructors

        static ClickingSelector()
        {
            // Overriding the default style key makes a theme style keyed on ClickingSelector
            // supply the template, instead of the base Selector style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ClickingSelector),
                new FrameworkPropertyMetadata(typeof (ClickingSelector)));
        }

        #endregion

        #region Methods

        #region Overriden

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a ClickingSelectorItem, which is what lets the
            // preparation step below attach to its Click event.
            return new ClickingSelectorItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var cSelectorItem = element as ClickingSelectorItem;
            if (cSelectorItem != null)
            {
                cSelectorItem.Click += OnClickingSelectorItemClick;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var cSelectorItem = element as ClickingSelectorItem;
            if (cSelectorItem != null)
            {
                // Removing the handler on clear stops a reused or discarded container from raising
                // ItemClick twice or for a stale item.
                cSelectorItem.Click -= OnClickingSelectorItemClick;
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        private void OnClickingSelectorItemClick(object sender, EventArgs e)
        {
            // Only a ClickingSelectorItem sender raises ItemClick; any other sender is ignored.
            var clickedItemContainer = sender as ClickingSelectorItem;
            if (clickedItemContainer != null)
                RaiseItemClick(clickedItemContainer);
        }

        #endregion
    }

    /// <summary>
    ///     Provide data for <see cref="ClickingSelector.ItemClick" /> event.
    /// </summary>
    public class ClickingSelectorItemClickEventArgs : EventArgs
    {
        public ClickingSelectorItem ClickedItemContainer { get; set; }

        public object ClickedItem { get; set; }
    }
}
