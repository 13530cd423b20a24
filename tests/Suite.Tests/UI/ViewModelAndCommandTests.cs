/*
 * Small behaviour checks for the UI library: a view model's change notice, DelegateCommand used
 * through ICommand, AsyncDataUpdater after a failing round, and Base64Container round-tripping
 * mixed values. The remaining tests cover the chart value types, their converter, a filter and
 * histogram counting. Each test builds its object directly and compares it with fixed expected
 * values.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xunit;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Charts;

namespace Suite.Tests.UI;

public class ViewModelAndCommandTests
{
    [Fact]
    public void PropertyChange_IsRaisedOnce_AndNotForAnEqualValue()
    {
        var viewModel = new UIToolBarIconItemViewModel();
        var raised = new List<string?>();
        ((INotifyPropertyChanged)viewModel).PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        viewModel.ToolTip = "tip";
        // Assigning the same value a second time must raise nothing, so a single name is expected.
        viewModel.ToolTip = "tip";

        Assert.Equal(new[] { nameof(UIToolBarIconItemViewModel.ToolTip) }, raised);
    }

    [Fact]
    public void DelegateCommand_AsICommand_ChecksAndRunsWithItsParameter()
    {
        object? executedWith = null;
        // The predicate accepts only ints, so "text" is refused, and 5 is both accepted and passed
        // to the action.
        ICommand command = new DelegateCommand(p => executedWith = p, p => p is int);

        Assert.False(command.CanExecute("text"));
        Assert.True(command.CanExecute(5));
        command.Execute(5);

        Assert.Equal(5, executedWith);
    }

    private sealed class Note : IAsyncDataUpdaterNotification
    {
        public long Timestamp { get; } = DateTime.Now.Ticks;
    }

    [Fact]
    public async Task AsyncDataUpdater_AfterAFailingRound_HandlesLaterNotificationsAndDisposes()
    {
        var rounds = 0;
        using var laterRoundHandled = new ManualResetEventSlim();
        // The handler throws on its first call and signals the event on any later one. The counter
        // is updated with Interlocked so the test thread sees the updater's count.
        var updater = new AsyncDataUpdater<object, Note>(_ => new object(), (_, _, _) =>
        {
            if (Interlocked.Increment(ref rounds) == 1)
                throw new InvalidOperationException("the first round fails");
            laterRoundHandled.Set();
            return Task.CompletedTask;
        }, _ => { }, 1, EUIThreadIdleType.Asynchronous);

        updater.EnqueueNotification(new Note());
        // Waits up to 5 s for the first round to begin before enqueuing the second notification.
        Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref rounds) > 0, 5000));
        updater.EnqueueNotification(new Note());

        Assert.True(laterRoundHandled.Wait(5000));
        // Dispose runs on a pool thread and must finish within 5 s. If WhenAny returned the delay
        // task instead, Dispose hung.
        var dispose = Task.Run(updater.Dispose);
        Assert.Same(dispose, await Task.WhenAny(dispose, Task.Delay(5000)));
    }

    private enum Shade { Light, Dark }

    [Fact]
    public void Base64Container_ReadsBackAValueOfAnotherAssembly_AndTheValuesAfterANestedArray()
    {
        // Shade is declared in this test assembly, and the nested array sits at index 1. Reading
        // index 2 checks that values after an array are still found.
        var text = Base64Container.CreateFromValues(Shade.Dark, new object[] { 1, 2 }, "after").Base64String;

        var container = Base64Container.CreateFromBase64String(text);

        Assert.Equal(Shade.Dark, container.GetValue(0, Shade.Light));
        Assert.Equal("after", container.GetValue(2, string.Empty));
    }

    [Fact]
    public void RasterXFilter_WithOffsetValidIndexes_KeepsThePointOfEachColumn()
    {
        // Ten points with x = y = 0..9, whose valid indexes run 5..14. The test expects all ten
        // indexes to remain after filtering, in any order.
        IUIChartPointsData data = new UIChartPointsData(Enumerable.Range(0, 10).Select(x => new UIChartPoint(x, x)), Enumerable.Range(5, 10));

        UIChartFilters.RasterXFilter(data, 100, true, 5);

        Assert.Equal(Enumerable.Range(5, 10), data.ValidIndexes.OrderBy(i => i));
    }

    [Fact]
    public void ChartFittingInfo_CanBeCreatedAndCompared()
    {
        var fitting = new UIChartFittingInfo(1, 2, 3, 4, 5, 6);

        Assert.True(fitting == new UIChartFittingInfo(1, 2, 3, 4, 5, 6));
        Assert.True(fitting != UIChartFittingInfo.NoFitting);
    }

    [Fact]
    public void ChartMinMax_ComparesByValue_AndChecksContainment()
    {
        Assert.True(new UIChartMinMax(0f, 10f) == new UIChartMinMax(0f, 10f));
        // The range 2..3 lies inside 0..10.
        Assert.True(new UIChartMinMax(0f, 10f).Contains(new UIChartMinMax(2f, 3f)));
    }

    [Fact]
    public void ChartPoint_ComparesByValue_AndReadsBackANegativeCoordinate()
    {
        var converter = TypeDescriptor.GetConverter(typeof(UIChartPoint));

        Assert.True(new UIChartPoint(1.5f, -2f) == new UIChartPoint(1.5f, -2f));
        // The point is converted to an invariant string and back, and the negative -2 must survive
        // the round trip.
        Assert.Equal(new UIChartPoint(1.5f, -2f), converter.ConvertFromInvariantString(converter.ConvertToInvariantString(new UIChartPoint(1.5f, -2f))!));
    }

    [Fact]
    public void HistogramSeries_FromBinIndexes_CountsFromTheMinimumBin()
    {
        // Bin indexes 5, 6, 6, 7 over the range 5..7 give counts of 1 for bin 5, 2 for bin 6 and 1
        // for bin 7, listed from the minimum bin.
        var series = new UIHistogramSeries(new ulong[] { 5, 6, 6, 7 }, 5, 7);

        Assert.Equal(new ulong[] { 1, 2, 1 }, series.ToList());
    }
}
