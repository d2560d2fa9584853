// The stunt tracks: one scene per stunt row of TG_Stunts, named in its scene column. Each holds the
// stunt-common objects (HUD, results, start lights, scoreboard, pause, cameras, popups) and the
// track: Stunt, ChallengeManager and its four challenges (one per stage), each with the state
// machine of the row's stunt kind and the triggers, origin and objects that machine reads.
// The car stands at the origin facing +z; everything else lies along +z, in metres.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class StuntScenes
    {
        static readonly string[] Stages = { "Novice", "Rookie", "Expert", "Pro" };

        public static void Register()
        {
            TextAsset table = (TextAsset)Resources.Load("TG_Stunts", typeof(TextAsset));
            foreach (string line in table.text.Split('\n').Where(l => l.StartsWith("#")))
            {
                // #, group, week, cost type, cost, type, measure, high is good, two boards, challenge id, scene, ...
                string[] cells = line.Split(new[] { '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                string kind = cells[5];
                Engine.RegisterScene(cells[11], () => BuildTrack(kind));
            }
        }

        /// <summary>A track of the stunt kind (TG_Stunts' type column).</summary>
        static void BuildTrack(string kind)
        {
            SceneBuilder b = new SceneBuilder();
            AddCommon(b);
            // The car's body collider, which the track's triggers see.
            if (Car.go.GetComponentInChildren<Collider>() == null)
            {
                Car.go.AddComponent<BoxCollider>();
            }

            // The track starts once the car is built from its parts (at once after the garage,
            // a few frames on when the stunt is played straight from the menus).
            GameObject track = b.Add("Track");
            track.active = false;
            b.Find<GarageBackend>().onPartsAttached += () => track.active = true;
            b.AddChild(track, "Stunt", typeof(Stunt));
            ChallengeManager manager = b.AddChild(track, "ChallengeManager", typeof(ChallengeManager)).GetComponent<ChallengeManager>();
            Challenge[] challenges = Stages.Select(stage => b.AddChild(track, stage, typeof(Challenge)).GetComponent<Challenge>()).ToArray();
            manager.m_NoviceChallenge = challenges[0];
            manager.m_RookieChallenge = challenges[1];
            manager.m_ExpertChallenge = challenges[2];
            manager.m_ProChallenge = challenges[3];
            foreach (Challenge challenge in challenges)
            {
                Place(b.AddChild(challenge, "CarStartPoint"), new Vector3(0, 0.5f, 0));
                Type smType = Type.GetType(kind + "SM, Assembly-CSharp", true);
                GameObject sm = b.AddChild(challenge, smType.Name, smType);
                // It wakes when its challenge is the one played.
                sm.active = false;
                challenge.m_StuntMechanism = sm.GetComponent<StuntMechanism>();
                Thing(b, sm, "Ground", new Vector3(0, -0.5f, 100), typeof(BoxCollider), typeof(DrivingSurface));
                Thing(b, sm, "OutOfBounds", new Vector3(30, 0, 100), typeof(BoxCollider), typeof(FailCollider));
                BuildKind(b, sm.GetComponent<StuntMechanism>(), sm);
            }
            b.Leave<ApplyForce>("m_AffectRigidbody");
            b.Fill();
        }

        /// <summary>What each kind's state machine reads, under its object.</summary>
        static void BuildKind(SceneBuilder b, StuntMechanism mechanism, GameObject sm)
        {
            if (mechanism is LongJumpSM)
            {
                // Off the ramp's lip at 50 m, measured along +z from it, to the end of the landing.
                LongJumpSM jump = (LongJumpSM)mechanism;
                jump.m_StartTriggers = new[] { Trigger(b, sm, "StartTrigger", new Vector3(0, 2, 50)) };
                jump.m_EndTriggers = new[] { Trigger(b, sm, "EndTrigger", new Vector3(0, 0, 150)) };
                jump.m_Origin = Thing(b, sm, "Origin", new Vector3(0, 2, 50)).transform;
                Boost(b, sm, new Vector3(0, 0, 30));
                Thing(b, sm, "Canyon", new Vector3(0, -20, 100), typeof(BoxCollider), typeof(FailCollider));
            }
            else if (mechanism is HighJumpSM)
            {
                // Up the ramp's lip at 50 m, measured upwards from it, to the landing.
                HighJumpSM jump = (HighJumpSM)mechanism;
                jump.m_StartTriggers = new[] { Trigger(b, sm, "StartTrigger", new Vector3(0, 2, 50)) };
                jump.m_EndTriggers = new[] { Trigger(b, sm, "EndTrigger", new Vector3(0, 0, 90)) };
                jump.m_Origin = Thing(b, sm, "Origin", new Vector3(0, 2, 50)).transform;
                jump.m_Origin.forward = Vector3.up;
                Boost(b, sm, new Vector3(0, 0, 30));
            }
            else if (mechanism is TimeTrialSM)
            {
                // To the finish at 300 m; each cone hit costs 5 s, the barrel blows the car up.
                TimeTrialSM trial = (TimeTrialSM)mechanism;
                trial.m_EndTriggers = new[] { Trigger(b, sm, "EndTrigger", new Vector3(0, 0, 300)) };
                trial.m_SimpleCollisions = new[] { Monitored(b, sm, "Cone1", new Vector3(-3, 0.5f, 100), false), Monitored(b, sm, "Cone2", new Vector3(3, 0.5f, 200), false) };
                Thing(b, sm, "Barrel", new Vector3(0, 0.5f, 150), typeof(BoxCollider), typeof(Rigidbody), typeof(ExplodingBarrel)).GetComponent<ExplodingBarrel>().m_DamageToAdd = CarDamage.MaxAmount;
                Thing(b, sm, "BarrelRoll", new Vector3(0, 1, 250), typeof(BoxCollider), typeof(BarrelRollCollider));
            }
            else if (mechanism is BasketBallSM)
            {
                // Knock the ball (30 m) into the hoop (6 m up at 45 m); the bin costs 5 s.
                BasketBallSM ball = (BasketBallSM)mechanism;
                ball.m_EndTriggers = new[] { Trigger(b, sm, "Hoop", new Vector3(0, 6, 45)) };
                ball.m_SimpleCollisions = new[] { Monitored(b, sm, "Basketball_A", new Vector3(0, 0.5f, 30), true), Monitored(b, sm, "Bin", new Vector3(4, 0.5f, 20), false) };
            }
            else if (mechanism is BuzzWireSM)
            {
                // Between the wires to the end at 200 m; a touch fails.
                BuzzWireSM wire = (BuzzWireSM)mechanism;
                wire.m_EndTriggers = new[] { Trigger(b, sm, "EndTrigger", new Vector3(0, 0, 200)) };
                wire.m_SimpleCollisions = new[] { Monitored(b, sm, "WireLeft", new Vector3(-2, 1, 100), false), Monitored(b, sm, "WireRight", new Vector3(2, 1, 100), false) };
            }
            else if (mechanism is FieldGoalSM)
            {
                // Hit the ball (30 m) between the posts (80 m); wide of them misses.
                FieldGoalSM goal = (FieldGoalSM)mechanism;
                goal.m_SimpleCollisions = new[] { Monitored(b, sm, "Ball", new Vector3(0, 0.5f, 30), true) };
                goal.m_EndTriggers = new[] { Trigger(b, sm, "Goal", new Vector3(0, 5, 80)), Trigger(b, sm, "MissLeft", new Vector3(-15, 5, 80)), Trigger(b, sm, "MissRight", new Vector3(15, 5, 80)) };
            }
            else if (mechanism is MatadorSM)
            {
                // Knock over every bull, by car or by another bull.
                mechanism.m_SimpleCollisions = new[] { Monitored(b, sm, "Bull1", new Vector3(-5, 1, 40), true), Monitored(b, sm, "Bull2", new Vector3(5, 1, 60), true), Monitored(b, sm, "Bull3", new Vector3(0, 1, 80), true) };
            }
            else if (mechanism is ThrowSM)
            {
                // Throw from the car's thrower before the foul line at 40 m; measured along +z from it.
                ThrowSM thrower = (ThrowSM)mechanism;
                thrower.m_SimpleCollisions = new[] { Monitored(b, sm, "Projectile", new Vector3(0, 2, 0), true) };
                thrower.m_FoulTrigger = Trigger(b, sm, "FoulTrigger", new Vector3(0, 0, 40));
                thrower.m_MeasurementOrigin = Thing(b, sm, "MeasurementOrigin", new Vector3(0, 0, 40)).transform;
            }
            else if (mechanism is ThrowAtTargetSM)
            {
                // Throw at the target at 60 m; measured from its centre to where the projectile struck.
                ThrowAtTargetSM thrower = (ThrowAtTargetSM)mechanism;
                thrower.m_SimpleCollisions = new[] { Monitored(b, sm, "Projectile", new Vector3(0, 2, 0), true) };
                thrower.m_Target = Thing(b, sm, "Target", new Vector3(0, 1, 60), typeof(BoxCollider));
                thrower.m_MeasurementOrigin = Thing(b, sm, "MeasurementOrigin", new Vector3(0, 1, 60)).transform;
            }
        }

        /// <summary>The objects every stunt scene holds: StuntCommon and its parts on one object,
        /// the HUD, results and pause logic, the audio, the cameras, the popups, and the car's set-up
        /// (the car's stats and parts from the selection, when the stunt is played without the garage).</summary>
        static void AddCommon(SceneBuilder b)
        {
            // The car camera starts before StuntCommon switches it off until the play.
            b.Add("CarCamera", typeof(Camera), typeof(AudioListener), typeof(CarCamera));
            b.Add("StuntCommon", typeof(StuntCommon), typeof(InStuntUI), typeof(InStuntHud), typeof(StartLights), typeof(InStuntScoreboard), typeof(ScoreboardController));
            // The engage offers of the stunt (lst, mif, mis) register with Engage as they start.
            foreach (Type popup in new[] { typeof(PausePopupBox), typeof(EndOfStuntPopupBox), typeof(PauseExitConfirmPopupBox), typeof(ComingSoonPopupBox),
                typeof(WonAMedalPopupBox), typeof(SocialPostConfirmPopupBox), typeof(LevelPassUsedPopup),
                typeof(EngageLevelPassPopup), typeof(EngageRewardPopup), typeof(EngageBuyMorePopup) })
            {
                b.Add(popup.Name, popup);
            }
            b.Add<StuntHUD>();
            b.Add<StuntUI>();
            b.Add<PauseMenu>();
            b.Add("StuntAudio", typeof(AudioSource), typeof(StuntAudio));
            b.Add("IntroCamera", typeof(Camera), typeof(IntroCamera));
            b.Add("StuntHUDCamera", typeof(Camera), typeof(StuntHUDCamera)).GetComponent<Camera>().orthographicSize = Start.ScreenHeight / 2;
            b.Add("CarSetup", typeof(GarageBackend), typeof(CarBuilder));
        }

        static GameObject Thing(SceneBuilder b, GameObject parent, string name, Vector3 at, params Type[] components)
        {
            return Place(b.AddChild(parent, name, components), at);
        }

        static GameObject Place(GameObject go, Vector3 at)
        {
            go.transform.position = at;
            return go;
        }

        static SimpleTrigger Trigger(SceneBuilder b, GameObject parent, string name, Vector3 at)
        {
            return Thing(b, parent, name, at, typeof(BoxCollider), typeof(SimpleTrigger)).GetComponent<SimpleTrigger>();
        }

        /// <summary>An object whose hits the state machine reads; a loose one has a body and goes
        /// back where it was on a restart.</summary>
        static SimpleCollision Monitored(SceneBuilder b, GameObject parent, string name, Vector3 at, bool loose)
        {
            Type[] components = loose ? new[] { typeof(BoxCollider), typeof(Rigidbody), typeof(StuntRigidbody), typeof(SimpleCollision) } : new[] { typeof(BoxCollider), typeof(SimpleCollision) };
            return Thing(b, parent, name, at, components).GetComponent<SimpleCollision>();
        }

        /// <summary>A boost pad before the ramp: its trigger pushes the car on along +z.</summary>
        static void Boost(SceneBuilder b, GameObject parent, Vector3 at)
        {
            GameObject pad = Thing(b, parent, "BoostPad", at, typeof(BoxCollider), typeof(SimpleTrigger), typeof(ApplyForce));
            ApplyForce force = pad.GetComponent<ApplyForce>();
            force.m_SimpleTrigger = pad.GetComponent<SimpleTrigger>();
            force.m_EntryForce = 50000;
        }
    }
}
