/// <summary>
/// Chassis classes and the utility chassis indices that code tests by number.
/// </summary>
public static class Chassis
{
	// The same numbers as CarPartData.vehicleClasses and Game.comp.selectedCar.
	public enum Type
	{
		Compact = (int)CarPartData.vehicleClasses.C_Compact,
		Sports = (int)CarPartData.vehicleClasses.C_Sports,
		Utility = (int)CarPartData.vehicleClasses.C_Utility
	}

	// Indices of the C_Utility chassis in TG_CarAssets (CarCamera tests 1, 3 and 7 too).
	public enum ChassisTypes
	{
		Pickup,
		Motorhome,
		UFO,
		WhiteVan,
		Minibus,
		IceCreamVan,
		Hearse,
		Tractor
	}
}
