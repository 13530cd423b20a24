using Xunit;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.UI;

public class UIConcurrentObservableCollectionTests
{
    [Fact]
    public void ConcurrentAdds_KeepEachThreadsOrder_AndLoseNothing()
    {
        const int threads = 4, perThread = 500;
        var collection = new UIConcurrentObservableCollection<(int Thread, int Index)>();

        Parallel.For(0, threads, new ParallelOptions { MaxDegreeOfParallelism = threads }, t =>
        {
            for (int i = 0; i < perThread; i++)
                collection.Add((t, i));
        });

        var items = collection.ToList();
        Assert.Equal(threads * perThread, collection.Count);
        Assert.Equal(threads * perThread, items.Count);
        for (int t = 0; t < threads; t++)
            Assert.Equal(Enumerable.Range(0, perThread), items.Where(item => item.Thread == t).Select(item => item.Index));
    }
}
