/*
 * Each test calls a static rule of DefragService on DefragItem lists built by Item, with no
 * service instance involved. The rules cover how an item's DefragSupported and State decide the
 * overall task state, the all-SSD flag and the count, and which items a run selects with or
 * without a path. They also cover how removed entries are filtered out of the listed ones, and how
 * ApplyDefragResult fills an item. The end time is passed in rather than read from a clock, so the
 * elapsed time can be checked exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster;
using MelraZo.Services.Booster.Model;
using Xunit;

namespace MelraZo.Tests.Booster
{
    /// <summary>
    /// Which defrag items DefragService runs, counts and lists, and how a run's result lands in the item.
    /// </summary>
    public class DefragRulesTests
    {
        /// <summary>
        /// Name and TargetPath both get the path, so the path is also the value SelectDefragTargets
        /// matches and the assertions read back.
        /// </summary>
        private static DefragItem Item(string path, bool supported, TaskStates state)
        {
            return new DefragItem { Name = path, TargetPath = path, DefragSupported = supported, State = state };
        }

        /// <summary>
        /// The unsupported "ssd" item is Ready in both rows, yet the first row expects Completed,
        /// so only supported items decide the state; one supported item still Ready keeps the whole
        /// task Ready.
        /// </summary>
        [Theory]
        [InlineData(TaskStates.Completed, TaskStates.Completed, TaskStates.Completed)]
        [InlineData(TaskStates.Completed, TaskStates.Ready, TaskStates.Ready)]
        public void TheTaskIsCompleted_OnceEverySupportedItemIs(TaskStates first, TaskStates second, TaskStates expected)
        {
            var items = new[] { Item("a", true, first), Item("b", true, second), Item("ssd", false, TaskStates.Ready) };

            Assert.Equal(expected, DefragService.GetTaskState(items));
        }

        [Fact]
        public void WithNoSupportedItem_TheTaskStaysReady_AndAllIsSSD()
        {
            // The only item is Completed but unsupported, and GetTaskState still gives Ready, so
            // Completed counts only on supported items.
            var items = new[] { Item("ssd", false, TaskStates.Completed) };

            Assert.Equal(TaskStates.Ready, DefragService.GetTaskState(items));
            Assert.True(DefragService.IsAllSSD(items));
            // An empty list is not all-SSD, so IsAllSSD needs at least one item as well as none
            // supported.
            Assert.False(DefragService.IsAllSSD(new DefragItem[0]));
            Assert.Equal(0, DefragService.CountDefragable(items));
        }

        [Fact]
        public void DefragAll_TakesTheSupportedItemsNotYetDone_AndOneItemIsFoundByPath()
        {
            var items = new List<DefragItem>
            {
                Item(@"C:\Games\A", true, TaskStates.Ready),
                Item(@"C:\Games\B", true, TaskStates.Completed),
                Item(@"D:\Games\C", false, TaskStates.Ready),
            };

            // A null path selects the supported items not yet Completed; here that is only A,
            // since B is done and C is unsupported.
            Assert.Equal(new[] { @"C:\Games\A" }, DefragService.SelectDefragTargets(items, null).Select(i => i.TargetPath));
            // Counts the same single item the null selection took.
            Assert.Equal(1, DefragService.CountDefragable(items));
            // With a path, the match ignores case and ignores the Completed state: B is selected
            // although the null selection skipped it.
            Assert.Equal(@"C:\Games\B", DefragService.SelectDefragTargets(items, @"c:\games\b").Single().TargetPath);
            // A path naming an unsupported item gives an empty selection, not an exception.
            Assert.Empty(DefragService.SelectDefragTargets(items, @"D:\Games\C"));
        }

        [Fact]
        public void ItemsTheUserRemoved_AreNotListedAgain()
        {
            var listed = new DefragCollection
            {
                new Defrag { Name = "A", Target = @"C:\Games\A" },
                new Defrag { Name = "B", Target = @"C:\Games\B" },
            };
            // The Names match and the Targets differ only in case, and A is still dropped from the
            // listed items.
            var removed = new RemovedDefragItemList { new RemovedDefragItem { Name = "A", Target = @"c:\games\a" } };

            Assert.Equal(new[] { "B" }, DefragService.FilterRemoved(listed, removed).Select(d => d.Name));
        }

        [Fact]
        public void AFinishedRun_FillsTheItem()
        {
            var item = Item("a", true, TaskStates.Processing);
            item.StartAt = new DateTime(2020, 1, 1, 10, 0, 0);
            // The counts arrive as strings and are parsed into numbers; the elapsed time below
            // still comes out although this StartAt text is not a time.
            var result = new DefragResult { TotalFiles = "120", FragmentBefore = "17", FragmentAfter = "2", StartAt = "not a time" };

            // The end time is 30 seconds after item.StartAt, which gives the ElapsedTiem of 30
            // seconds asserted below.
            DefragService.ApplyDefragResult(item, result, new DateTime(2020, 1, 1, 10, 0, 30));

            Assert.Equal(TaskStates.Completed, item.State);
            Assert.Equal(100, item.DefragProcess);
            Assert.Equal(120, item.TotalFileCount);
            Assert.Equal(17, item.FragmentedCountBefore);
            Assert.Equal(2, item.FragmentedCountAfter);
            Assert.Equal(TimeSpan.FromSeconds(30), item.ElapsedTiem);
        }
    }
}
