// Game interface: anything that accepts a bulk load (dirt, concrete) from a dropper or a scoop.

public interface IResourceContainer
{
	/// <summary>
	/// Takes up to load and returns the amount accepted.
	/// </summary>
	float ReceiveLoad(float load);

	/// <summary>
	/// Takes up to load of prod, recording the construction (building id, -1 for none) it came from,
	/// and returns the amount accepted.
	/// </summary>
	float ReceiveLoad(float load, Product prod, int building = -1);
}
