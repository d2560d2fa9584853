/*
 * Holds the nine part records that make up one car of a vehicle class and derives eleven integer
 * stats from them. Init and ModifyPart fill the records through CarPartData lookups and assert
 * that each record has an IDstring. CalcProperties must then be called to refresh the stat array,
 * which GetProperty reads by the index constants. Copy duplicates every record and the stat array
 * into another set. GetSpecialType picks a special from the body parts in a fixed priority order.
 */
using System;
using System.Collections.Generic;

public class PartDataSet
{
	
	/// <summary>
	/// Kept from Init so that ModifyPart can look up replacement parts in the same class.
	/// </summary>
	private CarPartData.vehicleClasses m_VehicleClass;
	public CarPartData.carpartdata chassisData;
	public CarPartData.carpartdata engineData;
	public CarPartData.carpartdata gearboxData;
	public CarPartData.carpartdata tyresData;
	public CarPartData.carpartdata brakesData;
	public CarPartData.carpartdata sidesData;
	public CarPartData.carpartdata frontData;
	public CarPartData.carpartdata rearData;
	public CarPartData.carpartdata roofData;	
	
	/// <summary>
	/// These are indices into m_Properties, and NUM_PROPERTIES sizes that array. A new stat
	/// therefore needs a new index below the count, a larger count and a line in CalcProperties.
	/// </summary>
	public static readonly int POWER = 0;
	public static readonly int DRY_GRIP = 1;
	public static readonly int WET_GRIP = 2;
	public static readonly int ICE_GRIP = 3;
	public static readonly int DRAG = 4;
	public static readonly int BRAKES = 5;
	public static readonly int WEIGHT = 6;
	public static readonly int FRONT_WEIGHT = 7;
	public static readonly int BACK_WEIGHT = 8;
	public static readonly int VIEWER_APPEAL = 9;
	public static readonly int BIG_RED_BUTTON = 10;
	public static readonly int NUM_PROPERTIES = 11;
	
	/// <summary>
	/// Stays all zero until CalcProperties runs, because Init and ModifyPart do not refresh it.
	/// </summary>
	private int[] m_Properties = new int[NUM_PROPERTIES];
	
	/// <summary>
	/// Both sets must be non-null. The vehicle class is copied too, so later ModifyPart calls on
	/// dest look up parts in src's class.
	/// </summary>
	public static void Copy( PartDataSet dest, PartDataSet src )
	{
		dest.m_VehicleClass = src.m_VehicleClass;
		dest.chassisData = src.chassisData;
		dest.engineData = src.engineData;
		dest.gearboxData = src.gearboxData;
		dest.tyresData = src.tyresData;
		dest.brakesData = src.brakesData;
		dest.sidesData = src.sidesData;
		dest.frontData = src.frontData;
		dest.rearData = src.rearData;
		dest.roofData = src.roofData;
		
		// Copies element by element into dest's own array, so a later CalcProperties on either set
		// does not change the other.
		src.m_Properties.CopyTo(dest.m_Properties, 0);
	}
	
