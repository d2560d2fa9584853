/// <summary>
/// Maps the garage's car and location numbers to the part table's enums. A location is a slot
/// of the garage's location bar; slot n edits part type n, so the page opens on location 1, the
/// engine.
/// </summary>
public static class GarageHelper
{
	static CarPartData.vehicleClasses[] m_VehicleClasses;
	static CarPartData.carpartType[] m_Locations;

	public static void Init()
	{
		m_VehicleClasses = (CarPartData.vehicleClasses[])System.Enum.GetValues(typeof(CarPartData.vehicleClasses));
		m_Locations = (CarPartData.carpartType[])System.Enum.GetValues(typeof(CarPartData.carpartType));
	}

	/// <summary>
	/// car is Game.comp.selectedCar: 0 compact, 1 sports, 2 utility.
	/// </summary>
	public static CarPartData.vehicleClasses GetVehicleClass(int car)
	{
		if (m_VehicleClasses == null) Init();
		return m_VehicleClasses[car];
	}

	/// <summary>
	/// location is 0..8: chassis, engine, gearbox, tyres, brakes, roof, front, rear, sides.
	/// </summary>
	public static CarPartData.carpartType GetPartType(int location)
	{
		if (m_Locations == null) Init();
		return m_Locations[location];
	}
}
