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
            Engine.RegisterScene(Game.FrontEndScene, BuildFrontEnd);
            GarageScenes.Register();
            StuntScenes.Register();
        }

        /// <summary>The persistent objects, reached from every part of the game and kept across
        /// every later load.</summary>
        static void BuildMain()
        {
            SceneBuilder b = new SceneBuilder(persistent: true);
            Game game = b.Add<Game>();
            b.Find<Downloader>();
            // What the start and the data load need.
            foreach (Type t in new[]
            {
                typeof(BroadcastManager), typeof(SceneLoader), typeof(TextFiles), typeof(Analytics), typeof(ScreenOverlay),
                typeof(Engage), typeof(Integrity), typeof(Settings), typeof(LoadingScreen), typeof(StigStore), typeof(AlternateFonts),
                typeof(FontSheets), typeof(Layers), typeof(PhysicMaterials),
            })
            {
                b.Add(t.Name, t);
            }
            // What reads the tables as it starts waits, switched off, until Game has them parsed.
            GameObject needsData = b.AddChild(game, "NeedsData");
            needsData.active = false;
            game.m_NeedsData = needsData;
            b.Under = needsData;
            foreach (Type t in new[]
            {
                typeof(PermitTimer), typeof(WidgetBar), typeof(Store), typeof(CollectionImageMap),
                typeof(CarBodyManager), typeof(CarAddOnManager), typeof(CloneablePartManager),
                typeof(ModalAd), typeof(Flurry), typeof(FlurryGetDeviceID), typeof(FlurryEventListener),
                typeof(FlurryRewardsController), typeof(FlurryRewardsData), typeof(FlurryRewardsDBAccess),
                typeof(LocalNotifications), typeof(PushNotifications), typeof(RateThisApp), typeof(NativeMessageHandler),
                typeof(MoreFromTheEVLEDEX), typeof(StigRewards), typeof(LoopMeOffers),
                typeof(Controller), typeof(database_access), typeof(data_structures), typeof(Facebook_FC),
                typeof(Facebook_FC_EventListener), typeof(FriendChallenges),
                typeof(TouchAndDrag), typeof(Global), typeof(AndroidQuit),
            })
            {
                b.AddChild(needsData, t.Name, t);
            }
            b.AddChild(needsData, "UIAudio", typeof(UIAudio), typeof(AudioSource));
            b.AddChild(needsData, "SFX", typeof(SFX), typeof(AudioSource));
            b.AddChild(needsData, "MusicPlayer", typeof(MusicPlayer), typeof(AudioSource));
            // SettingsMenu last: its Start switches the object off, so the sub menus must have started.
            b.AddChild(needsData, "SettingsMenu", typeof(SettingsMenuMainButtons), typeof(SettingsSubMenuControls),
                typeof(SettingsSubMenuSound), typeof(SettingsSubMenuStats), typeof(SettingsSubMenuCredits), typeof(SettingsMenu));
            b.AddChild(needsData, "Car", typeof(Car), typeof(Rigidbody), typeof(EnginePlayer), typeof(AddOnAudio), typeof(AddOnPlayer),
                typeof(SpecialType), typeof(CarCommon));
            // The snapshot camera renders into a texture that it reads back.
            GameObject snapshot = b.AddChild(needsData, "SocialSnapshotCamera", typeof(SocialSnapshotCamera), typeof(Camera));
            snapshot.GetComponent<Camera>().targetTexture = new RenderTexture(512, 512, 24);
            // The plugins' listeners, which the wrappers look up.
            b.AddChild(b.AddChild(needsData, "FacebookWrapper", typeof(FacebookWrapper)), "FacebookEventListener", typeof(FacebookEventListener));
            b.AddChild(b.AddChild(needsData, "TwitterWrapper", typeof(TwitterWrapper)), "TwitterEventListener", typeof(TwitterEventListener));
            b.AddChild(needsData, "GameCenter", typeof(GameCenter), typeof(GameCenterEventListener));
            // The older OnGUI friend-challenge screens, a developer's front end to the same back end: debug builds only.
            b.AddChild(needsData, "FriendChallengeScreens", typeof(Start_Here), typeof(Facebook_Or_Random), typeof(Challenge_A_Friend_List),
                typeof(Challenge_List), typeof(Send_Challenge), typeof(Challenge_Again), typeof(Challenge_Back), typeof(Attempt_Challenge),
                typeof(Generic_Error), typeof(FriendChallengeScreens)).active = Debug.isDebugBuild;
            b.Size<EnginePlayer>("m_EngineProperties", 5);
            b.Fill();
            // The widget bar's one camera (its texts draw through it too) puts the bar (top edge at y 96) at the top
            // of the screen, or above it.
            WidgetBar widgetBar = b.Find<WidgetBar>();
            widgetBar.m_GothicFontRenderer.m_RenderingCamera = widgetBar.m_WidgetRenderer.m_RenderingCamera;
            widgetBar.m_StencilFontRenderer.m_RenderingCamera = widgetBar.m_WidgetRenderer.m_RenderingCamera;
            widgetBar.m_OnScreenY = 96 - Start.ScreenHeight / 2;
            widgetBar.m_OffScreenY = widgetBar.m_OnScreenY - 200;
            widgetBar.m_ReferenceCamera.orthographicSize = Start.ScreenHeight / 2;
        }

        /// <summary>The front end: the main menu and its pages and popups.</summary>
        static void BuildFrontEnd()
        {
            SceneBuilder b = new SceneBuilder();
            b.Add("MainMenu", typeof(MainMenu), typeof(MenuPageManager));
            b.Add("TopMenuPage", typeof(NewTopMenuPage), typeof(QuickPlay), typeof(Xmas));
            b.Add("MoreMenuPage", typeof(MoreMenuPage), typeof(InfoBar));
            // The bar first: the page's Start switches the object off, and the page's Enable uses the bar.
            b.Add("StuntsMenuPage", typeof(StuntGroupsBar), typeof(NewStuntsMenuPage));
            b.Add<StageSelectMenuPage>();
            b.Add<GoalsMenuPage>();
            GameObject collection = b.Add("CollectionMenuPage", typeof(CollectionMenuPage), typeof(CollectionImageMap), typeof(ShareCollection));
            // The share picture's camera renders into a texture that it reads back.
            b.AddChild(collection, "PNGCamera", typeof(Camera), typeof(PNGCamera)).GetComponent<Camera>().targetTexture = new RenderTexture(1024, 768, 24);
            b.Add("FriendChallengesMenuPage", typeof(FriendChallengesMenuPage), typeof(Scroller), typeof(ScrollJumper));
            b.Add("StigStoreMenuPage", typeof(StigStoreMenuPage), typeof(Scroller));
            b.Add<DebugMenuPage>();
            b.Add<NewSettingsMenuPage>();
            b.Add<Lessons>();
            // The engage offers of the stunt and goal select pages (ssl, csl).
            b.Add<EngageRewardPopup>();
            b.Add<EngageBuyMorePopup>();
            GameObject stw = b.Add("STW", typeof(STW), typeof(STWData), typeof(STWWheel), typeof(STWSpin), typeof(STWPrizePanel),
                typeof(STWClacker), typeof(STWAwardPrize), typeof(CollectionImageMap));
            b.AddChild(stw, "STWDailyBonusPopup", typeof(STWDailyBonusPopup));
            b.AddChild(stw, "STWSpinCostPopup", typeof(STWSpinCostPopup));
            b.AddChild(stw, "STWAwardPrizePopup", typeof(STWAwardPrizePopup), typeof(CollectionImageMap));
            // The wheel's speed over the spin: fast at the start, slowing to a crawl (never stopping) at the target.
            stw.GetComponent<STWWheel>().m_Curve2 = new AnimationCurve(new Keyframe(0, 2), new Keyframe(1, 0.25f));

            b.Use<MainMenu, NewTopMenuPage>("m_TopPage")
                .Use<MainMenu, NewStuntsMenuPage>("m_StuntSelectPage")
                .Use<MainMenu, StageSelectMenuPage>("m_StageSelectPage")
                .Use<MainMenu, FriendChallengesMenuPage>("m_FCSelectPage")
                .Use<NewTopMenuPage, MoreMenuPage>("m_MoreMenuPage")
                .Use<NewTopMenuPage, StigStoreMenuPage>("m_StigStoreMenuPage")
                .Use<NewTopMenuPage, DebugMenuPage>("m_DebugMenuPage")
                .Use<MoreMenuPage, GoalsMenuPage>("m_GoalsMenuPage")
                .Use<MoreMenuPage, CollectionMenuPage>("m_CollectionMenuPage")
                .Use<MoreMenuPage, FriendChallengesMenuPage>("m_FriendChallengesMenuPage")
                .Use<FriendChallengesMenuPage, NewStuntsMenuPage>("m_StuntsPage")
                .Use<NewStuntsMenuPage, StageSelectMenuPage>("m_Next")
                .Use<NewStuntsMenuPage, NewTopMenuPage>("m_Previous")
                .Use<StageSelectMenuPage, NewStuntsMenuPage>("m_Previous")
                .Use<MoreMenuPage, NewTopMenuPage>("m_Previous")
                .Use<GoalsMenuPage, MoreMenuPage>("m_Previous")
                .Use<CollectionMenuPage, MoreMenuPage>("m_Previous")
                .Use<FriendChallengesMenuPage, MoreMenuPage>("m_Previous")
                .Use<StigStoreMenuPage, NewTopMenuPage>("m_Previous")
                .Use<DebugMenuPage, NewTopMenuPage>("m_Previous")
                .Size<StuntImageLUT>("m_Material", 13)
                .Size<NewStuntsMenuPage>("m_StuntImageRenderers", 4)
                .Size<FriendChallengesMenuPage>("m_FBImageRenderers", 5)
                .Size<FriendChallengesMenuPage>("m_StuntImageRenderers", 5)
                .CameraFor<GoalsMenuPage>("m_Camera", "m_BlendRenderer", "m_GothicFontRenderer", "m_StencilFontRenderer", "m_StuntImageRenderers");
            b.Fill();
            // Every page but the top one shows the widget bar's back button.
            foreach (GameObject go in Engine.AllObjects)
            {
                foreach (NewMenuPage page in go.GetComponents<NewMenuPage>())
                {
                    page.m_RequiresBackButton = !(page is NewTopMenuPage);
                }
            }
            // The store's list scrolls by the page's scrolling camera, touched below its title bar.
            StigStoreMenuPage store = b.Find<StigStoreMenuPage>();
            store.GetComponent<Scroller>().m_Camera = store.m_ScrollingCamera.camera;
            store.GetComponent<Scroller>().m_Rect = new Rect(-640, -360, 1280, 590);
            // So does the challenge list, between its title and button bars; the A-Z bar beside it jumps.
            FriendChallengesMenuPage challenges = b.Find<FriendChallengesMenuPage>();
            challenges.GetComponent<Scroller>().m_Camera = challenges.m_ScrollingCamera.camera;
            challenges.GetComponent<Scroller>().m_Rect = new Rect(-640, -250, 1280, 480);
            challenges.GetComponent<ScrollJumper>().m_Rect = new Rect(-502, -225, 60, 400);
        }
    }
}
