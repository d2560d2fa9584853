/*
 * Runs the garage's top menu page. Start ties together the part chooser, location bar,
 * part-properties panel, two popups and the stunt panel with event handlers, and decides whether
 * recommendation hints show. Picking a location changes which part type the chooser lists. Using
 * or buying a part updates GarageBackend and then refreshes the property readout. While the buy
 * panel is open, the properties show proposed-minus-current differences and Update stops
 * refreshing them. Pressing play queues a Play broadcast and sends every equipped part to
 * analytics, and popup-box and widget-bar broadcasts disable the page or queue a garage Back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewTopGarageMenuPage : NewMenuPage
{
	protected override void Start()
	{
		// The two broadcast names registered here are the same two that Listen branches on.
		this.m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[]
		{
			"PopupBoxBroadcast",
			"WidgetBarBroadcast"
		});
		this.m_Stunt = (int)Game.comp.selectedStunt;
		// The vehicle class comes from the selected car index and is handed to the chooser below.
		this.m_VehicleClass = GarageHelper.GetVehicleClass((int)Game.comp.selectedCar);
		// GarageHelper.GetPartType is the same mapping OnSelectedLocationChanged applies, so the
		// chooser starts on the part type that location 1 maps to.
		CarPartData.carpartType partType = GarageHelper.GetPartType(1);
		this.m_PartChooser = base.GetComponent<PartChooser>();
		this.m_PartChooser.vehicleClass = this.m_VehicleClass;
		this.m_PartChooser.partType = partType;
		// currentPartSelected is read back from GarageBackend here and again after every use, buy
		// or location change, so the chooser always mirrors the backend's selection.
		this.m_PartChooser.currentPartSelected = GarageBackend.comp.GetCurrentPartSelected(partType);
		// These four handlers carry all chooser actions into GarageBackend and the properties
		// panel.
		this.m_PartChooser.onUsePart += new PartChooser.EventHandler(this.OnUsePart);
		this.m_PartChooser.onBuyPart += new PartChooser.EventHandler(this.OnBuyPart);
		this.m_PartChooser.onShowBuyPanel += new PartChooser.ShowBuyPanelEventHandler(this.OnShowBuyPanel);
		this.m_PartChooser.onHideBuyPanel += new PartChooser.HideBuyPanelEventHandler(this.OnHideBuyPanel);
		this.m_LocationBar = base.GetComponent<LocationBar>();
		// Location changes re-point both the chooser and the garage camera at a new part type.
		this.m_LocationBar.onSelectedLocationChanged += new LocationBar.OnSelectedLocationChanged(this.OnSelectedLocationChanged);
		this.m_PartProperties = base.GetComponent<PartProperties>();
		// A property icon opens the info popup at that icon's index. The special icon ignores its
		// argument and opens index 0 with the second flag set to true.
		this.m_PartProperties.onPropertyIconClicked += delegate(int index)
		{
			this.m_PartPropertiesInfoPopup.Open(index, false);
		};
		this.m_PartProperties.onSpecialIconClicked += delegate(int a)
		{
			this.m_PartPropertiesInfoPopup.Open(0, true);
		};
		// Each popup closes itself on back, and the page keeps no other state about them.
		this.m_PartPropertiesInfoPopup.onBack += delegate
		{
			this.m_PartPropertiesInfoPopup.Close();
		};
		this.m_GarageCollectionPopup.onBack += delegate
		{
			this.m_GarageCollectionPopup.Close();
		};
		this.m_StuntPanel = base.GetComponent<StuntPanel>();
		this.m_StuntPanel.stunt = this.m_Stunt;
		// The play handler queues the Play broadcast and marks progress for saving. It then
		// reports one analytics event for each of eight part types, in this order: chassis,
		// engine, tyres, brakes, roof, rear, front, sides.
		this.m_StuntPanel.onPlayButtonPressed += delegate
		{
			BroadcastManager.comp.QueueBroadcast(new GarageBroadcast(GarageBroadcast.Content.Play));
			PlayerProgress.SetNeedToSave(32);
			PlayerProgress.SetStuntToSave((int)Game.comp.selectedStunt);
			string partId = string.Empty;
			int discreteScore = 0;
			int selected = 0;
			CarPartData.carpartType carpartType = CarPartData.carpartType.T_Chassis;
			// In normal play, each part comes from the player's own selection tables, indexed by
			// [selected car, selected stunt], at the level the player owns it. When a goal is
			// being played, the goal supplies both the part id and its level.
			if (!Game.comp.IsPlayingGoal())
			{
				// Each block follows the same steps. For example, if WhichEngineSelected[car,
				// stunt] is 3, that index becomes an id string, the id is turned back into an
				// index, and the owned level is looked up. CalculatePartID turns car, type, index
				// and level into the score sent together with the id.
				selected = PlayerProgress.WhichChassisSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Chassis;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartChassis(discreteScore, partId);
				selected = PlayerProgress.WhichEngineSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Engine;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartEngine(discreteScore, partId);
				selected = PlayerProgress.WhichTyresSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Tyres;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				// Tyres are reported through CarPartWheels.
				Analytics.instance.CarPartWheels(discreteScore, partId);
				selected = PlayerProgress.WhichBrakesSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Brakes;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartBrakes(discreteScore, partId);
				selected = PlayerProgress.WhichRoofSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Roof;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartRoof(discreteScore, partId);
				selected = PlayerProgress.WhichRearSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Rear;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartRear(discreteScore, partId);
				selected = PlayerProgress.WhichFrontSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Front;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartFront(discreteScore, partId);
				selected = PlayerProgress.WhichSidesSelected[(int)Game.comp.selectedCar, (int)Game.comp.selectedStunt];
				carpartType = CarPartData.carpartType.T_Sides;
				partId = CarPartData.FindIDforCarPart(carpartType, (CarPartData.vehicleClasses)Game.comp.selectedCar, selected);
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(partId));
				Analytics.instance.CarPartSides(discreteScore, partId);
			}
			else
			{
				// In the goal branch there is no selection-table lookup: the goal gives the id
				// string directly, and the goal's level replaces the owned level.
				partId = Goals.GetChassisIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Chassis;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetChassisLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartChassis(discreteScore, partId);
				partId = Goals.GetEngineIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Engine;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetEngineLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartEngine(discreteScore, partId);
				partId = Goals.GetTyresIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Tyres;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetTyresLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartWheels(discreteScore, partId);
				partId = Goals.GetBrakesIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Brakes;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetBrakesLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartBrakes(discreteScore, partId);
				partId = Goals.GetRoofIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Roof;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetRoofLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartRoof(discreteScore, partId);
				partId = Goals.GetRearIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Rear;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetRearLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartRear(discreteScore, partId);
				partId = Goals.GetFrontIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Front;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetFrontLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartFront(discreteScore, partId);
				partId = Goals.GetSidesIDstring(Game.comp.selectedGoal);
				carpartType = CarPartData.carpartType.T_Sides;
				discreteScore = CarPartData.CalculatePartID((int)Game.comp.selectedCar, carpartType, CarPartData.FindIndexfromIDString(partId), Goals.GetSidesLevel(Game.comp.selectedGoal));
				Analytics.instance.CarPartSides(discreteScore, partId);
			}
		};
		// Hints are on unless a goal or FC is being played, and AndroidUtils.useStigRecommends can
		// still turn all three off below.
		bool showStigHint = true;
		if (Game.comp.IsPlayingGoal())
		{
			showStigHint = false;
		}
		if (Game.comp.IsPlayingFC())
		{
			showStigHint = false;
		}
		this.m_LocationBar.showStigHint = showStigHint;
		this.m_PartChooser.showStigHint = showStigHint;
		this.m_StuntPanel.showStigHint = showStigHint;
		// These are defaults (roof type, index 2) that apply until a recommendation found below
		// replaces them.
		this.m_LocationBar.stigHintPartType = CarPartData.carpartType.T_Roof;
		this.m_PartChooser.stigHintPartType = CarPartData.carpartType.T_Roof;
		this.m_PartChooser.stigHintPartIndex = 2;
		if (!AndroidUtils.useStigRecommends)
		{
			this.m_PartChooser.showStigHint = false;
			this.m_LocationBar.showStigHint = false;
			this.m_StuntPanel.showStigHint = false;
		}
		// Only the stunt panel's flag is tested, but all three flags were set together above, so
		// they hold the same value here.
		if (this.m_StuntPanel.showStigHint)
		{
			// The recommendation is keyed by stunt, challenge and car. A result of the literal
			// string "NULL" means there is none, and all hints are hidden.
			string recommendedId = StuntCarPartRecommended.FindRecommendedForStuntStageAndCar((int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge, (int)Game.comp.selectedCar);
			if (recommendedId == "NULL")
			{
				this.m_PartChooser.showStigHint = false;
				this.m_LocationBar.showStigHint = false;
				this.m_StuntPanel.showStigHint = false;
			}
			else
			{
				// The hint text is the localized message, a space, then the part name. The
				// location bar and chooser both point at the recommended part's type, and the
				// chooser also gets its index.
				string partName = CarPartData.FindNameStringfromIDString(recommendedId);
				this.m_StuntPanel.stigHintText = Dravevia.TextHandler.GetString("stigrecommendsMess") + " " + partName;
				CarPartData.carpartType recommendedType = CarPartData.FindTypefromIDString(recommendedId);
				this.m_LocationBar.stigHintPartType = recommendedType;
				this.m_PartChooser.stigHintPartType = recommendedType;
				this.m_PartChooser.stigHintPartIndex = CarPartData.FindIndexfromIDString(recommendedId);
			}
		}
		this.m_PartChooser.onUsePart += delegate(CarPartData.carpartType type, int index, int level)
		{
		};
		this.m_PartChooser.onBuyPart += delegate(CarPartData.carpartType type, int index, int level)
		{
		};
		this.CreatePage();
		// Starting with the flag false lets Update refresh the properties from the first frame.
		this.showingbuypanel = false;
		base.Start();
	}

	protected override void Update()
	{
		// This is skipped while the buy panel is open. Otherwise each frame would reset
		// specialHidden from the current set, overwriting the value OnShowBuyPanel took from the
		// proposed set.
		if (!this.showingbuypanel)
		{
			this.UpdatePartProperties();
		}
		// Update only ever sets buttonHidden to true. OnHideBuyPanel is what clears it.
		if (PlayerProgress.IsItAppropriateToShowUpgradeLesson())
		{
			this.m_StuntPanel.buttonHidden = true;
		}
		// Flashing is reset every frame and set again only while both conditions hold, so it turns
		// off as soon as either one stops holding.
		this.m_StuntPanel.buttonFlashing = false;
		if (PlayerProgress.IsItAppropriateToShowUpgradeLessonConclusion() && !PlayerProgress.GetDrawAttentionToVehicleProperties())
		{
			this.m_StuntPanel.buttonFlashing = true;
		}
	}

	private void UpdatePartProperties()
	{
		// The grip index comes from StuntDataManager.WhichGripToUse, so which grip is shown
		// depends on stunt data. Weight is shown as front plus back: front 40 and back 60 shows
		// 100.
		PartDataSet currentPartDataSet = GarageBackend.comp.currentPartDataSet;
		int property = currentPartDataSet.GetProperty(PartDataSet.POWER);
		int property2 = currentPartDataSet.GetProperty(StuntDataManager.WhichGripToUse());
		int property3 = currentPartDataSet.GetProperty(PartDataSet.DRAG);
		int property4 = currentPartDataSet.GetProperty(PartDataSet.BRAKES);
		int property5 = currentPartDataSet.GetProperty(PartDataSet.FRONT_WEIGHT);
		property5 += currentPartDataSet.GetProperty(PartDataSet.BACK_WEIGHT);
		int property6 = currentPartDataSet.GetProperty(PartDataSet.VIEWER_APPEAL);
		int property7 = currentPartDataSet.GetProperty(PartDataSet.BIG_RED_BUTTON);
		// Row 0 of each property holds absolute values. Row 1 holds the differences written by
		// OnShowBuyPanel and zeroed by OnHideBuyPanel.
		int type = 0;
		this.m_PartProperties.SetValue(PartProperties.POWER, type, (float)property);
		this.m_PartProperties.SetValue(PartProperties.GRIP, type, (float)property2);
		this.m_PartProperties.SetValue(PartProperties.DRAG, type, (float)property3);
		this.m_PartProperties.SetValue(PartProperties.BRAKES, type, (float)property4);
		this.m_PartProperties.SetValue(PartProperties.WEIGHT, type, (float)property5);
		this.m_PartProperties.SetValue(PartProperties.VIEWER_APPEAL, type, (float)property6);
		this.m_PartProperties.SetValue(PartProperties.BIG_RED_BUTTON, type, (float)property7);
		// The special icon is shown only for a special type that SpecialType.NeedsButton accepts.
		CarPartData.specialType specialType = currentPartDataSet.GetSpecialType();
		if (SpecialType.NeedsButton(specialType))
		{
			this.m_PartProperties.specialHidden = false;
		}
		else
		{
			this.m_PartProperties.specialHidden = true;
		}
	}

	private void OnUsePart(CarPartData.carpartType partType, int index, int level)
	{
		Dev.Log("OnUsePart: " + partType + "," + index + "," + level, new object[0]);
		// The selection has to be stored in the backend before it is read back. Reading it first
		// would leave the chooser and properties showing the previous part.
		GarageBackend.comp.SetPlayerToHavePartSelected(partType, index);
		this.m_PartChooser.currentPartSelected = GarageBackend.comp.GetCurrentPartSelected(partType);
		this.UpdatePartProperties();
	}

	private void OnBuyPart(CarPartData.carpartType partType, int index, int level)
	{
		Dev.Log("OnBuyPart: " + partType + "," + index + "," + level, new object[0]);
		// Ownership and selection change only when PlayerSpendOnPart returns true. After that, the
		// part is owned, selected and displayed in the same order as in OnUsePart.
		if (GarageBackend.comp.PlayerSpendOnPart(partType, index, level, false))
		{
			GarageBackend.comp.SetPlayerToOwnPart(partType, index, level);
			GarageBackend.comp.SetPlayerToHavePartSelected(partType, index);
			this.m_PartChooser.currentPartSelected = GarageBackend.comp.GetCurrentPartSelected(partType);
			this.UpdatePartProperties();
		}
		// This check does not depend on whether the purchase succeeded. It runs for any chassis
		// buy at level 0 or 4.
		if (partType == CarPartData.carpartType.T_Chassis && (level == 0 || level == 4))
		{
			base.StartCoroutine(this.GarageCollectionPopupCoroutine(index));
		}
	}

	private IEnumerator GarageCollectionPopupCoroutine(int index)
	{
		// After half a second, the collection popup opens only if no popup box is active at that
		// moment, so it never opens on top of one.
		yield return new WaitForSeconds(0.5f);
		if (!PopupBox.isActivePopupBox)
		{
			this.m_GarageCollectionPopup.Open(index);
		}
		yield break;
	}

	private void OnShowBuyPanel(bool buyAllowed, CarPartData.carpartType partType, int index, int level)
	{
		if (buyAllowed)
		{
			// The current values are captured before UpdateProposedPartDataSet runs, and the
			// proposed values are read after it. Row 1 then receives the differences: current
			// power 50 and proposed power 65 shows 15. Weight is compared as front plus back sums.
			PartDataSet currentPartDataSet = GarageBackend.comp.currentPartDataSet;
			int property = currentPartDataSet.GetProperty(PartDataSet.POWER);
			int property2 = currentPartDataSet.GetProperty(StuntDataManager.WhichGripToUse());
			int property3 = currentPartDataSet.GetProperty(PartDataSet.DRAG);
			int property4 = currentPartDataSet.GetProperty(PartDataSet.BRAKES);
			int property5 = currentPartDataSet.GetProperty(PartDataSet.FRONT_WEIGHT);
			property5 += currentPartDataSet.GetProperty(PartDataSet.BACK_WEIGHT);
			int property6 = currentPartDataSet.GetProperty(PartDataSet.VIEWER_APPEAL);
			int property7 = currentPartDataSet.GetProperty(PartDataSet.BIG_RED_BUTTON);
			GarageBackend.comp.UpdateProposedPartDataSet(partType, index, level);
			PartDataSet proposedPartDataSet = GarageBackend.comp.proposedPartDataSet;
			int property8 = proposedPartDataSet.GetProperty(PartDataSet.POWER);
			int property9 = proposedPartDataSet.GetProperty(StuntDataManager.WhichGripToUse());
			int property10 = proposedPartDataSet.GetProperty(PartDataSet.DRAG);
			int property11 = proposedPartDataSet.GetProperty(PartDataSet.BRAKES);
			int property12 = proposedPartDataSet.GetProperty(PartDataSet.FRONT_WEIGHT);
			property12 += proposedPartDataSet.GetProperty(PartDataSet.BACK_WEIGHT);
			int property13 = proposedPartDataSet.GetProperty(PartDataSet.VIEWER_APPEAL);
			int property14 = proposedPartDataSet.GetProperty(PartDataSet.BIG_RED_BUTTON);
			int type = 1;
			this.m_PartProperties.SetValue(PartProperties.POWER, type, (float)(property8 - property));
			this.m_PartProperties.SetValue(PartProperties.GRIP, type, (float)(property9 - property2));
			this.m_PartProperties.SetValue(PartProperties.DRAG, type, (float)(property10 - property3));
			this.m_PartProperties.SetValue(PartProperties.BRAKES, type, (float)(property11 - property4));
			this.m_PartProperties.SetValue(PartProperties.WEIGHT, type, (float)(property12 - property5));
			this.m_PartProperties.SetValue(PartProperties.VIEWER_APPEAL, type, (float)(property13 - property6));
			this.m_PartProperties.SetValue(PartProperties.BIG_RED_BUTTON, type, (float)(property14 - property7));
			// Special-icon visibility follows the proposed part, not the current one, while the
			// panel is open.
			CarPartData.specialType specialType = proposedPartDataSet.GetSpecialType();
			if (SpecialType.NeedsButton(specialType))
			{
				this.m_PartProperties.specialHidden = false;
			}
			else
			{
				this.m_PartProperties.specialHidden = true;
			}
			GarageBackend.comp.ShowProposedParts();
		}
		// Whether or not buying is allowed, opening the panel locks the location bar, hides the
		// play and back buttons and sets the flag. OnHideBuyPanel undoes every one of these.
		this.m_LocationBar.locked = true;
		this.m_StuntPanel.buttonHidden = true;
		WidgetBar.comp.backButtonHidden = true;
		this.showingbuypanel = true;
	}

	private void OnHideBuyPanel(CarPartData.carpartType partType, int index)
	{
		// Every row-1 difference is zeroed. specialHidden is not restored here; Update resets it
		// on its next frame, once the flag is false.
		int type = 1;
		for (int i = 0; i < PartProperties.NUM_PROPERTIES; i++)
		{
			this.m_PartProperties.SetValue(i, type, 0f);
		}
		// The garage goes back to displaying the current parts instead of the proposed ones.
		GarageBackend.comp.ShowCurrentParts();
		this.m_LocationBar.locked = false;
		this.m_StuntPanel.buttonHidden = false;
		WidgetBar.comp.backButtonHidden = false;
		this.showingbuypanel = false;
	}

	private void OnSelectedLocationChanged(int location)
	{
		// The location index maps to a part type, and the chooser's list, its selected part and
		// the garage camera all follow that type.
		CarPartData.carpartType partType = GarageHelper.GetPartType(location);
		this.m_PartChooser.partType = partType;
		this.m_PartChooser.currentPartSelected = GarageBackend.comp.GetCurrentPartSelected(partType);
		GarageCamera.comp.selectedPartType = partType;
	}

	private void CreatePage()
	{
	}

	private void UpdatePage()
	{
	}

	public override void Enable()
	{
		base.Enable();
		// The base page is enabled first, then each child component, in a fixed order.
		this.UpdatePage();
		this.m_LocationBar.Enable();
		this.m_PartChooser.Enable();
		this.m_PartProperties.Enable();
		this.m_StuntPanel.Enable();
	}

	public override void Disable()
	{
		base.Disable();
	}

	public override bool Listen(IBroadcast broadcast)
	{
		// Opening a popup box disables the whole page root recursively, and closing one re-enables
		// it. Other actions are ignored.
		if (broadcast.name == "PopupBoxBroadcast")
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			if (content.action == PopupBoxBroadcast.Action.Opened)
			{
				this.m_Root.disabledRecursive = true;
			}
			else if (content.action == PopupBoxBroadcast.Action.Closed)
			{
				this.m_Root.disabledRecursive = false;
			}
		}
		else if (broadcast.name == "WidgetBarBroadcast")
		{
			// A Back press on the widget bar is passed on as a garage Back broadcast.
			WidgetBarBroadcast.Content content2 = (WidgetBarBroadcast.Content)broadcast.content;
			if (content2 == WidgetBarBroadcast.Content.Back)
			{
				BroadcastManager.comp.QueueBroadcast(new GarageBroadcast(GarageBroadcast.Content.Back));
			}
		}
		// Every broadcast, matched or not, ends with false.
		return false;
	}

	public NuiControlRenderer m_BlendRenderer;

	public NuiControlRenderer m_StencilFontRenderer;

	/// <summary>
	/// These popup fields are public, unlike the private components that Start fetches with
	/// GetComponent. Start subscribes to their onBack events, so they must be assigned before Start
	/// runs.
	/// </summary>
	public PartPropertiesInfoPopup m_PartPropertiesInfoPopup;

	public GarageCollectionPopup m_GarageCollectionPopup;

	/// <summary>
	/// The private components are fetched in Start from this page's own GameObject. If one is
	/// missing, GetComponent returns null and the first member access on it throws.
	/// </summary>
	private LocationBar m_LocationBar;

	private PartChooser m_PartChooser;

	private PartProperties m_PartProperties;

	private StuntPanel m_StuntPanel;

	/// <summary>
	/// This flag is true from OnShowBuyPanel until OnHideBuyPanel, and it gates Update's property
	/// refresh.
	/// </summary>
	private bool showingbuypanel;

	private int m_Stunt;

	/// <summary>
	/// The vehicle class is derived from the selected car in Start and passed to the part chooser.
	/// </summary>
	private CarPartData.vehicleClasses m_VehicleClass;
}
