// The start's scene builders: one per scene that the game loads by name or build index.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Scenes
    {
        public const string AndroidBootup = "AndroidBootup";
        public const string BootUp = "BootUp";
        public const string Main = "Main";

        /// <summary>Registers every scene; the build index is the order here.</summary>
        public static void Register()
        {
            Engine.RegisterScene(AndroidBootup, () =>
            {
                SceneBuilder b = new SceneBuilder();
                b.Add<AndroidBootup>();
                b.Fill();
            });
            Engine.RegisterScene(BootUp, () =>
            {
                SceneBuilder b = new SceneBuilder();
                b.Add("BootUp", typeof(BootUp), typeof(SplashMovie));
                b.Fill();
            });
            Engine.RegisterScene(Main, BuildMain);
        }

        /// <summary>The persistent objects, kept across every later load.</summary>
        static void BuildMain()
        {
            SceneBuilder b = new SceneBuilder(persistent: true);
            b.Add<BroadcastManager>();
            b.Fill();
        }
    }
}
