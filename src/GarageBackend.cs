/*
 * Keeps the garage's vehicle loadout for the chosen car class and stunt, turns it into car
 * statistics and asks a sibling CarBuilder to rebuild the car on show. The part chosen for each
 * slot is held as an index into CarPartData's per-class list. Normal play reads and writes that
 * index in PlayerProgress's [class, stunt] arrays, while goal and Friend Challenge play use a
 * fixed set built in Start. Any selection change sets a dirty flag, and the next Update runs
 * RecalculateCarProperties. That method fills m_CurrentPartDataSet, copies its results into
 * PlayerProgress and the Car, and starts a build. A build counts as in progress until CarBuilder
 * reports completion, and then onPartsAttached fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is responsible for handling changes made to the player's
/// vehicle loadout. It will take in identifiers for particular vehicle
/// parts and look them up using the CarPartData table.
///
/// With parts selected it will handle calculating the properties of the
/// hypothetical assembled vehicle, and likewise handle checks to see if
/// a currently selected vehicle is a legal configuration.
/// </summary>
public class GarageBackend : MonoBehaviour
{

    // --------------
    // Private Members
    // --------------
    private int m_Stunt;
    /// <summary>
    /// The loadout that is actually fitted, rebuilt by RecalculateCarProperties from the saved
    /// choices or from the goal set.
    /// </summary>
    private PartDataSet m_CurrentPartDataSet;
    /// <summary>
    /// A preview loadout used by UpdateProposedPartDataSet and ShowProposedParts, so a part can be
    /// shown and costed without changing the fitted one.
    /// </summary>
    private PartDataSet m_ProposedPartDataSet;
    /// <summary>
    /// Null outside goal and Friend Challenge play; in those modes IsPartAllowed, IsPartOwned and
    /// GetCurrentPartSelected index it by part type, so Start must fill all nine types first.
    /// </summary>
    private Dictionary<CarPartData.carpartType, int> m_GoalParts; // Used to determine what the goal vehicle appearance is
    private Dictionary<CarPartData.carpartType, int> m_GoalPartLevels; // Used to determine what the goal vehicle part levels are
    /// <summary>
    /// Holds the same indices as m_GoalParts plus a level for each slot and is what
    /// RecalculateCarProperties builds from in goal and Friend Challenge modes;
    /// SetPlayerToHavePartSelected updates both so they stay in step.
    /// </summary>
    private PartSet m_GoalPartSet;

    //Limiter to how many parts can be attached to the player's current vehicle at a time
    private bool m_PartAttachmentInProgress;

    // --------------
    // Save State
    // --------------
    private CarPartData.vehicleClasses m_VehicleClass = CarPartData.vehicleClasses.C_Utility;

    // --------------
    // Object Reference Variables
    // --------------
    private static GarageBackend m_Component = null; //Singleton-like behavior
    /// <summary>
    /// Taken from the same GameObject in Start, so a CarBuilder component must sit beside this one.
    /// </summary>
    private CarBuilder m_CarBuilder;

    // --------------
    // Public Properties
    // --------------
    public static GarageBackend comp { get { return m_Component; } }
    /// <summary>
    /// Read by callers after a rebuild to get the stats of the fitted loadout.
    /// </summary>
    public PartDataSet currentPartDataSet { get { return m_CurrentPartDataSet; } }
    public PartDataSet proposedPartDataSet { get { return m_ProposedPartDataSet; } }
    public bool partAttachmentInProgress { get { return m_PartAttachmentInProgress; } }

    // --------------
    // Events
    // --------------
    public delegate void EventHandler();
    /// <summary>
    /// Starting from an empty delegate lets the build-completed handler raise the event without
    /// checking for null.
    /// </summary>
    public event EventHandler onPartsAttached = delegate { };
    /// <summary>
    /// It starts true, so the first Update after Start does the initial build.
    /// </summary>
    private bool recalccarflag = true; //this boolean is used to remember if the player has changed parts since last the car was rebuilt

    // --------------
    // Unity Methods
    // --------------

    void Awake()
    {
        // Awake runs before Start, so GarageHelper is ready by the time Start asks it for the
        // vehicle class.
        GarageHelper.Init();
    }

    /// <summary>
    /// Sets up the singleton, the build callback and the two data sets, then works out the class
    /// and stunt and, in goal or Friend Challenge play, fills the fixed goal loadout. If both mode
    /// checks report true, the Friend Challenge block runs second and its fresh dictionaries
    /// replace the goal ones.
    /// </summary>
    protected virtual void Start()
    {

        // Registered here rather than in Awake, so GarageBackend.comp is null until this
        // component's Start has run.
        m_Component = this;

        Dev.Log("BUILDING CAR!!!");
        m_CarBuilder = GetComponent<CarBuilder>();
        // The only place the in-progress flag is cleared; onPartsAttached is raised after
        // clearing, so its listeners see the build as finished.
        m_CarBuilder.onBuildCompleted += () => {
            m_PartAttachmentInProgress = false;
            onPartsAttached();
        };

        // Both sets must exist before Update's first rebuild and before any call to
        // UpdateProposedPartDataSet.
        m_CurrentPartDataSet = new PartDataSet();
        m_ProposedPartDataSet = new PartDataSet();

        // The stunt number is the second index into every PlayerProgress selection array used
        // below.
        m_Stunt = (int)Game.comp.selectedStunt;

        // The class is the first index into those arrays and also selects which part list
        // CarPartData searches.
        m_VehicleClass = GarageHelper.GetVehicleClass((int)Game.comp.selectedCar);

        // The roof the stunt fixes for this class (TG_StuntsPartsAccess FixedParts, e.g. a thrower) is the one fitted.
        string fixedRoof = StuntCarPartDataManager.FindRoofIDForStuntAndCarclass(m_Stunt, (int)m_VehicleClass);
        // A non-empty id means the stunt forces a roof for this class, so the player's saved roof
        // choice for this class and stunt is overwritten with that roof's index before anything
        // reads it.
        if (fixedRoof != string.Empty)
        {
            PlayerProgress.WhichRoofSelected[(int)m_VehicleClass, m_Stunt] = GetIndexForPart(CarPartData.carpartType.T_Roof, fixedRoof);
        }

        // Handle hacky goal-specific code
        if (Game.comp.IsPlayingGoal())
        {
            // Initialize dicts
            m_GoalParts = new Dictionary<CarPartData.carpartType, int>();
            m_GoalPartLevels = new Dictionary<CarPartData.carpartType, int>();
            m_GoalPartSet = new PartSet();

            // Each of the nine slots below resolves the goal's part id to an index in this class's
            // list; an id that is empty or not in the list gives -1, which falls back to index 0,
            // the first part of that type.
            int goalNumber = Game.comp.selectedGoal;
            int index;
            string id;

            // The index is stored in both the lookup dictionary and the PartSet, because the
            // ownership checks read one and the rebuild reads the other.
            CarPartData.carpartType carpart = CarPartData.carpartType.T_Chassis;
            id = Goals.GetChassisIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.chassis = index;

            carpart = CarPartData.carpartType.T_Engine;
            id = Goals.GetEngineIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.engine = index;

            carpart = CarPartData.carpartType.T_Gearbox;
            id = Goals.GetGearboxIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.gearbox = index;

            carpart = CarPartData.carpartType.T_Tyres;
            id = Goals.GetTyresIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.tyres = index;

            carpart = CarPartData.carpartType.T_Brakes;
            id = Goals.GetBrakesIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.brakes = index;

            carpart = CarPartData.carpartType.T_Sides;
            id = Goals.GetSidesIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.sides = index;

            carpart = CarPartData.carpartType.T_Front;
            id = Goals.GetFrontIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.front = index;

            carpart = CarPartData.carpartType.T_Rear;
            id = Goals.GetRearIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.rear = index;

            carpart = CarPartData.carpartType.T_Roof;
            id = Goals.GetRoofIDstring(goalNumber);
            index = GetIndexForPart(carpart, id);
            if (index == -1) { index = 0; }
            m_GoalParts.Add(carpart, index);
            m_GoalPartSet.roof = index;


            // Set up level vars in part set
            m_GoalPartSet.chassisLevel = Goals.GetChassisLevel(goalNumber);
            m_GoalPartSet.engineLevel = Goals.GetEngineLevel(goalNumber);
            m_GoalPartSet.gearboxLevel = Goals.GetGearboxLevel(goalNumber);
            m_GoalPartSet.tyresLevel = Goals.GetTyresLevel(goalNumber);
            m_GoalPartSet.brakesLevel = Goals.GetBrakesLevel(goalNumber);
            m_GoalPartSet.sidesLevel = Goals.GetSidesLevel(goalNumber);
            m_GoalPartSet.frontLevel = Goals.GetFrontLevel(goalNumber);
            m_GoalPartSet.rearLevel = Goals.GetRearLevel(goalNumber);
            m_GoalPartSet.roofLevel = Goals.GetRoofLevel(goalNumber);


            // Set up goal level overrides
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Chassis, m_GoalPartSet.chassisLevel);
            // The levels are stored a second time keyed by part type, so IsPartOwned can report
            // the goal level of a slot without switching on the part type.
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Engine, m_GoalPartSet.engineLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Gearbox, m_GoalPartSet.gearboxLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Tyres, m_GoalPartSet.tyresLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Brakes, m_GoalPartSet.brakesLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Sides, m_GoalPartSet.sidesLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Front, m_GoalPartSet.frontLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Rear, m_GoalPartSet.rearLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Roof, m_GoalPartSet.roofLevel);


        }

        //Handle Friend Challenge stuff as well
        if (Game.comp.IsPlayingFC())
        {
            // Initialize dicts
            m_GoalParts = new Dictionary<CarPartData.carpartType, int>();
            // Friend Challenge play reuses the goal structures, so every method that branches on
            // goal mode treats a challenge the same way.
            m_GoalPartLevels = new Dictionary<CarPartData.carpartType, int>();
            m_GoalPartSet = new PartSet();


            int index;
            string id;


            //If the garage is unlocked, then fill these in using the player's current part choices
            if (!(Game.comp.LockGarageInFC()))
            {
                // With the garage unlocked, the player's saved choice and owned level for each
                // slot are first pushed into the challenge page, so the read-back below starts
                // from the player's own car; a part the player does not own gives level -1, which
                // is stored as 0.
                int result;
                int resultlevel;

                //chassis
                CarPartData.carpartType carpart = CarPartData.carpartType.T_Chassis;
                // Same [class, stunt] indexing as GetCurrentPartSelected uses.
                result = PlayerProgress.WhichChassisSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetChassisSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetChassisLevel(resultlevel);

                //engine
                carpart = CarPartData.carpartType.T_Engine;
                result = PlayerProgress.WhichEngineSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetEngineSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetEngineLevel(resultlevel);


                //brakes
                carpart = CarPartData.carpartType.T_Brakes;
                result = PlayerProgress.WhichBrakesSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetBrakesSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetBrakesLevel(resultlevel);



                //tyres
                carpart = CarPartData.carpartType.T_Tyres;
                result = PlayerProgress.WhichTyresSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetTyresSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetTyresLevel(resultlevel);



                //rear
                carpart = CarPartData.carpartType.T_Rear;
                result = PlayerProgress.WhichRearSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetRearSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetRearLevel(resultlevel);



                //roof
                carpart = CarPartData.carpartType.T_Roof;
                result = PlayerProgress.WhichRoofSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetRoofSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetRoofLevel(resultlevel);



                //front
                carpart = CarPartData.carpartType.T_Front;
                result = PlayerProgress.WhichFrontSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetFrontSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetFrontLevel(resultlevel);





                //sides
                carpart = CarPartData.carpartType.T_Sides;
                result = PlayerProgress.WhichSidesSelected[(int)m_VehicleClass, Game.comp.selectedStunt];
                FriendChallengesMenuPage.SetSidesSelected(result);
                id = CarPartData.FindIDforCarPart(carpart, m_VehicleClass, result);
                resultlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
                if (resultlevel == -1) { resultlevel = 0; }
                FriendChallengesMenuPage.SetSidesLevel(resultlevel);
            }






            //Either lock or unlock the garage, set the values accordingly
            //chassis
            CarPartData.carpartType challengespart = CarPartData.carpartType.T_Chassis;
            // Whether or not the unlock block ran, the goal indices and levels are read back from
            // the challenge page, with -1 again falling back to index 0.
            index =  FriendChallengesMenuPage.GetFCChassisIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.chassis = index;
            //engine
            challengespart = CarPartData.carpartType.T_Engine;
            index = FriendChallengesMenuPage.GetFCEngineIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.engine = index;
            //gearbox
            challengespart = CarPartData.carpartType.T_Gearbox;
            index = FriendChallengesMenuPage.GetFCGearboxIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.gearbox = index;
            //tyres
            challengespart = CarPartData.carpartType.T_Tyres;
            index = FriendChallengesMenuPage.GetFCTyresIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.tyres = index;
            //brakes
            challengespart = CarPartData.carpartType.T_Brakes;
            index = FriendChallengesMenuPage.GetFCBrakesIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.brakes = index;
            //sides
            challengespart = CarPartData.carpartType.T_Sides;
            index = FriendChallengesMenuPage.GetFCSidesIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.sides = index;
            //front
            challengespart = CarPartData.carpartType.T_Front;
            index = FriendChallengesMenuPage.GetFCFrontIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.front = index;
            //rear
            challengespart = CarPartData.carpartType.T_Rear;
            index = FriendChallengesMenuPage.GetFCRearIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.rear = index;
            //roof
            challengespart = CarPartData.carpartType.T_Roof;
            index = FriendChallengesMenuPage.GetFCRoofIndex();
            if (index == -1) { index = 0; }
            m_GoalParts.Add(challengespart, index);
            m_GoalPartSet.roof = index;


            // Set up level vars in part set
            m_GoalPartSet.chassisLevel = FriendChallengesMenuPage.GetChassisLevel();
            // These levels feed both m_GoalPartSet and the per-type level dictionary below, so the
            // fitted stats and the ownership checks report the same level.
            m_GoalPartSet.engineLevel = FriendChallengesMenuPage.GetEngineLevel();
            m_GoalPartSet.gearboxLevel = FriendChallengesMenuPage.GetGearboxLevel();
            m_GoalPartSet.tyresLevel = FriendChallengesMenuPage.GetTyresLevel();
            m_GoalPartSet.brakesLevel = FriendChallengesMenuPage.GetBrakesLevel();
            m_GoalPartSet.sidesLevel = FriendChallengesMenuPage.GetSidesLevel();
            m_GoalPartSet.frontLevel = FriendChallengesMenuPage.GetFrontLevel();
            m_GoalPartSet.rearLevel = FriendChallengesMenuPage.GetRearLevel();
            m_GoalPartSet.roofLevel = FriendChallengesMenuPage.GetRoofLevel();


            // Set up level overrides
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Chassis, m_GoalPartSet.chassisLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Engine, m_GoalPartSet.engineLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Gearbox, m_GoalPartSet.gearboxLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Tyres, m_GoalPartSet.tyresLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Brakes, m_GoalPartSet.brakesLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Sides, m_GoalPartSet.sidesLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Front, m_GoalPartSet.frontLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Rear, m_GoalPartSet.rearLevel);
            m_GoalPartLevels.Add(CarPartData.carpartType.T_Roof, m_GoalPartSet.roofLevel);


        }


    }

    /// <summary>
    /// Clears the static reference, so GarageBackend.comp is null once this object is gone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_Component = null;
    }

    /// <summary>
    /// Rebuilds at most once a frame, however many selections changed since the last one, because
    /// RecalculateCarProperties clears the flag.
    /// </summary>
    protected virtual void Update()
    {
        if (recalccarflag == true)
            RecalculateCarProperties();
    }

    /// <summary>
    /// Unity's Object.Destroy takes effect at the end of the frame, and OnDestroy then clears the
    /// static reference; this relies on comp being set.
    /// </summary>
    public static void Destroy()
    {
        Object.Destroy(m_Component.gameObject);
    }

    // --------------
    // Public Methods
    // --------------

    public bool IsPartNoPart(CarPartData.carpartType partType, int index)
    {
        // Looks up the id for this slot in the current class's list; an id that starts with the
        // no-part prefix marks an empty slot.
        CarPartData.vehicleClasses vehClass = m_VehicleClass;
        string id = CarPartData.FindIDforCarPart(partType, vehClass, index);
        return id.StartsWith("ID_nopart");
    }

    /// <summary>
    /// Linear search of this class's parts of the given type for an exact id match. For example,
    /// with five roofs where the id matches the fourth, it returns 3. An empty id or an id that is
    /// not found gives -1, and callers in Start turn that into 0.
    /// </summary>
    public int GetIndexForPart(CarPartData.carpartType partType, string partId)
    {
        if (partId.Length > 0)
        {
            int partNum = CarPartData.FindNumCarPartsOfType(partType, m_VehicleClass);
            for (int i = 0; i < partNum; i++)
            {
                if (CarPartData.FindIDforCarPart(partType, m_VehicleClass, i) == partId)
                    return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Decides whether an index may be picked for a slot in the current mode.
    /// </summary>
    public bool IsPartAllowed(CarPartData.carpartType partType, int index)
    {
        // Handle special goal-related logic
        if (Game.comp.IsPlayingGoal() || Game.comp.LockGarageInFC())
        {
            // In goal play or a locked Friend Challenge, only the index fixed in Start is allowed,
            // so each slot has exactly one choice.
            return m_GoalParts[partType] == index;
        }


        int stunt = m_Stunt;
        CarPartData.vehicleClasses vehClass = m_VehicleClass;
        string id = CarPartData.FindIDforCarPart(partType, vehClass, index);
        // Otherwise the stunt-and-class access table decides; any non-zero result counts as
        // allowed.
        int result = StuntCarPartDataManager.IsThisItemAllowedForStuntAndCarclass(stunt,(int)vehClass, partType, id);
        return(result!=0);

    }

    /// <summary>
    /// Returns ownership and, through level, the owned level. Level is null whenever the part is
    /// not owned, so callers can tell "not owned" apart from a level of 0.
    /// </summary>
    public bool IsPartOwned(CarPartData.carpartType partType, int index, out int? level)
    {
        level = null;
        bool isOwned = false;

        if (Game.comp.IsPlayingGoal() || Game.comp.LockGarageInFC())
        {
            // In goal play or a locked challenge, only the fixed index counts as owned. For
            // example, if the goal engine is index 2, asking about engine 2 returns true with the
            // goal engine level, and engine 1 returns false with level null.
            isOwned = (m_GoalParts[partType] == index);

            // Handle special goal-related logic
            if (isOwned)
            {
                level = m_GoalPartLevels[partType];
            }
        }
        else
        {
            CarPartData.vehicleClasses vehClass = m_VehicleClass;

            string id = CarPartData.FindIDforCarPart(partType, vehClass, index);
            // Normal play asks the saved progress by part id, so ownership is shared by every
            // stunt that uses the same id.
            isOwned = PlayerProgress.DoesPlayerOwnCarPart(id);
            if (isOwned)
            {
                level = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id);
            }
        }

        return isOwned;
    }

    /// <summary>
    /// True only when the part is owned and its level equals the argument. For example, a part
    /// owned at level 2 asked about level 3 gives false; an unowned part has a null level, which
    /// never equals an int.
    /// </summary>
    public bool IsPartOwnedAtLevel(CarPartData.carpartType partType, int index, int level)
    {
        int? query;
        if (IsPartOwned(partType, index, out query) && query == level) 
        {
            return true;
        } 
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same check as IsPartOwned with the bool dropped, so null means not owned;
    /// RecalculateCarProperties maps null to level 0.
    /// </summary>
    public int? GetPartOwnershipLevel(CarPartData.carpartType partType, int index)
    {
        int? level;
        if (IsPartOwned(partType, index, out level))
        {
            return level;
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// In goal or any Friend Challenge play, the selection comes from m_GoalParts, whether the
    /// challenge garage is locked or not; otherwise it is the saved choice for this class and
    /// stunt.
    /// </summary>
    public int GetCurrentPartSelected(CarPartData.carpartType partType)
    {
        // Handle special goal-related logic
        if (Game.comp.IsPlayingGoal() || Game.comp.IsPlayingFC() )
        {
            return m_GoalParts[partType];
        }


        int stunt = m_Stunt;
        CarPartData.vehicleClasses vehClass = m_VehicleClass;
        int vehClassAsInt = (int)vehClass;
        int index = 0;
        switch (partType)
        {
            case CarPartData.carpartType.T_Chassis:
                index = PlayerProgress.WhichChassisSelected[vehClassAsInt, stunt]; //1st index is vehicle class, 2nd index is stunt number
                break;
            case CarPartData.carpartType.T_Engine:
                index = PlayerProgress.WhichEngineSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Gearbox:
                index = PlayerProgress.WhichGearboxSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Tyres:
                index = PlayerProgress.WhichTyresSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Brakes:
                index = PlayerProgress.WhichBrakesSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Sides:
                index = PlayerProgress.WhichSidesSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Front:
                index = PlayerProgress.WhichFrontSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Rear:
                index = PlayerProgress.WhichRearSelected[vehClassAsInt, stunt];
                break;
            case CarPartData.carpartType.T_Roof:
                index = PlayerProgress.WhichRoofSelected[vehClassAsInt, stunt];
                break;
            // A part type not covered by the cases gives index 0.
            default:
                index = 0;
                break;
        }
        return index;
    }

    /// <summary>
    /// Records a new choice for a slot and marks the car for rebuilding on the next Update. In a
    /// locked Friend Challenge nothing changes and no rebuild is requested.
    /// </summary>
    public void SetPlayerToHavePartSelected(CarPartData.carpartType partType, int index)
    {

        //If this is FriendChallenge, do different stuff
        if (Game.comp.IsPlayingFC())
        {

            if (FriendChallengesMenuPage.ShouldGarageBeLocked()==false)
            {
                if (partType == CarPartData.carpartType.T_Chassis)
                {
                    // An unlocked challenge edits the goal structures and the challenge page
                    // rather than the player's saved progress, so the saved car for this stunt is
                    // left alone.
                    m_GoalParts[CarPartData.carpartType.T_Chassis] = index;
                    m_GoalPartSet.chassis = index;

                    FriendChallengesMenuPage.SetChassisSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Engine)
                {

                    m_GoalParts[CarPartData.carpartType.T_Engine] = index;
                    m_GoalPartSet.engine = index;

                    FriendChallengesMenuPage.SetEngineSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Gearbox)
                {

                    m_GoalParts[CarPartData.carpartType.T_Gearbox] = index;
                    m_GoalPartSet.gearbox = index;

                    FriendChallengesMenuPage.SetGearboxSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Tyres)
                {

                    m_GoalParts[CarPartData.carpartType.T_Tyres] = index;
                    m_GoalPartSet.tyres = index;

                    FriendChallengesMenuPage.SetTyresSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Brakes)
                {

                    m_GoalParts[CarPartData.carpartType.T_Brakes] = index;
                    m_GoalPartSet.brakes = index;

                    FriendChallengesMenuPage.SetBrakesSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Sides)
                {

                    m_GoalParts[CarPartData.carpartType.T_Sides] = index;
                    m_GoalPartSet.sides = index;



                    FriendChallengesMenuPage.SetSidesSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Front)
                {

                    m_GoalParts[CarPartData.carpartType.T_Front] = index;
                    m_GoalPartSet.front = index;



                    FriendChallengesMenuPage.SetFrontSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Rear)
                {

                    m_GoalParts[CarPartData.carpartType.T_Rear] = index;
                    m_GoalPartSet.rear = index;



                    FriendChallengesMenuPage.SetRearSelected(index);
                }
                if (partType == CarPartData.carpartType.T_Roof)
                {

                    m_GoalParts[CarPartData.carpartType.T_Roof] = index;
                    m_GoalPartSet.roof = index;



                    FriendChallengesMenuPage.SetRoofSelected(index);
                }





                // Only this request is recorded here; the stats and the visible car change on the
                // next Update.
                recalccarflag = true;
            }


        }
        else
        {

            // Handle special goal-related logic
            if (Game.comp.IsPlayingGoal())
            {
                // Goal loadouts are fixed in Start, so reaching this branch fails the assertion
                // and changes nothing.
                Dev.Assert(false); // Since there are not UI elements to change a goal's parts (duh, that would defeat the purpose), we should never be able to call this function here
            }
            else
            {


                // Normal play writes the new index into the saved [class, stunt] slot, which
                // GetCurrentPartSelected and RecalculateCarProperties both read.
                int stunt = m_Stunt;
                CarPartData.vehicleClasses vehClass = m_VehicleClass;
                int vehClassAsInt = (int)vehClass;
                if (partType == CarPartData.carpartType.T_Chassis)
                {
                    PlayerProgress.WhichChassisSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Engine)
                {
                    PlayerProgress.WhichEngineSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Gearbox)
                {
                    PlayerProgress.WhichGearboxSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Tyres)
                {
                    PlayerProgress.WhichTyresSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Brakes)
                {
                    PlayerProgress.WhichBrakesSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Sides)
                {
                    PlayerProgress.WhichSidesSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Front)
                {
                    PlayerProgress.WhichFrontSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Rear)
                {
                    PlayerProgress.WhichRearSelected[vehClassAsInt, stunt] = index;
                }
                if (partType == CarPartData.carpartType.T_Roof)
                {
                    PlayerProgress.WhichRoofSelected[vehClassAsInt, stunt] = index;
                }
                recalccarflag = true;
            }
        }
    }

    /// <summary>
    /// Records ownership of a part at a level under its id. It does not set the rebuild flag, so
    /// the fitted stats pick up the new level only at the next rebuild.
    /// </summary>
    public void SetPlayerToOwnPart(CarPartData.carpartType partType, int index, int level)
    {
        //If this is FriendChallenge, do different stuff
        if (Game.comp.IsPlayingFC())
        {

            // In a Friend Challenge, ownership is written only when the garage is unlocked, and it
            // goes into the player's real progress.
            if (FriendChallengesMenuPage.ShouldGarageBeLocked() == false)
            {
                CarPartData.vehicleClasses vehClass = m_VehicleClass;

                string id = CarPartData.FindIDforCarPart(partType, vehClass, index);
                PlayerProgress.SetPlayerOwnsCarPart(id, level);

            }
        }
        else
        {
            // Handle special goal-related logic
            if (Game.comp.IsPlayingGoal())
            {
                Dev.Assert(false); // Since there are not UI elements to set goal ownerships (duh, that would defeat the purpose), we should never be able to call this function here
            }
            else
            {
                CarPartData.vehicleClasses vehClass = m_VehicleClass;

                string id = CarPartData.FindIDforCarPart(partType, vehClass, index);
                PlayerProgress.SetPlayerOwnsCarPart(id, level);
            }
        }
    }

    /// <summary>
    /// Checks, and unless checkOnly is set also pays, the price of a part at a level. Only coin and
    /// dollar prices are handled, and any other availability condition reports false. Nothing here
    /// grants the part; callers pair this with SetPlayerToOwnPart.
    /// </summary>
    public bool PlayerSpendOnPart(CarPartData.carpartType partType, int index, int level, bool checkOnly)
    {
        CarPartData.vehicleClasses vehClass = m_VehicleClass;
        CarPartData.availabilityCondition cond = CarPartData.GetCarPartAvailabilityCondition(partType, vehClass, index, level);

        // The price, read from the same availability entry as the condition.
        int amount = CarPartData.GetCarPartAvailabilityUser1(partType, vehClass, index, level);

        bool canBuy = false;
        // A price equal to the balance is affordable. For example, a 500-coin part is affordable
        // with exactly 500 coins and leaves 0 after paying, but not with 300.
        switch (cond)
        {
            case CarPartData.availabilityCondition.A_Coins:
                canBuy = amount <= PlayerProgress.GetStigCoins();
                break;
            case CarPartData.availabilityCondition.A_Dollars:
                canBuy = amount <= PlayerProgress.GetStigDollars();
                break;
            default:
                break;
        }

        // With checkOnly set, the balance is left untouched and only the verdict is returned.
        if (checkOnly) // If we only want to check if it is possible, return at this point
        {
        }
        else
        {
            // The balance is re-read when paying, and the same amount is subtracted from the
            // currency that was checked.
            if (canBuy) // If not, modify player values accordingly
            {
                switch (cond)
                {
                    case CarPartData.availabilityCondition.A_Coins:
                        PlayerProgress.SetStigCoins(PlayerProgress.GetStigCoins() - amount);
                        break;
                    case CarPartData.availabilityCondition.A_Dollars:
                        PlayerProgress.SetStigDollars(PlayerProgress.GetStigDollars() - amount); // player pays money to buy car part
                        break;
                    default:
                        break;
                }
            }
        }

        return canBuy;
    }

    /// <summary>
    /// Builds the preview loadout for one changed slot and computes its stats, so a caller can
    /// compare them with the fitted set before buying or selecting.
    /// </summary>
    public void UpdateProposedPartDataSet(CarPartData.carpartType partType, int index, int level)
    {
        // The proposed set is passed first and the current set second; the single-slot change and
        // the recalculation below are applied only to the proposed set.
        PartDataSet.Copy(m_ProposedPartDataSet, m_CurrentPartDataSet);
        m_ProposedPartDataSet.ModifyPart(partType, index, level);
        m_ProposedPartDataSet.CalcProperties();
    }


    // --------------
    // Private methods
    // --------------

    private void RecalculateCarProperties()
    {
        // Recalc the current properties
        if (Game.comp.IsPlayingGoal() || Game.comp.IsPlayingFC())
        {
            // In goal and Friend Challenge play, the stats come from the fixed goal set with its
            // own levels.
            m_CurrentPartDataSet.Init(m_VehicleClass, m_GoalPartSet);
        }
        else
        {
            // Normal play builds the loadout from the saved choices for this class and stunt.
            PartSet carPartSet = new PartSet();
            carPartSet.chassis = PlayerProgress.WhichChassisSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.engine = PlayerProgress.WhichEngineSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.gearbox = PlayerProgress.WhichGearboxSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.tyres = PlayerProgress.WhichTyresSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.brakes = PlayerProgress.WhichBrakesSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.sides = PlayerProgress.WhichSidesSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.front = PlayerProgress.WhichFrontSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.rear = PlayerProgress.WhichRearSelected[(int)m_VehicleClass, m_Stunt];
            carPartSet.roof = PlayerProgress.WhichRoofSelected[(int)m_VehicleClass, m_Stunt];

            // A part the player does not own gets level 0 rather than no level, so every slot
            // always has a level.
            int? level = GetPartOwnershipLevel(CarPartData.carpartType.T_Chassis, carPartSet.chassis);
            carPartSet.chassisLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Engine, carPartSet.engine);
            carPartSet.engineLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Gearbox, carPartSet.gearbox);
            carPartSet.gearboxLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Tyres, carPartSet.tyres);
            carPartSet.tyresLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Brakes, carPartSet.brakes);
            carPartSet.brakesLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Sides, carPartSet.sides);
            carPartSet.sidesLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Front, carPartSet.front);
            carPartSet.frontLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Rear, carPartSet.rear);
            carPartSet.rearLevel = level.HasValue ? level.Value : 0;
            level = GetPartOwnershipLevel(CarPartData.carpartType.T_Roof, carPartSet.roof);
            carPartSet.roofLevel = level.HasValue ? level.Value : 0;

            m_CurrentPartDataSet.Init(m_VehicleClass, carPartSet);
        }

       
        //Modify stunt control flags based on approximating if there are any access points
        PlayerProgress.m_SpecialType[0] = m_CurrentPartDataSet.roofData.specialtype;
        // Slots 0 to 3 of the special arrays hold the roof, sides, front and rear in that order,
        // each with its type and control value, taken from the part data that Init filled in.
        PlayerProgress.m_SpecialTypeControlVar[0] = m_CurrentPartDataSet.roofData.specialvar;
        PlayerProgress.m_SpecialType[1] = m_CurrentPartDataSet.sidesData.specialtype;
        PlayerProgress.m_SpecialTypeControlVar[1] = m_CurrentPartDataSet.sidesData.specialvar;
        PlayerProgress.m_SpecialType[2] = m_CurrentPartDataSet.frontData.specialtype;
        PlayerProgress.m_SpecialTypeControlVar[2] = m_CurrentPartDataSet.frontData.specialvar;
        PlayerProgress.m_SpecialType[3] = m_CurrentPartDataSet.rearData.specialtype;
        PlayerProgress.m_SpecialTypeControlVar[3] = m_CurrentPartDataSet.rearData.specialvar;

		
		//Set this car's properties
		m_CurrentPartDataSet.CalcProperties();
		
		//Set the global car stats
        PlayerProgress.m_powerfromGarage = m_CurrentPartDataSet.GetProperty(PartDataSet.POWER);
        // These globals are written after CalcProperties, so they hold this loadout's stats rather
        // than the previous one's.
        PlayerProgress.m_drygripfromGarage = m_CurrentPartDataSet.GetProperty(PartDataSet.DRY_GRIP);
        PlayerProgress.m_wetgripfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.WET_GRIP);
        PlayerProgress.m_icegripfromGarage = m_CurrentPartDataSet.GetProperty(PartDataSet.ICE_GRIP);
        PlayerProgress.m_dragfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.DRAG);
        PlayerProgress.m_brakesfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.BRAKES);
        PlayerProgress.m_frontweightfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.FRONT_WEIGHT);
        PlayerProgress.m_backweightfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.BACK_WEIGHT);
        PlayerProgress.m_viewerappealfromGarage= m_CurrentPartDataSet.GetProperty(PartDataSet.VIEWER_APPEAL);
        // The car on show takes them too: its mass is the weights' sum, and its flight code divides by it.
        Car.comp.SetupCarPhysicsProperties();
		
		
        // Cleared before the build starts, so a selection made during the build requests one more
        // rebuild.
        recalccarflag = false;

		
        // The visible car is rebuilt from the fitted loadout after the stats are final.
        AttachCarParts(m_CurrentPartDataSet);
    }

    /// <summary>
    /// Shows the preview loadout on the car without recalculating or saving anything;
    /// ShowCurrentParts puts the fitted one back.
    /// </summary>
    public void ShowProposedParts()
    {
        AttachCarParts(m_ProposedPartDataSet);
    }

    public void ShowCurrentParts()
    {
        AttachCarParts(m_CurrentPartDataSet);
    }

    /// <summary>
    /// Marks a build as in progress until the CarBuilder's completion callback set in Start clears
    /// it.
    /// </summary>
    private void AttachCarParts(PartDataSet dataSet)
    {
        m_PartAttachmentInProgress = true;
        StartCoroutine(AttachCarPartsCoroutine(dataSet));
    }

    /// <summary>
    /// Passes the id of each part to the builder and starts the build. Gearbox and brakes ids are
    /// not passed, so those parts change stats only, not the car's look.
    /// </summary>
    private IEnumerator AttachCarPartsCoroutine(PartDataSet dataSet)
    {
        m_CarBuilder.bodyId = dataSet.chassisData.IDstring;
        m_CarBuilder.wheelId = dataSet.tyresData.IDstring;
        m_CarBuilder.roofId = dataSet.roofData.IDstring;
        m_CarBuilder.frontId = dataSet.frontData.IDstring;
        m_CarBuilder.backId = dataSet.rearData.IDstring;
        m_CarBuilder.sideId = dataSet.sidesData.IDstring;
        m_CarBuilder.engineId = dataSet.engineData.IDstring;
        // Build runs within this coroutine's first step; the flag set by AttachCarParts is cleared
        // only by onBuildCompleted.
        m_CarBuilder.Build();

        // The single yield ends the coroutine on the following frame.
        yield return null;
    }
}
