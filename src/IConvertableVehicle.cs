// Game interface: a vehicle that a construction site can take over as a static site machine (the site crane).

public interface IConvertableVehicle
{
	/// <summary>
	/// Links the vehicle to the site it serves; null unlinks it.
	/// </summary>
	void ConnectWithArea(OnMapArea area);

	/// <summary>
	/// true: unpack into the static (working) form; false: pack back into the drivable form.
	/// </summary>
	void Convert(bool toStatic);
}
