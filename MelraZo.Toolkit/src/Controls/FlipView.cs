/*
 * A Selector that shows one item at a time and slides between neighbours, using three template
 * ContentControls that rotate roles as previous, current and next. RefreshViewPort places the
 * three slots at minus one width, zero and plus one width inside PART_Root, fills them with the
 * items around SelectedIndex and resets the root's translation. Changing SelectedIndex starts a
 * storyboard that moves PART_Root one width left or right, and on completion RefreshViewPort runs
 * again to reassign the roles. The Next and Previous commands, the public Next and Pre methods and
 * the mouse wheel all step the index with wrap-around, ignoring requests while a slide is running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelraZo.Toolkit.Controls
{
    public class FlipView : Selector
    {
        #region proper fields

        /// <summary>
        /// The PART_ fields name the slot currently playing each role, while Item1 to Item3 keep
        /// the fixed template elements so roles can rotate without moving content between controls.
        /// </summary>
        private ContentControl PART_CurrentItem;
        private ContentControl Item1;
        private ContentControl PART_PreviousItem;
        private ContentControl Item2;
        private ContentControl PART_NextItem;
        private ContentControl Item3;
        private FrameworkElement PART_Root;
        private FrameworkElement PART_Container;

        #endregion

        #region Command

        private double fromValue;
        private Storyboard lastStory;
        public static RoutedUICommand NextCommand;
        public static RoutedUICommand PreviousCommand;

        #endregion

        /// <summary>
        /// True only while a command changes SelectedIndex. The index-changed callback runs inside
        /// that setter, so command-driven slides take 200 ms, while index changes from elsewhere
        /// jump in a zero-length frame.
        /// </summary>
        private bool enableAnimation;

        #region constructor
        static FlipView()
        {
            NextCommand = new RoutedUICommand("Next", "Next", typeof(FlipView));
            PreviousCommand = new RoutedUICommand("Previous", "Previous", typeof(FlipView));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
            // The default of -1 means nothing is selected. The callback registered here drives
            // every slide.
            SelectedIndexProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));
        }

        public FlipView()
        {
            CommandBindings.Add(new CommandBinding(NextCommand, OnNextExecuted, OnNextCanExecute));
            CommandBindings.Add(new CommandBinding(PreviousCommand, OnPreviousExecuted, OnPreviousCanExecute));
        }

        #endregion


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Item1 = PART_PreviousItem = GetTemplateChild("PART_Item1") as ContentControl;
            Item2 = PART_CurrentItem = GetTemplateChild("PART_Item2") as ContentControl;
            Item3 = PART_NextItem = GetTemplateChild("PART_Item3") as ContentControl;
            PART_Root = GetTemplateChild("PART_Root") as FrameworkElement;
            PART_Container = GetTemplateChild("PART_Container") as FrameworkElement;
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (lastStory == null || lastStory.GetCurrentState() != ClockState.Active)
            {
                // A positive delta (wheel up) goes to the previous item; zero or negative goes to
                // the next.
                if (e.Delta > 0)
                {
                    Pre();
                }
                else
                {
                    Next();
                }
            }
            base.OnPreviewMouseWheel(e);
        }

        public void Pre()
        {
            OnPreviousExecuted(null, null);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshViewPort(SelectedIndex);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (SelectedIndex > -1)
            {
                RefreshViewPort(SelectedIndex);
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FlipView).OnSelectedIndexChanged(e);
        }

        private void OnSelectedIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!EnsureTemplateParts()) return;

            // Out-of-range indices, including -1, start no animation.
            if ((int)e.NewValue >= 0 && (int)e.NewValue < Items.Count)
            {
                var oldValue = (int)e.OldValue;
                var newValue = (int)e.NewValue;
                // The first selection, from nothing to 0, only lays out the slots without sliding.
                if (oldValue == -1 && newValue == 0)
                {
                    RefreshViewPort(0);
                    return;
                }

                // Moving to a higher index slides left by one width, bringing the next slot (at
                // +ActualWidth) into view; a lower index slides right to show the previous slot. A
                // wrap from last to 0 counts as lower, which is why OnNextExecuted first puts item
                // 0 in the previous slot.
                var toValue = ((int)e.OldValue) < ((int)e.NewValue) ? -ActualWidth : ActualWidth;

                RunAnimation(toValue, this.fromValue);
            }
        }

        private void RefreshViewPort(int selectedIndex)
        {
            if (!EnsureTemplateParts()) return;

            var item = GetItemAt(selectedIndex);
            var nextItem = GetItemAt(selectedIndex + 1);
            var previousItem = GetItemAt(selectedIndex - 1);

            // Finds which fixed slot already holds the selected item and rotates roles around it,
            // so the visible item stays where it is after a slide. For example, if Item3 shows it,
            // Item2 becomes previous and Item1 next; if no slot holds it, the earlier roles are
            // kept.
            if (item != null && item == Item1.Content)
            {
                PART_PreviousItem = Item3;
                PART_CurrentItem = Item1;
                PART_NextItem = Item2;
            }
            else if (item != null && item == Item2.Content)
            {
                PART_PreviousItem = Item1;
                PART_CurrentItem = Item2;
                PART_NextItem = Item3;
            }
            else if (item != null && item == Item3.Content)
            {
                PART_PreviousItem = Item2;
                PART_CurrentItem = Item3;
                PART_NextItem = Item1;
            }

            Canvas.SetLeft(PART_PreviousItem, -ActualWidth);
            Canvas.SetLeft(PART_CurrentItem, 0);
            Canvas.SetLeft(PART_NextItem, ActualWidth);

            // A new TranslateTransform starts at X = 0, undoing the slide now that the current
            // slot itself sits at 0.
            PART_Root.RenderTransform = new TranslateTransform();
            PART_CurrentItem.Content = item;
            PART_NextItem.Content = nextItem;
            PART_PreviousItem.Content = previousItem;
        }

        public void RunAnimation(double toValue, double fromValue = 0)
        {
            if (!(this.PART_Root.RenderTransform is TranslateTransform))
            {
                PART_Root.RenderTransform = new TranslateTransform();
            }
            lastStory = GetAnimation(PART_Root, toValue, fromValue);
            // Each storyboard gets its own handler, so every finished slide triggers one layout
            // refresh for the index selected at that moment.
            lastStory.Completed += (s, e) =>
            {
                RefreshViewPort(SelectedIndex);
            };
            lastStory.Begin();
        }

        public Storyboard GetAnimation(DependencyObject target, double to, double from)
        {
            var story = new Storyboard();
            Storyboard.SetTargetProperty(story,
                new PropertyPath("(TextBlock.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(story, target);

            var animation = new DoubleAnimationUsingKeyFrames();

            var key1 = new EasingDoubleKeyFrame(from);
            key1.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut };
            key1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
            var key2 = new EasingDoubleKeyFrame(to);
            key2.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut };
            // A zero-length second key frame makes the storyboard jump straight to its end value.
            key2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(enableAnimation ? 200 : 0));

            animation.KeyFrames.Add(key1);
            animation.KeyFrames.Add(key2);
            story.Children.Add(animation);
            return story;
        }

        #region implement command's methods

        /// <summary>
        /// Returns null for indices outside the list, which leaves the slot beyond either end
        /// empty.
        /// </summary>
        private object GetItemAt(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return null;
            }
            else
            {
                return Items[index];
            }
        }

        private bool EnsureTemplateParts()
        {
            return PART_CurrentItem != null && PART_NextItem != null && PART_PreviousItem != null && PART_Root != null;
        }

        #endregion

        #region implement PreviousCommand's methods

        private void OnPreviousCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnPreviousExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Lists with a single item, and requests made while a slide is running, are ignored.
            if (Items.Count == 1 || (lastStory != null && lastStory.GetCurrentState() == ClockState.Active))
            {
                return;
            }

            this.enableAnimation = true;
            // At the first item, or with nothing selected, wraps to the last. The index rises, so
            // the slide goes left and must reveal the last item in the next slot: with 5 items, 0
            // to 4 gives toValue = -ActualWidth.
            if (SelectedIndex <= 0)
            {
                int index = Items.Count - 1;
                PART_NextItem.Content = GetItemAt(index);
                SelectedIndex = index;
            }
            else
            {
                SelectedIndex--;
            }
            this.enableAnimation = false;
        }

        #endregion

        #region implement NextCommand's methods

        private void OnNextCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public void Next()
        {
            OnNextExecuted(null, null);
        }

        private void OnNextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Items.Count == 1 || (lastStory != null && lastStory.GetCurrentState() == ClockState.Active))
            {
                return;
            }

            this.enableAnimation = true;
            // At the last item, wraps to 0. With 5 items, 4 to 0 lowers the index, so the slide
            // goes right onto the previous slot, which is filled with item 0 first.
            if (SelectedIndex < Items.Count - 1)
            {
                SelectedIndex++;
            }
            else
            {
                PART_PreviousItem.Content = GetItemAt(0);
                SelectedIndex = 0;
            }

            this.enableAnimation = false;
        }

        #endregion
    }
}
