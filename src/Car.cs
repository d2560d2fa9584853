/*
 * Simulates and drives a player car on Unity wheel colliders. Update turns the stored vertical and
 * horizontal input into wheel torque, brake torque and a filtered steering angle, gated by the
 * start-light stage and a self-driving demo. FixedUpdate counts grounded wheels, adds anti-roll
 * and downforce, steers the body while airborne (flat, nose-first or barrel roll), holds two-wheel
 * driving, refreshes per-surface friction and records stats. Start adds helper components,
 * subscribes to challenge broadcasts and hooks the max-damage event, and ResetCar reloads
 * garage-derived physics and teleports the car. State is shared between these methods through
 * fields such as m_Flying, flytime, justcollidedcount and makecarstop, and the static go/comp
 * expose the most recently started instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using P31;
using UnityEngine;
using Object=UnityEngine.Object;
using Random=UnityEngine.Random;
using Regex=System.Text.RegularExpressions.Regex;
public class Car:CustomMonoBehaviour, IBroadcastListener {
#region Vars

/// <summary>
/// Sizes the wheel collider and surface-material arrays and bounds every per-wheel loop.
/// </summary>
private const uint NumFrontWheels = 2;
private const uint NumBackWheels = 2;
/// <summary>
/// Set in Start and cleared in OnDestroy, so the static go and comp refer to the last Car that ran
/// Start.
/// </summary>
private static GameObject m_GameObject;
private static Car         m_Component;

/// <summary>
/// Added in Start; Listen, the damage methods and ResetCar all dereference it, so it is null until
/// Start has run.
/// </summary>
private CarDamage m_CarDamage;

/// <summary>
/// Seconds accumulated in Update; zeroed by ResetCar and by the demo drive when it restarts after
/// 20 seconds, and it drives that demo's timeline.
/// </summary>
protected float m_drivetime;
/// <summary>
/// 1 while two-wheel driving is on: set by StartDrivingOnTwoWheels, cleared by FixedUpdate once
/// m_TwoWheelsControl passes 1 below 15 mph, or by ResetCar. While 1, Update halves the steering.
/// </summary>
protected int       m_Driveontwowheels;
/// <summary>
/// Cleared by StartDrivingOnTwoWheels and set back to 1 by FixedUpdate only after two-wheel driving
/// ends and all four wheels touch the ground.
/// </summary>
protected int m_Avoidoverturning = 1;//a var to set to allow the car to do 'twowheel' stuff or be able to be tipped over
/// <summary>
/// Local-space centre of mass, applied to the rigidbody at the end of SetupCarPhysicsProperties.
/// </summary>
public Vector3 m_CentreOfMass = new Vector3(0, -1.0f, 0);
protected WheelCollider[] m_FrontWheels = new WheelCollider[NumFrontWheels];
protected WheelCollider[] m_BackWheels  = new WheelCollider[NumBackWheels];
/// <summary>
/// 1 while airborne: set when no wheel touches the ground and cleared when all four do, or one
/// front and one back wheel do while driving on two wheels.
/// </summary>
protected int             m_Flying;
/// <summary>
/// Seconds spent airborne. It grows only while m_Flying is 1 and no wheel is down, and is zeroed
/// whenever m_Flying is 0.
/// </summary>
protected float flytime;
/// <summary>
/// Set to 1 when the car lands or collides after more than 3 seconds in the air. Cleared only by
/// clearTouchdown and ResetCar.
/// </summary>
protected int             m_Touchdown;
/// <summary>
/// Set by StartBarrelRolling and cleared when all four wheels (or the two-wheel pair) come down
/// after a flight, so one request lasts for one flight.
/// </summary>
protected int m_AllowBarrelRoll;
/// <summary>
/// These four barrel-roll values are refreshed from the body's Euler angles on every grounded
/// physics step, so a roll starts from the attitude at take-off.
/// </summary>
protected float m_BarrelAngle;
protected float     m_BarrelPitchAngle;
protected float m_BarrelTime;
protected float m_BarrelY;
/// <summary>
/// Last surface id seen under each wheel. A wheel in the air or on a collider without a shared
/// material keeps its previous id.
/// </summary>
protected PhysicMaterials.Id[] FrontWheelsMaterial = new PhysicMaterials.Id[NumFrontWheels];
protected PhysicMaterials.Id[] BackWheelsMaterial  = new PhysicMaterials.Id[NumBackWheels];
/// <summary>
/// While non-zero, FixedUpdate pins the car in place and counts this down. ResetCar sets it to 0.1
/// seconds.
/// </summary>
public float      resettimer;
protected float damagefailedcount;

/// <summary>
/// These four defaults hold only until SetupCarPhysicsProperties overwrites them from garage
/// values.
/// </summary>
protected float m_Torque = 200;
protected float     m_Brake             = 1000;
protected float     m_MinBrake          = 100;
protected float     m_Steer             = 10;
public Transform m_CameraTarget;
/// <summary>
/// Indices into the two-element front and back wheel arrays.
/// </summary>
protected static readonly int LEFT = 0;
protected static readonly int RIGHT = 1;
/// <summary>
/// Grounded wheel count (0 to 4) from the last FixedUpdate.
/// </summary>
protected int m_NumWheelsOnGround;

/// <summary>
/// Static, so it is shared by all cars. Update sets it to true every frame and to false only while
/// the self-driving demo runs.
/// </summary>
public static bool PlayerIsInControl = true;
/// <summary>
/// Linear and angular drag from the garage. FixedUpdate restores both from it every step, so drag
/// changes made by the flying modes last for one step only.
/// </summary>
private float      storedDrag;

/// <summary>
/// Throttle pressed before light stage 3 is added here per frame, without deltaTime. For example,
/// full throttle for 0.5 s at 60 fps adds 30, which drains at 20 per second. That gives about 1.5 s
/// of throttle divided by 3 after release instead of multiplied by 2.5.
/// </summary>
private float m_quickstartcontrol = 0;

#endregion

#region Monobehaviour callbacks
/// <summary>
/// Raw control input, written through the inputVertical and inputHorizontal setters. It is zeroed
/// by makecarstop, by max damage and by ResetCar.
/// </summary>
private float m_InputVertical;
private float     m_InputHorizontal;
/// <summary>
/// Counts FixedUpdate calls and is never reset here.
/// </summary>
public int        m_ticker = 0;

/// <summary>
/// Handles only ChallengeManagerBroadcast. Activation or restart teleports the car to the challenge
/// start point. A failure in Stunt state forces damage to maximum and bumps the failed count for
/// the current goal or stunt.
/// </summary>
bool IBroadcastListener.Listen(IBroadcast broadcast)
{
    if (broadcast.name == "ChallengeManagerBroadcast") {
        var type = (ChallengeManagerBroadcast.Content) broadcast.content;

        // The reset happens before the ResetOnStartPoint broadcast is queued, so its listeners see
        // the car already at the start point.
        if (type == ChallengeManagerBroadcast.Content.ActivatedChallenge || type == (ChallengeManagerBroadcast.Content.RestartedChallenge)) {
            var carStartPoint = ChallengeManager.comp.currentChallenge.m_CarStartPoint;
            ResetCar(carStartPoint.position, carStartPoint.rotation);

            BroadcastManager.comp.QueueBroadcast(new CarBroadcast(CarBroadcast.Content.ResetOnStartPoint));
        }

        if(type == ChallengeManagerBroadcast.Content.ChallengeFailed && Game.comp.GetGameState() == Game.GameState.Stunt){
            // The isAtMax check keeps a car that is already wrecked from being pushed to maximum
            // again.
            if(!m_CarDamage.isAtMax){
                m_CarDamage.IncreaseToMaxAmount();
            }
            if(Game.comp.IsPlayingGoal()){
               PlayerProgress.UpdateLastGoalFailedCount(Game.comp.selectedGoal);
            } else {
               PlayerProgress.UpdateLastStuntFailedCount(
                  (int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge
               );
            }
       }
    }

    // Returns false for every broadcast, handled or not.
    return false;
}

/// <summary>
/// Order matters here. The statics are set first so that helper components and broadcasts can reach
/// Car.comp, the body stays kinematic until ResetCar or the resettimer branch releases it, and anim
/// ids are computed before Update compares add-on hash codes.
/// </summary>
protected virtual void Start()
{
    m_GameObject = gameObject;
    m_Component = this;

    gameObject.AddComponent<CarControl>();
    m_CarSpeed = gameObject.AddComponent<CarSpeed>();
    m_CarAddOns = gameObject.AddComponent<CarAddOns>();
    m_CarDamage = gameObject.AddComponent<CarDamage>();

    // Keeps the car out of the simulation until ResetCar or FixedUpdate's resettimer branch clears
    // isKinematic.
    rigidbody.isKinematic = true;

    //setup broadcast listener
   m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new [] {
      "ChallengeManagerBroadcast"
   });
   // Detached again in OnDestroy.
   m_BroadcastListenerHelper.Attach();

    // Default car properties.
    SetupCarPhysicsProperties();
    // Initial air state. The physics setup just before this skips wheel colliders that are still
    // unassigned.
    m_Flying = 0;
    flytime = 0;
    m_Touchdown = 0;
    SetupAnimHashCodesAndZeroControlVars();
    
    // On reaching maximum damage, input is zeroed so no torque or steering follows. The explosion
    // sound and blow-apart forces are applied, then FullyDamaged is broadcast.
    m_CarDamage.onMaxAmountReached += () => {
        m_InputVertical = 0.0f;
        m_InputHorizontal = 0.0f;
        EnginePlayer.TriggerExplosion();
        BlowupCar100PercentDamage();

        BroadcastManager.comp.QueueBroadcast(
            new CarBroadcast( CarBroadcast.Content.FullyDamaged)
        );
    };
}

public enum FlyingBehaviour
{
    NOTHING = 0,
    INCREASEDDRAG = 1,
    LANDFLAT = 2,
    LANDNOSEFIRST = 3,
    BARRELROLL = 4
}

/// <summary>
/// Value from the most recent FixedUpdate, not this frame.
/// </summary>
public int numWheelsOnGround
{
    get { return m_NumWheelsOnGround; }
}

protected FlyingBehaviour m_flyingbehaviour;

/// <summary>
/// Does nothing until a body is assigned. Otherwise it applies the start-light rules to the
/// throttle, may take over control for the demo drive, filters and scales the steering, then writes
/// torque, brakes and steer angle to every assigned wheel collider.
/// </summary>
protected virtual void Update()
{
    if (m_CarBody == null)
    {
        return;
    }

    m_drivetime += Time.deltaTime;
    
    // Runs before makecarstop zeroes the input, so add-on animations still react to this frame's
    // input.
    DealWithAnimatedAddOns();

    if (makecarstop)
    {
        m_InputVertical = 0;
        m_InputHorizontal = 0;
    }

    float veroutput = m_InputVertical;
    float torque = 0;
    float brakes = 0;
    float rot_z = 0;

	// The car-space forward speed (z) decides below whether negative throttle brakes or reverses.
	Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);

    float speed = m_CarSpeed.milesPerHour;

    // The stage is a float and its bands are handled separately. Below 1, the quick-start total is
    // cleared and any non-zero stage stops the car. Below 3, the throttle is suppressed. Strictly
    // between 3 and 4, the car is released.
    float startlightstage = StuntHUD.GetStartLightStage();
    if (startlightstage < 1)
    {
        m_quickstartcontrol = 0;
        if (startlightstage != 0)
        {
            makecarstop = true;
        }
    }

    // Throttle before stage 3 never reaches the wheels. Its absolute value is stored as a penalty
    // instead.
    if (startlightstage < 3)
    {
        float val = veroutput;
        if (val < 0)
        {
            val = -val;
        }
        m_quickstartcontrol += val;
        veroutput = 0;
        if (m_drivetime < 3)
        {
            EnginePlayer.SetMode(0);
        }
    }
    // Strict bounds, so exactly 3 or 4 applies neither the penalty nor the 2.5x boost.
    if ((startlightstage > 3) && (startlightstage < 4))
    {
        makecarstop = false;

        if (m_quickstartcontrol > 0)
        {
            m_quickstartcontrol -= Time.deltaTime * 20;
            veroutput /= 3;
        }
        else
        {
            veroutput *= 2.5f;
        }
        EnginePlayer.SetMode(1);
    }
    PlayerIsInControl = true;
    // At light stage 0 in Stunt state, stunt 0 with challenge 0 (and not FC) runs a self-driving
    // demo. Any other selection holds the car still.
    if ((Game.comp.GetGameState() == Game.GameState.Stunt) && (startlightstage == 0))
    {
        if ((Game.comp.selectedStunt == 0) && (Game.comp.selectedChallenge == 0) && !Game.comp.IsPlayingFC())
        {
            PlayerIsInControl = false;
            m_InputHorizontal = 0;
            Transform startpos = transform;
            var position = startpos.position;
            // Steers ±0.1 back toward x = 0, with a dead band from -1 to 1.
            if (position.x < -1)
            {
                m_InputHorizontal = 0.1f;
            }
            if (position.x > 1)
            {
                m_InputHorizontal = -0.1f;
            }

            // The demo timeline is idle for the first 3 s, then full throttle. The accelerating
            // sound plays on the ground until 13 s and only in the windows 11 to 11.5 s and 14 to
            // 15 s while airborne. At 20 s the car resets to the start point and the clock
            // restarts.
            if (m_drivetime > 3)
            {
                veroutput = 1;
                if (m_Flying == 0)
                {
                    if (m_drivetime > 13)
                    {
                        EnginePlayer.SetAccelerating(false);
                    }
                    else
                    {
                        EnginePlayer.SetAccelerating(true);
                    }
                }
                else
                {
                    EnginePlayer.SetAccelerating(false);
                    if ((m_drivetime > 11) && (m_drivetime < 11.5f))
                    {
                        EnginePlayer.SetAccelerating(true);
                    }
                    if ((m_drivetime > 14) && (m_drivetime < 15))
                    {
                        EnginePlayer.SetAccelerating(true);
                    }
                }
                if (EnginePlayer.GetMode() == 0)
                {
                    EnginePlayer.SetMode(1);
                }
            }
            else
            {
                EnginePlayer.SetAccelerating(false);
                EnginePlayer.SetMode(0);
            }

            if (m_drivetime > 20)
            {
                var carStartPoint = ChallengeManager.comp.currentChallenge.m_CarStartPoint;
                ResetCar(carStartPoint.position, carStartPoint.rotation);

                m_drivetime = 0;
            }
        }
        else
        {
            makecarstop = true;
        }
    }
    float newhorizontal = m_InputHorizontal;
    // With touch buttons, steering input is capped at ±0.6, so the full lock never reaches the
    // wheels.
    if (Settings.comp.controlType == Settings.ControlType.TouchButtons)
    {
        if (newhorizontal < -0.6f)
        {
            newhorizontal = -0.6f;
        }
        if (newhorizontal > 0.6f)
        {
            newhorizontal = 0.6f;
        }
    }
    // Target steer angle in degrees. With m_Steer = 20 from setup, an input of 0.5 gives 10.
    float realsteer = m_Steer * newhorizontal;

    // The applied angle approaches the target at m_Steer × filterreduction degrees per second.
    // With m_Steer = 20 that is 60 per second, or 400 per second when the target is within ±0.05
    // of centre, so releasing steering recentres quickly. The overshoot checks snap it exactly
    // onto the target.
    float filterreduction = 3;
    if ((realsteer > -0.05f) && (realsteer < 0.05f))
    {
        filterreduction = 20;
    }
    if (lastframesteerangle < realsteer)
    {
        lastframesteerangle += (Time.deltaTime * m_Steer) * filterreduction;
        if (lastframesteerangle > realsteer)
        {
            lastframesteerangle = realsteer;
        }
    }
    else
    {
        if (lastframesteerangle > realsteer)
        {
            lastframesteerangle -= (Time.deltaTime * m_Steer) * filterreduction;
            if (lastframesteerangle < realsteer)
            {
                lastframesteerangle = realsteer;
            }
        }
    }

    // Keeps the filtered angle within ±m_Steer.
    if (lastframesteerangle > m_Steer)
    {
        lastframesteerangle = m_Steer;
    }
    if (lastframesteerangle < -m_Steer)
    {
        lastframesteerangle = -m_Steer;
    }

    rot_z = lastframesteerangle;

    // Steering gain grows at low speed: factor 2 at 0 mph (and for negative speeds, which clamp to
    // 0), 1.25 at 60 mph, 1 at 120 mph and above.
    float speedtheta = 1.0f - Mathf.Clamp01(speed / 120);
    rot_z *= (1 + speedtheta * speedtheta);

    if (m_Driveontwowheels == 1)
    {
        rot_z /= 2;
    }


    // Engine speed and skid sounds are only updated when the engine player is not in mode 0.
    if (EnginePlayer.GetMode() != 0)
    {
        EnginePlayer.setSpeed(speed);
        EnginePlayer.SetSkidVolume(rigidbody.angularVelocity.y);
    }
    // Brake lights are switched off every frame and on again only for negative throttle while
    // grounded.
    carBody.brakeLights.active = false;
    // Only a grounded car gets drive or brake torque. In the air both stay 0 and are still written
    // to the wheels.
    if (m_Flying == 0)
    {
        if (veroutput >= 0)
        {
            torque = m_Torque * veroutput;
            EnginePlayer.SetBraking(false);
        }
        else
        {
            carBody.brakeLights.active = true;
            EnginePlayer.SetBraking(true);
            // Above 0.1 forward speed, negative throttle brakes with at least m_MinBrake.
            // SetupCarPhysicsProperties makes m_Brake five times m_MinBrake, so input -0.1 gives
            // m_MinBrake and -1 gives five times that. Otherwise the car reverses at half torque.
            if (localVelocity.z > 0.1f)
            {
                brakes = Mathf.Max(m_MinBrake, -veroutput * m_Brake);

                // ice surfaces can have reduced braking effectiveness depending on grip
                if (FrontWheelsMaterial[0] == PhysicMaterials.Id.IceDrivingSurface)
                {
                    // Only the front-left wheel's surface is checked. Grip is converted to float
                    // before dividing, so icegrip 40 scales braking to 40% instead of truncating
                    // to 0.
                    int icegrip = PlayerProgress.m_icegripfromGarage;
                    float brakereductionefficiency = icegrip;
                    brakereductionefficiency /= 100;
                    brakes *= brakereductionefficiency;
                }
            }
            else
            {
                torque = m_Torque * veroutput * 0.50f;
                if (startlightstage > 4)
                {
                    EnginePlayer.SetMode(3);
                }
            }
        }
    }

    // Apply the torque are brakes to all four wheels.
    for (int i = 0; i < NumFrontWheels; i++)
    {
        // Null colliders are skipped because they are assigned only through the collider setters.
        // Only front wheels receive a steer angle.
        WheelCollider wheel = m_FrontWheels[i];
        if (wheel != null)
        {
            wheel.motorTorque = torque;
            wheel.brakeTorque = brakes;
            wheel.steerAngle = rot_z;
        }
    }
    for (int i = 0; i < NumBackWheels; i++)
    {
        WheelCollider wheel = m_BackWheels[i];
        if (wheel != null)
        {
            wheel.motorTorque = torque;
            wheel.brakeTorque = brakes;
        }
    }
}

/// <summary>
/// For each attachment slot, the add-on's hashCode is compared with the ids from
/// SetupAnimHashCodesAndZeroControlVars, and matching parts are posed. Most values ease toward a
/// target with x += dt·k·(target − x). With k = 10 at 60 fps, each frame closes one sixth of the
/// remaining gap. Each branch indexes bits[0].children directly, so the add-on must have those
/// children.
/// </summary>
private void DealWithAnimatedAddOns()
{
    var backAddOn = addOns.back;
    if (backAddOn != null)
    {
        // The trailer's easing rate is |mph| / 30 × 2.5, so 30 mph gives 2.5. The tiller follows
        // 60° per unit of steering, and the static comp instance supplies the speed.
        if (backAddOn.hashCode == idfarmtrailerhashcode)
        {
            float wantedangle = 0;
            float howmuchmore = 0;

            float speed = comp.carSpeed.milesPerHour;
            if (speed < 0)
            {
                speed = -speed;
            }
            speed /= 30;
            speed *= 2.5f;
            farmtrailerspeed = speed;

            wantedangle = m_InputHorizontal * 60;
            howmuchmore = Time.deltaTime * farmtrailerspeed * (wantedangle - farmtrailerangle);
            farmtrailerangle += howmuchmore;
            GameObject tiller;
            Vector3 localangles;
            CarAddOnBit bit = backAddOn.bits[0];
            localangles = bit.transform.localEulerAngles;
            localangles.y = -farmtrailerangle;
            tiller = bit.children[0];
            tiller.transform.localEulerAngles = localangles;

            tiller = bit.children[1];
            localangles = bit.transform.localEulerAngles;
            // The wheel angle grows by 1.5 × mph every frame with no wrap, and negative speed
            // spins it backward.
            farmtrailerwheelsangle += comp.carSpeed.milesPerHour * 1.5f;
            localangles.x = farmtrailerwheelsangle;
            tiller.transform.localEulerAngles = localangles;
        }

        // Input below -0.1 (braking or reversing) opens the two flaps to 80° in mirrored
        // directions. Otherwise they ease shut.
        if (backAddOn.hashCode == idluggagehashcode)
        {
            float wantedangle = 0;
            float howmuchmore = 0;
            if (m_InputVertical < -0.1f)
            {
                wantedangle = 80;
            }
            howmuchmore = Time.deltaTime * 10 * (wantedangle - luggageopenedangle);
            luggageopenedangle += howmuchmore;
            GameObject flap;
            Vector3 localangles;
            CarAddOnBit bit = backAddOn.bits[0];
            flap = bit.children[0];
            localangles = flap.transform.localEulerAngles;
            localangles.y = -luggageopenedangle;
            flap.transform.localEulerAngles = localangles;

            flap = bit.children[1];
            localangles = flap.transform.localEulerAngles;
            localangles.y = luggageopenedangle;
            flap.transform.localEulerAngles = localangles;
        }

        // The second part aims at 90% of the first target and eases at rate 4 instead of 12, so it
        // lags behind the first.
        if (backAddOn.hashCode == idwheeliebinhashcode)
        {
            float wantedangle = 0;
            float howmuchmore = 0;
            if (m_InputVertical < -0.1f)
            {
                wantedangle = 88;
            }
            howmuchmore = Time.deltaTime * 12 * (wantedangle - wheeliebinopenedangle);
            wheeliebinopenedangle += howmuchmore;
            wantedangle *= 0.9f;
            howmuchmore = Time.deltaTime * 4 * (wantedangle - wheeliebinopenedangle2);
            wheeliebinopenedangle2 += howmuchmore;
            GameObject payload;
            Vector3 localangles;
            CarAddOnBit bit = backAddOn.bits[0];
            payload = bit.children[0];
            localangles = payload.transform.localEulerAngles;
            localangles.x = -wheeliebinopenedangle;
            payload.transform.localEulerAngles = localangles;

            payload = bit.children[1];
            localangles = payload.transform.localEulerAngles;
            localangles.x = -wheeliebinopenedangle2;
            payload.transform.localEulerAngles = localangles;
        }

        // The propeller's spin, in degrees per frame, eases slowly (rate 0.2) toward 3 + 10 ×
        // throttle: 13 at full throttle and 3 when idle. The two rotors turn at 1× and 1.1× that
        // rate, and the two steering parts turn to −50° and −45° per unit of steering.
        if (backAddOn.hashCode == idswampboatprophashcode)
        {
            float wantedangle = 0;
            float howmuchmore = 0;
            wantedangle = m_InputVertical * 10;
            wantedangle += 3;
            howmuchmore = Time.deltaTime * 0.2f * (wantedangle - swampboatpropspeed);
            swampboatpropspeed += howmuchmore;
            wantedangle = m_InputHorizontal * -50;
            howmuchmore = Time.deltaTime * 10 * (wantedangle - swampboatpropangle);
            swampboatpropangle += howmuchmore;
            GameObject gobit;
            Vector3 localangles;
            CarAddOnBit bit = backAddOn.bits[0];
            gobit = bit.children[0];
            localangles = gobit.transform.localEulerAngles;
            localangles.z -= swampboatpropspeed;
            gobit.transform.localEulerAngles = localangles;

            gobit = bit.children[1];
            localangles = gobit.transform.localEulerAngles;
            localangles.z -= swampboatpropspeed * 1.1f;
            gobit.transform.localEulerAngles = localangles;

            gobit = bit.children[2];
            localangles = gobit.transform.localEulerAngles;
            localangles.y = swampboatpropangle;
            gobit.transform.localEulerAngles = localangles;
            gobit = bit.children[3];
            localangles = gobit.transform.localEulerAngles;
            localangles.y = swampboatpropangle * 0.9f;
            gobit.transform.localEulerAngles = localangles;
        }

        // Both parts spin a fixed 250° per frame, regardless of input.
        if (backAddOn.hashCode == idsubmarineenginehashcode)
        {
            submarineenginespeed = 250;
            GameObject body;
            Vector3 localangles;
            CarAddOnBit bit = backAddOn.bits[0];
            body = bit.children[0];
            localangles = body.transform.localEulerAngles;
            localangles.z -= submarineenginespeed;
            body.transform.localEulerAngles = localangles;

            body = bit.children[1];
            localangles = body.transform.localEulerAngles;
            localangles.z -= submarineenginespeed;
            body.transform.localEulerAngles = localangles;
        }
        if (backAddOn.hashCode == idrudderhashcode)
        {
            CarAddOnBit bit = backAddOn.bits[0];
            GameObject body = bit.children[0];
            Vector3 localangles = body.transform.localEulerAngles;
            float wantedangle = 0;
            float howmuchmore = 0;
            wantedangle = m_InputHorizontal * -50;
            howmuchmore = Time.deltaTime * 10 * (wantedangle - rudderangle);
            rudderangle += howmuchmore;
            localangles.y = rudderangle;
            body.transform.localEulerAngles = localangles;
        }

        if (backAddOn.hashCode == idairboatengine)
        {
            CarAddOnBit bit = backAddOn.bits[0];
            GameObject gobit = bit.children[0];
            Vector3 localangles = gobit.transform.localEulerAngles;
            float wantedangle = 0;
            float howmuchmore = 0;
            wantedangle = m_InputVertical * 10;
            wantedangle += 3;
            howmuchmore = Time.deltaTime * 0.2f * (wantedangle - airboatenginespeed);
            airboatenginespeed += howmuchmore;
            localangles.z -= airboatenginespeed;
            gobit.transform.localEulerAngles = localangles;
        }
        // A state machine runs on rocketmotorcontrol. Below 10, throttle above 0.8 charges it at 1
        // per second, and anything else drains it at 4 per second, floored at 0. Crossing into the
        // 5 to 6 band fires the particles and jumps to 10. From 10 to 15 it pushes with force 500
        // along forward every frame, then returns to 0.
        if (backAddOn.hashCode == idrocketmotorhascode)
        {
            if (rocketmotorcontrol < 10)
            {
                if (m_InputVertical > 0.8f)
                {
                    rocketmotorcontrol += Time.deltaTime;
                }
                else
                {
                    rocketmotorcontrol -= Time.deltaTime * 4;
                }
            }
            else
            {
                rocketmotorcontrol += Time.deltaTime;
                if (rocketmotorcontrol < 15)
                {
                    float push = 500;
                    rigidbody.AddForce(push * transform.forward);
                }
                else
                {
                    rocketmotorcontrol = 0;
                }
            }

            if (rocketmotorcontrol < 0)
            {
                rocketmotorcontrol = 0;
            }
            if ((rocketmotorcontrol > 5) && (rocketmotorcontrol < 6))
            {
                backAddOn.EnableParticleEmitters(5);
                rocketmotorcontrol = 10;
            }


            CarAddOnBit bit = backAddOn.bits[0];
            GameObject gobit = bit.children[0];
            Vector3 localangles = gobit.transform.localEulerAngles;

            float wantedangle = 0;
            float howmuchmore = 0;

            // The gauge needle aims at 180 − 36 × charge, so 180° at 0 and 0° once the charge
            // reaches 5 or more.
            if (rocketmotorcontrol < 5)
            {
                wantedangle = 180 - (rocketmotorcontrol * 36);
            }
            howmuchmore = Time.deltaTime * 5 * (wantedangle - rocketmotorgaugeangle);
            rocketmotorgaugeangle += howmuchmore;
            localangles.z = rocketmotorgaugeangle;
            gobit.transform.localEulerAngles = localangles;
        }
    }
    var frontAddOns = addOns.front;
    if (frontAddOns != null)
    {
        // The same spin-up easing as the airboat engine: toward 3 + 10 × throttle degrees per
        // frame.
        if (frontAddOns.hashCode == idfrontprop)
        {
            CarAddOnBit bit = frontAddOns.bits[0];
            GameObject gobit = bit.children[0];
            Vector3 localangles = gobit.transform.localEulerAngles;
            float wantedangle = 0;
            float howmuchmore = 0;
            wantedangle = m_InputVertical * 10;
            wantedangle += 3;
            howmuchmore = Time.deltaTime * 0.2f * (wantedangle - frontpropspeed);
            frontpropspeed += howmuchmore;
            localangles.z -= frontpropspeed;
            gobit.transform.localEulerAngles = localangles;
        }
    }

    var sidesAddOns = addOns.sides;
    if (sidesAddOns != null)
    {
        if(sidesAddOns.hashCode == idsportswingshashcode)
        {
            // Particles are enabled on every frame the car is airborne.
            if(m_Flying != 0)
            {sidesAddOns.EnableParticleEmitters(5);}
        }
    }

	var topAddOns = addOns.top;
	if (topAddOns != null)
	{
        if (topAddOns.hashCode == idplanewinghashcode)
        {
            CarAddOnBit bit = topAddOns.bits[0];
            GameObject wing = bit.children[0];
            Vector3 localangles = wing.transform.localEulerAngles;
            float wantedangle = 0;
            float howmuchmore = 0;
            // The wing tilts −45° per unit of throttle in the air and returns to 0 on the ground.
            wantedangle = m_InputVertical * -45;
            if (m_Flying == 0)
            {
                wantedangle = 0;
            }
            else
            {
                topAddOns.EnableParticleEmitters(5);
            }
            howmuchmore = Time.deltaTime * 10 * (wantedangle - planewingangle);
            planewingangle += howmuchmore;
            localangles.x = -planewingangle;
            wing.transform.localEulerAngles = localangles;
        }

        if(topAddOns.hashCode == idpianohashcode)
        {
            float wantedangle=0;
            float howmuchmore=0;
            if(m_InputVertical < -0.1f)
            {
                wantedangle =45;
            }
            howmuchmore = Time.deltaTime * 10 * (wantedangle - pianoopenedangle);
            pianoopenedangle +=howmuchmore;
            // The keys flicker from sin(8t) + cos(1.5t). A sum above 0.5 becomes 75°, a negative
            // sum becomes 0, and sums between 0 and 0.5 pass through as sub-degree angles. Below
            // 10 mph the keys rest at 0.
            wantedangle = Mathf.Sin(Time.fixedTime*8);
            wantedangle +=Mathf.Cos(Time.fixedTime *1.5f);
            if(wantedangle <0)
            {
                wantedangle=0;
            }
            if(wantedangle >0.5f)
            {
                wantedangle=75;
            }
            if(m_CarSpeed.milesPerHour <10)
            {
                wantedangle = 0;
            }
            howmuchmore = Time.deltaTime * 10 * (wantedangle - pianokeyboardangle);
            pianokeyboardangle +=howmuchmore;

            GameObject keyboard;
            Vector3 localangles;
            CarAddOnBit bit = topAddOns.bits[0];
            keyboard = bit.children[0];
            localangles = keyboard.transform.localEulerAngles;
            localangles.x = -pianoopenedangle;
            keyboard.transform.localEulerAngles = localangles;

            keyboard = bit.children[1];
            localangles = keyboard.transform.localEulerAngles;
            localangles.z = pianokeyboardangle;
            keyboard.transform.localEulerAngles = localangles;

        }

        if(topAddOns.hashCode == idramonroofhashcode)
        {
            float wantedamount=0;
            float howmuchmore=0;

            // After SetRamJustTriggered this counter is in milliseconds. For about 300 ms the ram
            // extends toward 0.8 at rate 75, capped at 0.8. After that it retracts toward 0 at
            // rate 2.
            if(ramonroofjusttriggered!=0)
            {
                wantedamount = 0.8f;
                ramonroofjusttriggered +=(int)(Time.deltaTime*1000);
                if(ramonroofjusttriggered>300)
                {
                    ramonroofjusttriggered = 0;
                }
            }
            if(wantedamount>0)
            {
                howmuchmore = Time.deltaTime * 75 * (wantedamount - ramonroofheight);
                ramonroofheight +=howmuchmore;
                if(ramonroofheight >0.8f)
                {
                    ramonroofheight =0.8f;
                }
            }
            else
            {
                howmuchmore = Time.deltaTime * 2 * (wantedamount - ramonroofheight);
                ramonroofheight +=howmuchmore;
            }

            GameObject bonnet;
            Vector3 localpos;
            CarAddOnBit bit = topAddOns.bits[0];
            bonnet = bit.children[0];
            localpos = bonnet.transform.localPosition;
            localpos.y = -ramonroofheight;
            bonnet.transform.localPosition = localpos;
        }
    }
}

/// <summary>
/// Starts the ram's 300 ms extension and drops the current height to 0, so each trigger replays
/// from retracted.
/// </summary>
public void SetRamJustTriggered()
{
    ramonroofjusttriggered = 1; //int, but 1 for just triggered, counts in milliseconds
    ramonroofheight = 0;
}
public int GetRamJustTriggered()
{
    return ramonroofjusttriggered;
}

/// <summary>
/// The filtered steer angle carried between frames by Update.
/// </summary>
private float lastframesteerangle = 0;
/// <summary>
/// Seconds left after a side contact, set to 0.5 by OnCollisionEnter. While positive, grip is
/// forced to 10, front sideways stiffness drops to 0.01 and the downforce is skipped.
/// </summary>
private float justcollidedcount = 0;

/// <summary>
/// When true, Update zeroes the input and FixedUpdate bleeds off horizontal velocity.
/// </summary>
public bool makecarstop = false;

protected virtual void LateUpdate()
{}


/// <summary>
/// Returns until a body is assigned. Otherwise it sets gravity, reads ground contacts, handles a
/// pending reset, applies anti-roll, updates surfaces and the air or ground state, steers in the
/// air, holds two-wheel balance, rebuilds friction, applies stopping and records stats. The four
/// GetGroundHit calls have no null check, so all four colliders must be assigned first.
/// </summary>
protected virtual void FixedUpdate()
{
    if (m_CarBody == null)
    {
        return;
    }
    m_ticker++;

    // LANDFLAT is the default every step. The special-part checks and the barrel-roll request can
    // replace it below.
    m_flyingbehaviour = FlyingBehaviour.LANDFLAT;

    bool playingBigDownhillChallenge = false;
    if (Game.comp.selectedStunt == 23) {
        playingBigDownhillChallenge = true;
    }

    if (playingBigDownhillChallenge) {
        // Physics.gravity is global, so the reduced gravity for stunt 23 applies to every
        // rigidbody in the scene. It is rewritten every step.
        Physics.gravity = new Vector3(0, -0.75f, 0);
    }
    else
        {
        Physics.gravity = new Vector3(0, -9.8f, 0);
        }


    WheelHit[] hits = new WheelHit[4];
    float x_cor;
    float y_cor;
    float z_cor;
    int numWheelsOnFloorFnt = 0;
    int numWheelsOnFloorBack = 0;
    bool hitFrontLeft = m_FrontWheels[LEFT].GetGroundHit(out hits[0]);
    bool hitFrontRight = m_FrontWheels[RIGHT].GetGroundHit(out hits[1]);
    bool hitBackLeft = m_BackWheels[LEFT].GetGroundHit(out hits[2]);
    bool hitBackRight = m_BackWheels[RIGHT].GetGroundHit(out hits[3]);
    if (hitFrontLeft)
    {
        numWheelsOnFloorFnt++;
    }
    if (hitFrontRight)
    {
        numWheelsOnFloorFnt++;
    }
    if (hitBackLeft)
    {
        numWheelsOnFloorBack++;
    }
    if (hitBackRight)
    {
        numWheelsOnFloorBack++;
    }
    m_NumWheelsOnGround = numWheelsOnFloorFnt+numWheelsOnFloorBack ;

    // While the reset timer runs (ResetCar's 0.1 s is 5 steps at 0.02 s), each step reapplies the
    // physics setup and releases kinematic mode. It zeroes the spin and sets the velocity to zero,
    // or to 10 downward if no wheel is down so the car settles. It also re-aligns rotation with
    // the challenge start point.
    if (resettimer!=0)
    {
		SetupCarPhysicsProperties();
        resettimer -= (Time.deltaTime);
        if (resettimer < 0)
        {
            resettimer = 0;
        }
        if (resettimer > 1)
        {
            resettimer = 1;
        }
        rigidbody.isKinematic = false;
        Vector3 val;
        val.x = 0;
        val.y = 0;
        val.z = 0;
        if (m_NumWheelsOnGround == 0)
        {
            val.y = -10;
        }
        rigidbody.velocity = val;
        rigidbody.angularVelocity = Vector3.zero;
        var carStartPoint = ChallengeManager.comp.currentChallenge.m_CarStartPoint;
        rigidbody.transform.rotation = carStartPoint.rotation;
        damagefailedcount = 0;
    }

    float wheelMass = 5000;
    float wheelTravel = 1000;

    // A wheel's load is the compression fraction (−hitY − radius) / suspensionDistance. For
    // example, radius 0.4, travel 0.2 and a hit at y = −0.5 give 0.5. An airborne wheel counts as
    // 1. Left/right differences (×5000) and front/back differences (×1000) push each grounded
    // wheel along its up axis to even out body roll.
    if (m_Avoidoverturning == 1)
    {
        //for countering forces that cause over turning
        float loadFL = 1;
        float loadFR = 1;
        float loadBL = 1;
        float loadBR = 1;

        if (hitFrontLeft)
        {
            y_cor = m_FrontWheels[LEFT].transform.InverseTransformPoint(hits[0].point).y;
            loadFL = (-y_cor - m_FrontWheels[LEFT].radius) / m_FrontWheels[LEFT].suspensionDistance;
        }

        if (hitFrontRight)
        {
            y_cor = m_FrontWheels[RIGHT].transform.InverseTransformPoint(hits[1].point).y;
            loadFR = (-y_cor - m_FrontWheels[RIGHT].radius) / m_FrontWheels[RIGHT].suspensionDistance;
        }

        if (hitBackLeft)
        {
            y_cor = m_BackWheels[LEFT].transform.InverseTransformPoint(hits[2].point).y;
            loadBL = (-y_cor - m_BackWheels[LEFT].radius) / m_BackWheels[LEFT].suspensionDistance;
        }

        if (hitBackRight)
        {
            y_cor = m_BackWheels[RIGHT].transform.InverseTransformPoint(hits[3].point).y;
            loadBR = (-y_cor - m_BackWheels[RIGHT].radius) / m_BackWheels[RIGHT].suspensionDistance;
        }


        float forcefrontdiff;
        float forcesidediff;

        forcefrontdiff = (loadFL - loadFR) * wheelMass;
        forcesidediff = (loadFL - loadBL) * wheelTravel;
        if (hitFrontLeft)
        {
            rigidbody.AddForceAtPosition(m_FrontWheels[LEFT].transform.up * (-forcefrontdiff - forcesidediff),
                                         m_FrontWheels[LEFT].transform.position);
        }
        forcesidediff = (loadFR - loadBR) * wheelTravel;
        if (hitFrontRight)
        {
            rigidbody.AddForceAtPosition(m_FrontWheels[RIGHT].transform.up * (forcefrontdiff - forcesidediff),
                                         m_FrontWheels[RIGHT].transform.position);
        }
        forcefrontdiff = (loadBL - loadBR) * wheelMass;
        forcesidediff = (loadFL - loadBL) * wheelTravel;

        if (hitBackLeft)
        {
            rigidbody.AddForceAtPosition(m_BackWheels[LEFT].transform.up * (-forcefrontdiff + forcesidediff),
                                         m_BackWheels[LEFT].transform.position);
        }
        forcesidediff = (loadFR - loadBR) * wheelTravel;

        if (hitBackRight)
        {
            rigidbody.AddForceAtPosition(m_BackWheels[RIGHT].transform.up * (forcefrontdiff + forcesidediff),
                                         m_BackWheels[RIGHT].transform.position);
        }
    }

    // Each grounded wheel records its surface id only when the hit collider has a shared material.
    if (hitFrontLeft)
    {
        PhysicMaterial material = hits[0].collider.sharedMaterial;
        if (material != null)
        {
            FrontWheelsMaterial[LEFT] = PhysicMaterials.comp.GetIdFromPhysicMaterial(material);
        }
    }
    if (hitFrontRight)
    {
        PhysicMaterial material = hits[1].collider.sharedMaterial;
        if (material != null)
        {
            FrontWheelsMaterial[RIGHT] = PhysicMaterials.comp.GetIdFromPhysicMaterial(material);
        }
    }
    if (hitBackLeft)
    {
        PhysicMaterial material = hits[2].collider.sharedMaterial;
        if (material != null)
        {
            BackWheelsMaterial[LEFT] = PhysicMaterials.comp.GetIdFromPhysicMaterial(material);
        }
    }
    if (hitBackRight)
    {
        PhysicMaterial material = hits[3].collider.sharedMaterial;
        if (material != null)
        {
            BackWheelsMaterial[RIGHT] = PhysicMaterials.comp.GetIdFromPhysicMaterial(material);
        }
    }


    // Touching down after more than 1 s in the air plays the landing sound. After more than 3 s it
    // also sets m_Touchdown.
    if (numWheelsOnFloorFnt > 0 || numWheelsOnFloorBack > 0)
    {
        if (m_Flying == 1)
        {
            if (flytime > 3.0f)
            {
                m_Touchdown = 1;
                EnginePlayer.TriggerLanding();
            }
            if (flytime > 1.0f)
            {
                EnginePlayer.TriggerLanding();
            }
        }
    }

    // All four wheels down ends the flight. The barrel-roll request is dropped only if the car was
    // actually flying.
    if (numWheelsOnFloorFnt == 2 && numWheelsOnFloorBack == 2)
    {
        if (m_Flying == 1)
        {
            m_AllowBarrelRoll = 0;
        }
        m_Flying = 0;
        flytime = 0;
        if (StuntHUD.GetStartLightStage() > 3)
        {
            EnginePlayer.SetMode(1);
        }
    }
    // While driving on two wheels, one front plus one back wheel on the ground also counts as
    // landed.
    if ((m_Driveontwowheels == 1) && (numWheelsOnFloorFnt == 1) && (numWheelsOnFloorBack == 1))
    {
        if (m_Flying == 1)
        {
            m_AllowBarrelRoll = 0;
        }
        m_Flying = 0;
        flytime = 0;
        EnginePlayer.SetMode(1);
    }

    if (numWheelsOnFloorFnt == 0 && numWheelsOnFloorBack == 0)
    {
        m_Flying = 1;
        EnginePlayer.SetMode(2);
    }
    // Euler angles are in the 0 to 360 degree range. They feed the barrel-roll snapshot below.
    Vector3 newangles = comp.transform.eulerAngles;
    x_cor = newangles.x;
    newangles = comp.transform.eulerAngles;
    y_cor = newangles.y;
    newangles = comp.transform.eulerAngles;
    z_cor = newangles.z;

    // Grounded, upright, and not just after a side hit: a constant force of −10000 along the
    // body's up axis presses the car down.
    if (m_Avoidoverturning == 1 && justcollidedcount <= 0)
    {
        if ((numWheelsOnFloorFnt == 2) && (numWheelsOnFloorBack == 2))
        {
            Vector3 toup = transform.up;
            if (toup.y >= 0)
            {
                Vector3 correction;
                correction = rigidbody.transform.up * (-10000000 / 1000);
                rigidbody.AddForce(correction.x, correction.y, correction.z);
            }
        }
    }

    // On the ground, the current roll, pitch and yaw are saved as the barrel roll's starting
    // attitude.
    if (m_Flying == 0)
    {
        m_BarrelAngle = z_cor;
        m_BarrelPitchAngle = x_cor;
        m_BarrelY = y_cor;
        m_BarrelTime = 0;
        flytime = 0;
    }

    rigidbody.angularDrag = storedDrag;
    rigidbody.drag = storedDrag;
    // In-air control runs only while flying with no wheel down. Defaults are used unless a special
    // part in one of the four slots changes them.
    if ((m_Flying == 1) && (numWheelsOnFloorFnt == 0) && (numWheelsOnFloorBack == 0))
    {
        flytime += Time.deltaTime;
        int velocityCorrection = 5;
        int pitchControl = 30;
        int pitchPivot = 20;
        int rollControl = 30;
        int seen = 0;
        int found = 0;
        // Glide lets the slot's control value set the lift term. When several slots match, the
        // last one wins.
        for (int slot=0; slot<4; slot++)
        {
            if (PlayerProgress.m_SpecialType[slot] == CarPartData.specialType.S_Glide)
            {
                seen = 1;
                found = PlayerProgress.m_SpecialTypeControlVar[slot];
            }
        }
        if (seen == 1)
        {
            velocityCorrection = found;
            pitchControl = 50;
            pitchPivot = 30;
            rollControl = 45;
            m_flyingbehaviour = FlyingBehaviour.LANDFLAT;
        }

        seen = 0;
        found = 0;
        for (int slot=0; slot<4; slot++)
        {
            if (PlayerProgress.m_SpecialType[slot] == CarPartData.specialType.S_Swim)
            {
                seen = 1;
                found = PlayerProgress.m_SpecialTypeControlVar[slot];
            }
        }
        // Swim pushes forward with 6000 × control / 100, done in float, so a value of 50 gives
        // 3000 per step. It also uses a fixed lift term of 25.
        if (seen == 1)
        {
            var pushvalue = 6000.0f;
            pushvalue *= found;
            pushvalue /= 100;
            Rigidbody cr=comp.rigidbody;
            cr.AddForce(pushvalue*cr.transform.forward);
            velocityCorrection = 25;
            pitchControl = 50;
            pitchPivot = 30;
            rollControl = 45;
            m_flyingbehaviour = FlyingBehaviour.LANDFLAT;
        }

        seen = 0;
        found = 0;
        for (int slot=0; slot<4; slot++)
        {
            if (PlayerProgress.m_SpecialType[slot] == CarPartData.specialType.S_Dart)
            {
                seen = 1;
                found = PlayerProgress.m_SpecialTypeControlVar[slot];
            }
        }
        // Dart switches to the nose-first behaviour. Because it is checked last, it overrides
        // Glide or Swim, and a barrel-roll request overrides all three.
        if (seen == 1)
        {
            velocityCorrection = found;
            pitchControl = 50;
            pitchPivot = 45;
            rollControl = 45;
            m_flyingbehaviour = FlyingBehaviour.LANDNOSEFIRST;
        }

        if (m_AllowBarrelRoll == 1)
        {
            m_flyingbehaviour = FlyingBehaviour.BARRELROLL;
        }

        // The roll rate per step is (4 − t)² / 3.5, floored at 1: about 4.57° at t = 0 and 1.14°
        // at t = 2, and it reaches the floor after about 2.13 s. Roll is added only while below
        // 355°. Pitch gains 1° per step, wraps at 360 and is held at 45 within [45, 180). The body
        // slerps toward this attitude with factor dt × 5, capped at 1.
        if (m_flyingbehaviour == FlyingBehaviour.BARRELROLL)
        {
            rigidbody.angularDrag = 1;
            m_BarrelTime += (Time.deltaTime);
            int wantedroll = 0;
            int wantedpitch = 0;
            float rate = 4 - m_BarrelTime;
            rate *= rate;
            rate /= 3.5f;
            if (rate < 1)
            {
                rate = 1;
            }
            if (m_BarrelAngle < 355)
            {
                m_BarrelAngle += rate;
            }

            m_BarrelPitchAngle++;
            if (m_BarrelPitchAngle >= 360)
            {
                m_BarrelPitchAngle -= 360;
            }
            if ((m_BarrelPitchAngle < 180) && (m_BarrelPitchAngle >= 45))
            {
                m_BarrelPitchAngle = 45;
            }
            wantedroll = (int) m_BarrelAngle;
            wantedpitch = (int) m_BarrelPitchAngle;
            wantedpitch += (int) ((m_InputVertical) * 15);

            int amount = 500;
            float downpower = m_InputVertical;
            // Vertical force = −2000 × throttle − 20 × (pitch + pivot), scaled by 1500 /
            // whole-number mass.
            float push = downpower * -2000;
            int vertpush = wantedpitch + pitchPivot;
            vertpush *= 20;
            push -= vertpush;
            push = push * 1500 / ((int) rigidbody.mass);

            rigidbody.AddForce(0, push, 0);

            var newrotation = Quaternion.Euler(wantedpitch, m_BarrelY, wantedroll);

            float time = (Time.deltaTime * amount) / 100;
            if (time > 1)
            {
                time = 1;
            }
            rigidbody.transform.rotation = Quaternion.Slerp(rigidbody.transform.rotation, newrotation, time);
        }

        // Lift in integer arithmetic: 50 × velocityCorrection − 20 × (pitch + pitchPivot), then ×
        // 1500 / mass. With the defaults, no input and mass 1000, that is (250 − 400) × 1500 /
        // 1000 = −225. Steering adds a sideways push of 100 per degree of roll in the horizontal
        // plane. Yaw shifts by the roll, so banking turns the car.
        if (m_flyingbehaviour == FlyingBehaviour.LANDFLAT)
        {
            rigidbody.angularDrag = 1;
            rigidbody.drag = storedDrag * 0.67f;

            int wantedpitch = 0;
            int wantedroll = 0;
            wantedpitch = (int) ((m_InputVertical) * pitchPivot);
            wantedroll = (int) ((-m_InputHorizontal) * rollControl);

            int vertpush = velocityCorrection * 50;
            int vertpitch = wantedpitch + pitchPivot;
            vertpitch *= 20;
            vertpush -= vertpitch;
            vertpush = vertpush * 1500 / (int) rigidbody.mass;

            int drift = wantedroll * 100;
            int pushleft = (int) (drift * rigidbody.transform.right.x);
            int pushback = (int) (drift * rigidbody.transform.right.z);
            rigidbody.AddForce(-pushleft, vertpush, -pushback);

            var newrotation = Quaternion.Euler(wantedpitch, y_cor - wantedroll, wantedroll);

            rigidbody.transform.rotation = Quaternion.Slerp(rigidbody.transform.rotation, newrotation,
                                                            Time.deltaTime * pitchControl / 100);
        }

        // Nose-first flight adds a torque about the right axis of 100 × (up.y × 90 − pitch / 2),
        // tipping the nose down while the body is level. It also adds a yaw torque of 100 × (−roll
        // / 2). The horizontal drift and drop pushes come from the right and up axes.
        if (m_flyingbehaviour == FlyingBehaviour.LANDNOSEFIRST)
        {
            rigidbody.angularDrag = 1;

            int wantedpitch = 0;
            int wantedroll = 0;
            wantedpitch = (int) ((m_InputVertical) * pitchPivot);
            wantedroll = (int) ((-m_InputHorizontal) * rollControl);


            float test = rigidbody.transform.up.y;
            int pitchCorrection = (int) (test * 90);
            pitchCorrection -= wantedpitch / 2;
            Vector3 torque = rigidbody.transform.right;
            float power = pitchCorrection * 100;
            torque.x *= power;
            torque.y *= power;
            torque.z *= power;
            rigidbody.AddTorque(torque.x, torque.y, torque.z);
            test = rigidbody.transform.right.z;
            pitchCorrection = (int) (test * 90);
            pitchCorrection = -wantedroll / 2;
            torque = rigidbody.transform.up;
            power = pitchCorrection * 100;
            torque.x *= power;
            torque.y *= power;
            torque.z *= power;
            rigidbody.AddTorque(torque.x, torque.y, torque.z);

            int drift = wantedroll * 500;
            int pushleft = (int) (drift * rigidbody.transform.right.x);
            int pushback = (int) (drift * rigidbody.transform.right.z);
            int drop = wantedpitch * -500;
            pushleft += (int) (drop * rigidbody.transform.up.x);
            pushback += (int) (drop * rigidbody.transform.up.z);
            rigidbody.AddForce(-pushleft, 0, -pushback);
        }
    }

    // Timer started at 0.0001 by StartDrivingOnTwoWheels. It grows until it reaches 2 and stays
    // non-zero until ResetCar.
    if ((m_TwoWheelsControl > 0) && (m_TwoWheelsControl < 2))
    {
        m_TwoWheelsControl += (Time.deltaTime);
    }

    // Adding 50 and wrapping into ±180 makes a roll of 310° the rest point. For example, z = 300
    // gives −10, which is negated to 10 and becomes a torque of 10000 about forward. Errors under
    // 1° are ignored, and the torque triples when exactly one front and one back wheel are down.
    if (m_Driveontwowheels == 1)
    {
        Vector3 turnbike;
        newangles = comp.transform.eulerAngles;
        z_cor = newangles.z;

        z_cor += 50;
        if (z_cor > 180)
        {
            z_cor = -(360 - z_cor);
        }
        z_cor = -z_cor;

        if ((z_cor > -1) && (z_cor < 1))
        {
            z_cor = 0;
        }
        turnbike = rigidbody.transform.forward;
        z_cor *= 1000;
        if ((numWheelsOnFloorFnt == 1) && (numWheelsOnFloorBack == 1))
        {
            z_cor *= 3;
        }
        turnbike.x *= z_cor;
        turnbike.y *= z_cor;
        turnbike.z *= z_cor;
        rigidbody.AddTorque(turnbike.x, turnbike.y, turnbike.z);

        float currentspeed = m_CarSpeed.milesPerHour;
        // Two-wheel driving ends after one second of it once speed falls below 15 mph.
        if ((m_TwoWheelsControl > 1) && (currentspeed < 15))
        {
            m_Driveontwowheels = 0;
        }
    }

    // Anti-overturn returns only after two-wheel driving has run and ended and all four wheels are
    // down again.
    if (m_TwoWheelsControl != 0)
    {
        if (m_Driveontwowheels == 0)
        {
            if ((numWheelsOnFloorFnt == 2) && (numWheelsOnFloorBack == 2))
            {
                m_Avoidoverturning = 1;
            }
        }
    }

    float overcolstrength = 0;

    // The collision timer counts down here. While it runs, front sideways stiffness is overridden
    // to 0.01.
    if (justcollidedcount > 0)
    {
        justcollidedcount -= (Time.deltaTime);
        overcolstrength = 0.01f;
    }
    else
    {
        justcollidedcount = 0;
    }

    var sideScrewFrictCurve = new WheelFrictionCurve();
    // Front share of the garage weight, recomputed every step. With 600 front and 400 back, the
    // front wheels use 0.6 and the back wheels 0.4.
    float frontweight =  (float)PlayerProgress.m_frontweightfromGarage / ((float)(PlayerProgress.m_frontweightfromGarage + PlayerProgress.m_backweightfromGarage));
	var   wheelNum  = 0u;
    for (wheelNum = 0; wheelNum < NumFrontWheels; wheelNum++)
    {
        sideScrewFrictCurve = GetSidewaysFrictCurve(frontweight, FrontWheelsMaterial[wheelNum]);
        if(overcolstrength!=0)
        {
            sideScrewFrictCurve.stiffness = overcolstrength;
        }
        WheelCollider wheelCollider = m_FrontWheels[wheelNum];
        wheelCollider.sidewaysFriction = sideScrewFrictCurve;
        WheelFrictionCurve curve = GetForwardFrictCurve(frontweight, FrontWheelsMaterial[wheelNum]);
        wheelCollider.forwardFriction = curve;
    }

    for (wheelNum = 0; wheelNum < NumBackWheels; wheelNum++)
    {
        sideScrewFrictCurve = GetSidewaysFrictCurve((1 - frontweight), BackWheelsMaterial[wheelNum]);
        WheelCollider wheelCollider = m_BackWheels[wheelNum];
        wheelCollider.sidewaysFriction = sideScrewFrictCurve;
        WheelFrictionCurve curve = GetForwardFrictCurve((1 - frontweight), BackWheelsMaterial[wheelNum]);
        wheelCollider.forwardFriction = curve;
    }

    // Horizontal velocity is scaled by max(1 − dt, 0.95), which is 0.98 at a 0.02 s step. It snaps
    // to zero once the full speed, including vertical, is below 0.5.
    if (makecarstop)
    {
        Vector3 newvel = rigidbody.velocity;
        var z = 1.0f - Time.deltaTime;
        if (z < 0.95f)
        {
            z = 0.95f;
        }
        newvel.x *= z;
        newvel.z *= z;
        if (newvel.magnitude < 0.5f)
        {
            newvel.x = newvel.z = 0;
        }
        rigidbody.velocity = newvel;
    }

    // From light stage 2 onward during a playing stunt, this adds the distance moved since the
    // last step ×100 as an integer, the fixed step in milliseconds (20 for 0.02 s), and any new
    // top speed in km/h.
    if (Game.comp.GetGameState() == Game.GameState.Stunt)
    {
        var startlightstage = StuntHUD.GetStartLightStage();
        if ((startlightstage >= 2) && Stunt.comp.isPlaying)
        {
            Vector3 dist;
            dist.x = lastpos.x - rigidbody.position.x;
            dist.y = lastpos.y - rigidbody.position.y;
            dist.z = lastpos.z - rigidbody.position.z;
            float distance = dist.magnitude;
            distance *= 100;
            PlayerProgress.AddtoDistanceTravelled((int) distance);
            int ms = (int) (Time.fixedDeltaTime * 1000);
            PlayerProgress.AddtoTimeInGame(ms);
            var currspeed = (int)comp.carSpeed.kilometresPerHour;
            var topspeed = PlayerProgress.GetTopSpeed();
            if(currspeed>topspeed)
            {
                PlayerProgress.SetTopSpeed(currspeed);
            }
        }
    }
    // Updated on every step, even when stats are not recorded, so the first counted step measures
    // only one step's movement.
    lastpos = rigidbody.position;
}

/// <summary>
/// Detaches the broadcast listener and clears the statics, whichever Car set them.
/// </summary>
protected virtual void OnDestroy()
{
	m_BroadcastListenerHelper.Detach();
    m_GameObject = null;
    m_Component = null;
}

#endregion

#region Public API

public Transform cameraTarget
{
    get { return m_CameraTarget; }
}

/// <summary>
/// These four setters are the only way wheel colliders are assigned. Update and
/// SetupCarPhysicsProperties skip null entries, but FixedUpdate does not.
/// </summary>
public WheelCollider colliderFL
{
    set { m_FrontWheels[LEFT] = value; }
}

public WheelCollider colliderFR
{
    set { m_FrontWheels[RIGHT] = value; }
}

public WheelCollider colliderBL
{
    set { m_BackWheels[LEFT] = value; }
}

public WheelCollider colliderBR
{
    set { m_BackWheels[RIGHT] = value; }
}

public float inputVertical
{
    set { m_InputVertical = value; }
    get { return m_InputVertical; }
}

public float inputHorizontal
{
    set { m_InputHorizontal = value; }
    get { return m_InputHorizontal; }
}

public bool isFlying
{
    // Any non-zero value counts here, while FixedUpdate and the collision code test for exactly 1.
    get { return (m_Flying != 0); }
}

public int getTouchdown
{
    get { return m_Touchdown; }
}

/// <summary>
/// Stores the flag as given. Values other than 0 and 1 read as flying but do not match the ==1
/// checks.
/// </summary>
public void SetFlying(int flag)
{
    m_Flying = flag;
}

public void clearTouchdown()
{
    m_Touchdown = 0;
}

public static GameObject go
{
    get { return m_GameObject; }
}

/// <summary>
/// The static instance that add-ons and other code use to reach the car.
/// </summary>
public static Car comp
{
    get{return m_Component;}
}

public CarBody carBody
{
    set { m_CarBody = value; }
    get { return m_CarBody; }
}

public CarAddOns addOns
{
    get { return m_CarAddOns; }
}

public CarLocators locators
{
    // Requires a body to be assigned.
    get { return m_CarBody.locators; }
}

public CarSpeed carSpeed
{
    get { return m_CarSpeed; }
}

#endregion

#region Private/Protected API

protected CarBody m_CarBody;
protected CarAddOns m_CarAddOns;

protected CarSpeed m_CarSpeed;
private Vector3 lastpos;

// Car Add-on Anim Vars
int idluggagehashcode;
/// <summary>
/// Per-add-on ids compared in DealWithAnimatedAddOns, plus each one's animation state. All are
/// zeroed together in SetupAnimHashCodesAndZeroControlVars.
/// </summary>
float luggageopenedangle;
int idrudderhashcode;
float rudderangle;
int idairboatengine;
float airboatenginespeed;
int idfrontprop;
float frontpropspeed;
int idpianohashcode;
float pianoopenedangle;
float pianokeyboardangle;
int idramonroofhashcode;
float ramonroofheight;
int ramonroofjusttriggered;
int idrocketmotorhascode;
float rocketmotorcontrol;
float rocketmotorgaugeangle;
int idwheeliebinhashcode;
float wheeliebinopenedangle;
float wheeliebinopenedangle2;
int idswampboatprophashcode;
float swampboatpropspeed;
float swampboatpropangle;
int idsubmarineenginehashcode;
float submarineenginespeed;
int idplanewinghashcode;
float planewingangle;
int idsportswingshashcode;
int idfarmtrailerhashcode;
float         farmtrailerangle;
float farmtrailerspeed;
float farmtrailerwheelsangle;


/// <summary>
/// Ids come from string.GetHashCode at runtime. They match CarAddOn.hashCode only if that uses the
/// same strings and hashing, and they are only meaningful within the running process. Called from
/// Start and ResetCar, so every part's animation state restarts with the car.
/// </summary>
protected void SetupAnimHashCodesAndZeroControlVars()
{
    string text = "ID_luggage";
    idluggagehashcode = text.GetHashCode();
    luggageopenedangle = 0;
    text = "ID_rudder";
    idrudderhashcode = text.GetHashCode();
    rudderangle = 0;
    text = "ID_airboatengine";
    idairboatengine = text.GetHashCode();
    airboatenginespeed = 0;
    text = "ID_frontprop";
    idfrontprop = text.GetHashCode();
    frontpropspeed = 0;
    text = "ID_piano";
    idpianohashcode = text.GetHashCode();
    pianoopenedangle = 0;
    pianokeyboardangle = 0;
    text = "ID_ramonroof";
    idramonroofhashcode = text.GetHashCode();
    ramonroofheight = 0;
    ramonroofjusttriggered = 0;
    text = "ID_rocketmotor";
    idrocketmotorhascode = text.GetHashCode();
    rocketmotorcontrol = 0;
    rocketmotorgaugeangle = 0;
    text = "ID_wheeliebins";
    idwheeliebinhashcode = text.GetHashCode();
    wheeliebinopenedangle = 0;
    wheeliebinopenedangle2 = 0;
    text = "ID_swampboatprop";
    idswampboatprophashcode = text.GetHashCode();
    swampboatpropspeed = 0;
    swampboatpropangle = 0;
    text = "ID_submarineengine";
    idsubmarineenginehashcode = text.GetHashCode();
    submarineenginespeed = 0;
    text = "ID_planewing";
    idplanewinghashcode = text.GetHashCode();
    planewingangle = 0;
    text = "ID_sportswings";
    idsportswingshashcode = text.GetHashCode();
    text = "ID_farmtrailer";
    idfarmtrailerhashcode = text.GetHashCode();
    farmtrailerangle = 0;
    farmtrailerspeed = 0;
    farmtrailerwheelsangle = 0;
}


protected void SetupCarAudioProperties()
{
    // The engine sound type follows the fitted engine part's sound name, falling back to Common.
    // Stunt 23 always uses the electric sound.
    EnginePlayer.SwitchOnOffEngine(true);
    var carpart = PlayerProgress.FindCarPartSFXData(CarPartData.carpartType.T_Engine);
    switch (carpart.name)
    {
    default:
        EnginePlayer.ResetEngineType(CarPartData.sfxOrder.Common);
        break;
    case CarPartData.sfxNames.SFX_SportEngine:
        EnginePlayer.ResetEngineType(CarPartData.sfxOrder.NameSportCar);
        break;
    case CarPartData.sfxNames.SFX_UtilityEngine:
        EnginePlayer.ResetEngineType(CarPartData.sfxOrder.NameUtilityCar);
        break;
    case CarPartData.sfxNames.SFX_CompactEngine:
        EnginePlayer.ResetEngineType(CarPartData.sfxOrder.NameCompactCar);
        break;
	case CarPartData.sfxNames.SFX_ElectricEngine:
	    EnginePlayer.ResetEngineType(CarPartData.sfxOrder.NameElectricCar);
	    break;
    }

	if(Game.comp.selectedStunt == 23)
	{
	    EnginePlayer.ResetEngineType(CarPartData.sfxOrder.NameElectricCar);
	}
}


/// <summary>
/// Physics, animation and audio are rebuilt first, then input and timers are cleared. resettimer
/// 0.1 makes FixedUpdate keep pinning the car for a few steps after the teleport, and damage and
/// the two-wheel and flight state are reset.
/// </summary>
public void ResetCar(Vector3 position, Quaternion rotation)
{
    SetupCarPhysicsProperties();
    SetupAnimHashCodesAndZeroControlVars();
    SetupCarAudioProperties();

    inputVertical = 0;
    inputHorizontal = 0;
    lastframesteerangle = 0;
    makecarstop = false;
    m_drivetime = 0;

    resettimer = 0.1f;
    m_CarDamage.ResetAmount();
    rigidbody.isKinematic = false;
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    rigidbody.transform.rotation = rotation;
    rigidbody.transform.position = position;
    m_Flying = 0;
    m_Touchdown = 0;
    m_Driveontwowheels = 0;
	m_Avoidoverturning = 1;
    m_TwoWheelsControl = 0;
    EnginePlayer.ResetVolumes();
}

public bool GetIsBarrelRolling()
{
    // True only while flying with BARRELROLL chosen in the last FixedUpdate.
    if ((m_Flying == 1) && (m_flyingbehaviour == FlyingBehaviour.BARRELROLL))
    {
        return true;
    }
    return false;
}

public void StartDrivingOnTwoWheels()
{
    // Has effect only when two-wheel driving is off, so repeat calls do not restart its timer.
    if (m_Driveontwowheels == 0)
    {
        m_Driveontwowheels = 1;
        m_Avoidoverturning = 0;
        m_TwoWheelsControl = 0.0001f;
    }
}

public bool GetIsDrivingOnTwoWheels()
{
    if (m_Driveontwowheels == 1)
    {
        return true;
    }
    return false;
}

public bool IsFullyDamaged()
{
    return m_CarDamage.isAtMax;
}

public float GetCarDamagePercentage()
{
    // Clamped to 0 to 100 before returning.
    var amount = m_CarDamage.currentAmount;
   
    if (amount < 0)
    {
        amount = 0;
        return amount;
    }
    if (amount > 100)
    {
        amount = 100;
        return amount;
    }

    return amount; 
}


/// <summary>
/// Two-wheel timer; see FixedUpdate.
/// </summary>
private float m_TwoWheelsControl;

public void StartBarrelRolling()
{
    // The request takes effect on the next airborne step and is dropped on landing.
    m_AllowBarrelRoll = 1;
}

//returns the addon at a physical location
public virtual CarAddOn GetAddOnAtLocation(CarLocators.Location location)
{
    // Centre never has an add-on. Otherwise the first CarAddOn under the body with a matching
    // location is returned, or null.
    if (location == CarLocators.Location.Centre)
    {
        return null;
    }

    CarAddOn[] addOns = m_CarBody.GetComponentsInChildren<CarAddOn>();
    foreach (CarAddOn addOn in addOns)
    {
        if (addOn.location == location)
        {
            return addOn;
        }
    }

    return null;
}

#endregion

#region Static Regulation
public static void Destroy()
{
    // Needs a live comp. Each attached add-on is detached from its slot, then the wheel models are
    // destroyed and the body detached, before the car's GameObject itself is destroyed.
    if(comp.carBody)
    {
        //detatch the old addons
        CarAddOn attachment = comp.addOns.top;
        if(attachment)
        {
            CarAddOnManager.comp.DetachAddOnFromCar(attachment);
        }
        attachment = comp.addOns.front;
        if(attachment)
        {
            CarAddOnManager.comp.DetachAddOnFromCar(attachment);
        }
        attachment = comp.addOns.back;
        if(attachment)
        {
            CarAddOnManager.comp.DetachAddOnFromCar(attachment);
        }
        attachment = comp.addOns.sides;
        if(attachment)
        {
            CarAddOnManager.comp.DetachAddOnFromCar(attachment);
        }
        attachment = comp.addOns.engine;
        if(attachment)
        {
            CarAddOnManager.comp.DetachAddOnFromCar(attachment);
        }

        comp.carBody.m_CarWheels.DestroyWheelModels();
        CarBodyManager.comp.DetachBodyFromCar( comp.carBody );
    }

    // Destroy this car!
    Destroy(go);
}
#endregion

    // Local regulator functions/variables
#region Damage/Physics methods/variables

private void OnCollisionEnter(Collision collision)
{

  // Collisions while kinematic (before release or after Start) cause no damage.
  if (rigidbody.isKinematic)
    {
        return;
    }

    int numpoints = 0;
    bool testedground = false;
    foreach (ContactPoint contact in collision.contacts)
    {
        numpoints++;
        // Flags any contact whose normal is within ±0.2 of horizontal, such as a wall-like hit.
        // Once set, it stays set for the remaining contacts in this collision.
        if((contact.normal.y>-0.2f) && (contact.normal.y<0.2f))
        {
            testedground = true;
        }
        float tmodifier = 0;
        // Static colliders count as mass 100000. Otherwise the mass of the non-car rigidbody in
        // the contact is used.
        float otherweight = 100000;
        if (contact.thisCollider.attachedRigidbody == rigidbody) //this collider matches the car
        {
            if (contact.otherCollider.attachedRigidbody != null) //the other collider is a non-static one with a rigidbody
            {
                otherweight = contact.otherCollider.attachedRigidbody.mass;
            } //else the other collider is static                          
        } //else the other collider matches the car
        else
        {
            if (contact.thisCollider.attachedRigidbody != null) //this collider is a non-static one with a rigidbody
            {
                otherweight = contact.thisCollider.attachedRigidbody.mass;
            } //else the this collider is static
        }

        // Impact speed is the absolute component of the car's current velocity along the contact
        // normal.
        float force =
            contact.normal.x*rigidbody.velocity.x + contact.normal.y*rigidbody.velocity.y +
            contact.normal.z*rigidbody.velocity.z;
        if (force < 0)
        {
            force = -force;
        }

        // Without a side contact, damage is scaled by 1 − up.y, so an upright car takes none. For
        // example, 10 m/s into a static object upside down gives 10 × 1 × 2 × 4 = 80. With a side
        // contact it is 10 × 4 = 40, and a collision sound plays at force / 10.
        if (!testedground)
        {
            float theta = 1.0f - transform.up.y;
            tmodifier = force * otherweight / 100000 * theta;
        }
        else
        {
            tmodifier = force * otherweight / 100000;
            EnginePlayer.TriggerCollision(force/10);
        }
        tmodifier *=4;

        int found = 0;
        int numfound=0;
        // A ReduceDamage part scales damage by its control value / 100. The last matching slot
        // wins.
        for (int slot=0;slot<4;slot++)
        {
            if(PlayerProgress.m_SpecialType[slot] == CarPartData.specialType.S_ReduceDamage)
            {
                found = 1;
                numfound = PlayerProgress.m_SpecialTypeControlVar[slot];
            }
        }
        if(found==1)
        {
            tmodifier *=numfound;
            tmodifier /=100;
        }
        // No damage is taken unless a stunt is playing, and hits of 0.1 or less are ignored.
        if(!Stunt.comp.isPlaying)
        {
            tmodifier =0;
        }
        if(tmodifier >0.1f)
        {//only add damage if we are not already damaged
            if(!m_CarDamage.isAtMax)
            {
                m_CarDamage.IncreaseAmount(tmodifier);
            }
        }
    }                                    

    // A collision after more than 3 s in the air sets the touchdown flag just as a wheel landing
    // does.
    if (m_Flying == 1)
    {
        if (flytime > 3.0f)
        {
            m_Touchdown = 1;
        }
    }
    // A side contact starts the 0.5 s low-grip, no-downforce window.
    if (testedground)
    {
        justcollidedcount = 0.5f;
    }
}

 public void AddDamageToCar(float amount)
    {
        // External damage applies only during a playing stunt and never beyond maximum.
        if (Stunt.comp.isPlaying)
        {
            if(!m_CarDamage.isAtMax)
            {
                m_CarDamage.IncreaseAmount(amount);
            }
        }
    }

 public void BlowupCar100PercentDamage()
 {
     // Called from the max-damage handler. The isAtMax check keeps that path from raising damage
     // again.
     if (!m_CarDamage.isAtMax)
     {
         m_CarDamage.IncreaseToMaxAmount();
     }

     // Launches the car with an upward force of 300 × mass and a random spin scaled by mass. Fresh
     // random rotations and an upward push of 20000 then fling each attached add-on's bits, and
     // the top add-on's push also gets random horizontal parts.
     Vector3 rot;
     rot.x = Random.Range(2000f, 5000f);
     rot.y = Random.Range(-5000f, 5000f);
     rot.z = Random.Range(-5000f, -2000f);

     Vector3 test;
     test = rigidbody.transform.up * rigidbody.mass * 300;
     rigidbody.AddForce(test);
     rigidbody.AddTorque(rot * rigidbody.mass * 50);
     rot.x = Random.Range(-5000f, 5000f);
     rot.y = Random.Range(-5000f, 5000f);
     rot.z = Random.Range(-5000f, 5000f);

     test = rigidbody.transform.up * 20000;
     var addon = GetAddOnAtLocation(CarLocators.Location.Back);
     if ((addon!=null) && (addon.isAttachedToCar))
     {
         addon.SeparateBitsFromCar(100, test, rot);
     }
     addon = GetAddOnAtLocation(CarLocators.Location.Front);
     if ((addon != null) && (addon.isAttachedToCar))
     {
         addon.SeparateBitsFromCar(100, test, rot);
     }
     addon = GetAddOnAtLocation(CarLocators.Location.Sides);
     if ((addon != null) && (addon.isAttachedToCar))
     {
         addon.SeparateBitsFromCar(100, test, rot);
     }
     addon = GetAddOnAtLocation(CarLocators.Location.Top);
     if ((addon != null) && (addon.isAttachedToCar))
     {
         var push= rigidbody.transform.up * 20000;
         push.x += Random.Range(-5000f, 5000f);
         push.z += Random.Range(-5000f, 5000f);
         addon.SeparateBitsFromCar(100, push, rot);
     }
 }

    //the actual physics
    public WheelFrictionCurve GetSidewaysFrictCurve(float relativeweight, PhysicMaterials.Id id)
    {
        // Grip comes from the garage, using ice grip on ice and 10 during the collision window.
        // The peak is 400 × grip × weight and the tail 200 × grip × weight, so grip 80 at weight
        // 0.5 gives 16000 and 8000. Stiffness is 1, min(grip, 100) / 200 on ice, or 0.05 after a
        // collision.
        var sideScrewFrictCurve = new WheelFrictionCurve();

        int gripper = PlayerProgress.m_drygripfromGarage;
        if (id == PhysicMaterials.Id.IceDrivingSurface)
        {
            gripper = PlayerProgress.m_icegripfromGarage;
        }

        if(justcollidedcount >0)
        {
            gripper =10;
        }

        sideScrewFrictCurve.extremumSlip = 1;
        sideScrewFrictCurve.extremumValue = (gripper * 200 * relativeweight) / 0.5f;
        sideScrewFrictCurve.asymptoteSlip = 2;
        sideScrewFrictCurve.asymptoteValue = (gripper * 100 * relativeweight) / 0.5f;
        sideScrewFrictCurve.stiffness = 1;
        if (id == PhysicMaterials.Id.IceDrivingSurface)
        {
            float stiff = gripper;
            if (stiff > 100)
            {
                stiff = 100;
            }
            stiff /= 200;
            sideScrewFrictCurve.stiffness = stiff;
        }
        if(justcollidedcount >0)
        {
            float stiff =10;
            stiff /= 200;
            sideScrewFrictCurve.stiffness = stiff;
        }

        return sideScrewFrictCurve;
    }

    public WheelFrictionCurve GetForwardFrictCurve(float relativeweight, PhysicMaterials.Id id)
    {
        // Like the sideways curve, but ice grip is floored at 75 and the values are 500 and 250 ×
        // grip × weight with stiffness always 1.
        var forwardScrewFrictCurve = new WheelFrictionCurve();

        int gripper = PlayerProgress.m_drygripfromGarage;
        if (id == PhysicMaterials.Id.IceDrivingSurface)
        {
            gripper = PlayerProgress.m_icegripfromGarage;
            if (gripper < 75)
            {
                gripper = 75;
            }
        }

        if(justcollidedcount >0)
        {
            gripper =10;
        }

        forwardScrewFrictCurve.extremumSlip = 1;
        forwardScrewFrictCurve.extremumValue = (gripper * 250 * relativeweight) / 0.5f;
        forwardScrewFrictCurve.asymptoteSlip = 2;
        forwardScrewFrictCurve.asymptoteValue = (gripper * 125 * relativeweight) / 0.5f;
        forwardScrewFrictCurve.stiffness = 1;

        return forwardScrewFrictCurve;
    }

    /// <summary>
    /// Garage values set torque = power / (front + back) × 2500, so 100 / 1000 gives 250. Brake
    /// minimum = braking / total × 2000, and the maximum is 5 times that. Drag = drag / 500, and
    /// mass = front + back. Float casts keep these divisions from truncating.
    /// </summary>
    public void SetupCarPhysicsProperties()
    {
        float fvalue;
        int gripper;
        //power from engine
        gripper = PlayerProgress.m_powerfromGarage;
        int drag = PlayerProgress.m_dragfromGarage;
        int braking = PlayerProgress.m_brakesfromGarage;
        int frontw = PlayerProgress.m_frontweightfromGarage;
        int backw = PlayerProgress.m_backweightfromGarage;
        fvalue = (float) gripper/((float)(frontw+backw));
        fvalue *= 2500;
        m_Torque = fvalue;

        //power from brakes
        fvalue = (float) braking/((float)(frontw+backw));
        fvalue *= 2000;
        m_Brake = fvalue*5;
        m_MinBrake = fvalue;

        //drag effect

        fvalue = drag;
        fvalue /= 500;
        rigidbody.drag = fvalue;
        rigidbody.angularDrag = fvalue;
        storedDrag = fvalue;

        m_Steer = 20;

        // This spring (5000, damper 0.2) is the suspension spring given to every assigned wheel,
        // along with 0.2 travel and wheel mass 10.
        var wheelFrictionCurve = new JointSpring();
        wheelFrictionCurve.spring = 5000;
        wheelFrictionCurve.damper = 0.2f;
        float frontweight = (float) frontw / ((float) (frontw + backw));
        var sideScrewFrictCurve = new WheelFrictionCurve();
        var forwardScrewFrictCurve = new WheelFrictionCurve();
        // Setup assumes the default surface. FixedUpdate rebuilds friction from the real surfaces
        // every step.
        sideScrewFrictCurve = GetSidewaysFrictCurve(frontweight, PhysicMaterials.Id.DefaultDrivingSurface);
        forwardScrewFrictCurve = GetForwardFrictCurve(frontweight, PhysicMaterials.Id.DefaultDrivingSurface);

        var wheelNum = 0u;
        for (wheelNum = 0; wheelNum < NumFrontWheels; wheelNum++)
        {
            WheelCollider wheelCollider = m_FrontWheels[wheelNum];
            if (wheelCollider == null)
            {
                continue;
            }
            wheelCollider.sidewaysFriction = sideScrewFrictCurve;
            wheelCollider.forwardFriction = forwardScrewFrictCurve;
            wheelCollider.suspensionDistance = 0.2f;
            wheelCollider.suspensionSpring = wheelFrictionCurve;
            wheelCollider.mass = 10;
        }
        sideScrewFrictCurve = GetSidewaysFrictCurve((1 - frontweight), PhysicMaterials.Id.DefaultDrivingSurface);
        forwardScrewFrictCurve = GetForwardFrictCurve((1 - frontweight), PhysicMaterials.Id.DefaultDrivingSurface);

        for (wheelNum = 0; wheelNum < NumBackWheels; wheelNum++)
        {
            WheelCollider wheelCollider = m_BackWheels[wheelNum];
            if (wheelCollider == null)
            {
                continue;
            }
            wheelCollider.sidewaysFriction = sideScrewFrictCurve;
            wheelCollider.forwardFriction = forwardScrewFrictCurve;
            wheelCollider.suspensionDistance = 0.2f;
            wheelCollider.suspensionSpring = wheelFrictionCurve;
            wheelCollider.mass = 10;
        }

        //set new overall mass
        rigidbody.mass = (float) frontw + backw;
        // Applies the public centre-of-mass field and turns interpolation off.
        rigidbody.centerOfMass = m_CentreOfMass;
        rigidbody.interpolation = RigidbodyInterpolation.None;
    }
    #endregion
}
