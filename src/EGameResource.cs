public enum EGameResource
{
	Food,	// smile
	Rage,	// hate
	
	Gold,	// chaos
	Faith,	// faith
	
	/// <summary>
	/// MAX counts the resources above it and is not a resource itself.
	/// </summary>
	MAX

}
