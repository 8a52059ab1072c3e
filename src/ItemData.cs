using System.Collections.Generic;
/// <summary>
/// State of one marketplace item: whether it is available and the upgrade level of each of its
/// stats, in the order ItemUpgrade lists the stats of that item.
/// </summary>
public class ItemData
{
	public class Stat
	{
		public EStatType Type;
		public int Level;
	}

	public EMarketplaceItem MarketItem;
	public bool Available;
	public List<Stat> Stats;

	public ItemData(EMarketplaceItem eMarketItem)
	{
		MarketItem = eMarketItem;
		Stats = new List<Stat>();
		foreach (EStatType eType in new ItemUpgrade(eMarketItem).StatTypes)
		{
			Stat stat = new Stat();
			stat.Type = eType;
			Stats.Add(stat);
		}
	}

	/// <summary>
	/// Returns null when the item has no such stat.
	/// </summary>
	public Stat GetStat(EStatType eType)
	{
		foreach (Stat stat in Stats)
		{
			if (stat.Type == eType)
			{
				return stat;
			}
		}
		return null;
	}
}
