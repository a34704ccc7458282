/// <summary>
/// The four animal kinds, numbered from 0 in declared order.
/// </summary>
public enum AnimalType
{
	BOAR,
	DEER,
	SHEEP,
	COW,
}
