using System.Linq;
using Xunit;

public class DataTests
{
    [Fact]
    public void J35_DalsReadTheStreamingAssetsTables()
    {
        World.Start();
        DataPower first = World.Dal<DalPower>().GetDataById(1);
        Assert.Equal(1, first.AI);
        Assert.StartsWith("3_", first.Award);
        Assert.Equal(100, World.Dal<DalPower>().GetDatas().Count);

        var maps = World.Dal<DalMap>().GetDataMapsByExploreId(1);
        Assert.Equal(Enumerable.Range(1, 16), maps.Select(m => m.MapId).OrderBy(id => id));

        var market = World.Dal<DalBalckMarket>();
        var rows = market.GetDatas();
        for (int i = 0; i < 500; i++) Assert.Contains(market.GetRandomData(), rows);
    }
}