	/// <summary>
	/// Every lookup is filtered by vehicleClass, and each of the nine parts is found from its index
	/// and level in partSet. Stats are not recalculated here.
	/// </summary>
	public void Init( CarPartData.vehicleClasses vehicleClass, PartSet partSet )
	{
		m_VehicleClass = vehicleClass;
		
		chassisData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Chassis, vehicleClass, partSet.chassis, partSet.chassisLevel );
		engineData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Engine, vehicleClass, partSet.engine, partSet.engineLevel );
		gearboxData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Gearbox, vehicleClass, partSet.gearbox, partSet.gearboxLevel );
		tyresData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Tyres, vehicleClass, partSet.tyres, partSet.tyresLevel );
		brakesData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Brakes, vehicleClass, partSet.brakes, partSet.brakesLevel );
		sidesData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Sides, vehicleClass, partSet.sides, partSet.sidesLevel );
		frontData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Front, vehicleClass, partSet.front, partSet.frontLevel );
		rearData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Rear, vehicleClass, partSet.rear, partSet.rearLevel );
		roofData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Roof, vehicleClass, partSet.roof, partSet.roofLevel );
		
		// Validate.
		Dev.Assert( !string.IsNullOrEmpty( chassisData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( engineData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( gearboxData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( tyresData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( brakesData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( sidesData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( frontData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( rearData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( roofData.IDstring ) );
	}
	
	public void ModifyPart( CarPartData.carpartType partType, int partIndex, int level )
	{
		// Uses the class stored by Init, so Init must run first. A partType outside the nine cases
		// changes nothing but still runs the checks below.
		CarPartData.vehicleClasses vehicleClass = m_VehicleClass;
		
		switch (partType)
		{
		case CarPartData.carpartType.T_Chassis:
			chassisData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Chassis, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Engine:
			engineData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Engine, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Gearbox:		
			gearboxData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Gearbox, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Tyres:
			tyresData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Tyres, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Brakes:
			brakesData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Brakes, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Sides:
			sidesData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Sides, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Front:
			frontData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Front, vehicleClass,
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Rear:
			rearData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Rear, vehicleClass, 
				partIndex, level );
			break;
		case CarPartData.carpartType.T_Roof:
			roofData = CarPartData.FindCarPartDataFromTypeAndNum( CarPartData.carpartType.T_Roof, vehicleClass, 
				partIndex, level );
			break;
		default:
			break;
		}
		
		// Validate.
		Dev.Assert( !string.IsNullOrEmpty( chassisData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( engineData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( gearboxData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( tyresData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( brakesData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( sidesData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( frontData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( rearData.IDstring ) );
		Dev.Assert( !string.IsNullOrEmpty( roofData.IDstring ) );
	}
	
	public int GetProperty( int index )
	{
		// There is no bounds check: index must be 0 to 10, or the array access throws
		// IndexOutOfRangeException.
		return m_Properties[index];
	}
	
	/// <summary>
	/// Returns the first non-None special in the order roof, front, rear, sides. For example, a
	/// front special is ignored when the roof has one. Chassis, engine, gearbox, tyres and brakes
	/// are never consulted.
	/// </summary>
	public CarPartData.specialType GetSpecialType()
	{
		if (roofData.specialtype != CarPartData.specialType.S_None)
		{
			return roofData.specialtype;
		}
		
		if (frontData.specialtype != CarPartData.specialType.S_None)
		{
			return frontData.specialtype;
		}
		
		if (rearData.specialtype != CarPartData.specialType.S_None)
		{
			return rearData.specialtype;
		}
		
		if (sidesData.specialtype != CarPartData.specialType.S_None)
		{
			return sidesData.specialtype;
		}
		
		return CarPartData.specialType.S_None;
	}
	
	public void CalcProperties()
	{
		// Each stat is written at its own index constant. The order of these calls does not
		// matter, because no Calc method reads m_Properties.
		m_Properties[POWER] = CalcPower();	
		m_Properties[DRY_GRIP] = CalcDryGrip();
		m_Properties[WET_GRIP] = CalcWetGrip();
		m_Properties[ICE_GRIP] = CalcIceGrip();
		m_Properties[DRAG] = CalcDrag();
		m_Properties[BRAKES] = CalcBrakes();
		m_Properties[WEIGHT] = CalcWeight();
		m_Properties[FRONT_WEIGHT] = CalcFrontWeight();
		m_Properties[BACK_WEIGHT] = CalcBackWeight();
		m_Properties[VIEWER_APPEAL] = CalcViewerAppeal();
		m_Properties[BIG_RED_BUTTON] = CalcBigRedButton();
	}
	
	private int CalcPower()
	{
		// Power comes only from the engine, rear and front, and the gearbox value then acts as a
		// percentage multiplier.
		int totalPower = engineData.power + rearData.power + frontData.power;
		// Multiplies before dividing, so integer division truncates only once. A total of 61 with
		// gearbox 115 gives 7015 / 100 = 70.
		totalPower = ( totalPower * gearboxData.power / 100 );
		return totalPower;
	}
	
	private int CalcDryGrip()
	{
		// Dry, wet and ice grip each sum the tyres, roof, front, rear and sides. Chassis, engine,
		// gearbox and brakes add no grip.
		int totalDryGrip = tyresData.drygrip;
		totalDryGrip += roofData.drygrip;
		totalDryGrip += frontData.drygrip;
		totalDryGrip += rearData.drygrip;
		totalDryGrip += sidesData.drygrip;
		
		return totalDryGrip;
	}
	
	private int CalcWetGrip()
	{
		int totalWetGrip = tyresData.wetgrip;
		totalWetGrip += roofData.wetgrip;
		totalWetGrip += frontData.wetgrip;
		totalWetGrip += rearData.wetgrip;
		totalWetGrip += sidesData.wetgrip;
		
		return totalWetGrip;
	}

	private int CalcIceGrip()
	{
		int totalIceGrip = tyresData.icegrip;
		totalIceGrip += roofData.icegrip;
		totalIceGrip += frontData.icegrip;
		totalIceGrip += rearData.icegrip;
		totalIceGrip += sidesData.icegrip;
		
		return totalIceGrip;	
	}
	
	private int CalcDrag()
	{
		// Drag, weight and viewer appeal each sum all nine parts.
		int totalDrag = chassisData.drag;
		totalDrag += engineData.drag;
		totalDrag += gearboxData.drag;
		totalDrag += brakesData.drag;
		totalDrag += tyresData.drag;
		totalDrag += frontData.drag;
		totalDrag += roofData.drag;
		totalDrag += rearData.drag;
		totalDrag += sidesData.drag;
		
		return totalDrag;
	}
	
	private int CalcBrakes()
	{
		// Only the brakes, rear, front and roof contribute; the other parts' brakes values are
		// ignored.
		int totalBrake = brakesData.brakes + rearData.brakes + frontData.brakes + roofData.brakes;
		
		return totalBrake;
	}
	
	private int CalcWeight()
	{
		int totalWeight = chassisData.weight;
		totalWeight += engineData.weight;
		totalWeight += gearboxData.weight;
		totalWeight += brakesData.weight;
		totalWeight += tyresData.weight;
		totalWeight += frontData.weight;
		totalWeight += roofData.weight;
		totalWeight += rearData.weight;
		totalWeight += sidesData.weight;
		
		return totalWeight;
	}
	
	private int CalcFrontWeight()
	{
		// Each part's front share is truncated separately before summing, so front and back weight
		// can total less than CalcWeight. A 33-unit part at 50% gives 16 front and 16 back, losing
		// 1.
		int totalFrontWeight = chassisData.weight * chassisData.percentatfront / 100;
		totalFrontWeight += engineData.weight * engineData.percentatfront / 100;
		totalFrontWeight += gearboxData.weight * gearboxData.percentatfront / 100;
		totalFrontWeight += brakesData.weight * brakesData.percentatfront / 100;
		totalFrontWeight += tyresData.weight * tyresData.percentatfront / 100;
		totalFrontWeight += frontData.weight * frontData.percentatfront / 100;
		totalFrontWeight += roofData.weight * roofData.percentatfront / 100;
		totalFrontWeight += rearData.weight * rearData.percentatfront / 100;
		totalFrontWeight += sidesData.weight * sidesData.percentatfront / 100;
		
		return totalFrontWeight;
	}
	
	private int CalcBackWeight()
	{
		// Uses the complement of percentatfront, so a part at 100% adds nothing here and a part at
		// 0% adds its whole weight.
		int totalBackWeight = chassisData.weight * ( 100 - chassisData.percentatfront ) / 100;
		totalBackWeight += engineData.weight * ( 100 - engineData.percentatfront ) / 100;
		totalBackWeight += gearboxData.weight * ( 100 - gearboxData.percentatfront ) / 100;
		totalBackWeight += brakesData.weight * ( 100 - brakesData.percentatfront ) / 100;
		totalBackWeight += tyresData.weight * ( 100 - tyresData.percentatfront ) / 100;
		totalBackWeight += frontData.weight * ( 100 - frontData.percentatfront ) / 100;
		totalBackWeight += roofData.weight * ( 100 - roofData.percentatfront ) / 100;
		totalBackWeight += rearData.weight * ( 100 - rearData.percentatfront ) / 100;
		totalBackWeight += sidesData.weight * ( 100 - sidesData.percentatfront ) / 100;
		
		return totalBackWeight;
	}

	private int CalcViewerAppeal()
	{
		int totalViewerAppeal = chassisData.viewerappeal;
		totalViewerAppeal += engineData.viewerappeal;
		totalViewerAppeal += gearboxData.viewerappeal;
		totalViewerAppeal += brakesData.viewerappeal;
		totalViewerAppeal += tyresData.viewerappeal;
		totalViewerAppeal += frontData.viewerappeal;
		totalViewerAppeal += roofData.viewerappeal;
		totalViewerAppeal += rearData.viewerappeal;
		totalViewerAppeal += sidesData.viewerappeal;
		
		return totalViewerAppeal;
	}
	
	private int CalcBigRedButton()
	{
		int totalButtonScore = 0;
		
		// Only the roof's specialvar counts; the initial zero is overwritten.
		totalButtonScore = roofData.specialvar;
		
		return totalButtonScore;
	}
}
