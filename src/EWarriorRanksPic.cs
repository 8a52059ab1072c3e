/// <summary>
/// Indexes the rank icon textures, three per side, Order first.
/// </summary>
public enum EWarriorRanksPic
{
	Order_Rank1,
	Order_Rank2,
	Order_RankMax,
	
	Chaos_Rank1,
	Chaos_Rank2,
	Chaos_RankMax,
}
