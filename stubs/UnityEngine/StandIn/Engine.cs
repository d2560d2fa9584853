// Engine stand-in: the host's handle on the engine (folders, scenes, frames, input, GUI, physics events, records). Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static string ResourcesFolder;
        public static string DataFolder;
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static float FrameTime = 1f / 30f;

        // Real seconds a frame start may wait for a request made on an earlier frame (keeps local servers deterministic).
        public static float WwwWaitSeconds = 3f;

        public static event Action<string> Log;
        public static event Action QuitCalled;
        // After each frame, for the host's record of what changed on screen.
        public static event Action FrameEnded;
        // A development build (Debug.isDebugBuild); the phone's release build is not.
        public static bool DebugBuild;

        static List<Action> s_later = new List<Action>();
        static bool s_inFrame;

        internal static string DataFolderOrDefault
        {
            get { return string.IsNullOrEmpty(DataFolder) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : DataFolder; }
        }

        internal static void WriteLog(string line)
        {
            Action<string> log = Log;
            if (log != null)
            {
                log(line);
            }
            else
            {
                Console.WriteLine(line);
            }
        }

        internal static void RaiseQuit()
        {
            Action a = QuitCalled;
            if (a != null)
            {
                a();
            }
        }

        // ---- scenes ----

        // Build index = registration order.
        public static void RegisterScene(string name, Action build) { Scenes.Register(name, build); }

        // Immediate load (for the host's start and tests).
        public static void LoadLevel(string name) { Scenes.Load(name); }

        public static void KeepAcrossLoads(GameObject go)
        {
            if (!Object.IsNull(go))
            {
                Player.Kept.Add(go.transform.root.gameObject);
            }
        }

        public static string LoadedLevelName { get { return Scenes.LoadedName; } }

        // ---- frames ----

        // One frame of FrameTime simulated seconds.
        public static void Frame()
        {
            if (s_inFrame)
            {
                throw new InvalidOperationException("Engine.Frame called from inside a frame.");
            }
            s_inFrame = true;
            try
            {
                RunFrame();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        static void RunFrame()
        {
            float step = FrameTime;
            float scaled = step * Time.timeScale;
            Time.s_frameCount++;
            // The real-time clock moves by the simulated step here, not by wall-clock time as
            // Unity's does, so runs give the same numbers however fast the machine is.
            Time.s_realtime += step;
            Time.s_time += scaled;
            Time.s_deltaTime = scaled;
            // The fixed step is the frame step here; in Unity fixedDeltaTime is its own setting
            // (0.02 seconds by default) and does not follow the frame rate.
            Time.s_fixedDeltaTime = step;

            WWW.Publish();
            RunLater();
            Input.BeginFrame();
            Player.StartPass();

            // FixedUpdate keeps up with scaled time: once per frame at timeScale 1, never while paused.
            for (int n = 0; n < 8 && Time.s_fixedTime + step <= Time.s_time + 1e-6; n++)
            {
                Time.s_fixedTime += step;
                Time.s_deltaTime = step;
                Player.RunPass(Player.Pass.FixedUpdate);
                Scheduler.Resume(WaitKind.FixedUpdate);
                Time.s_deltaTime = scaled;
            }

            Player.StartPass();
            Player.RunPass(Player.Pass.Update);
            Scheduler.Resume(WaitKind.NextFrame);
            Player.RunPass(Player.Pass.LateUpdate);
            Render();
            GUI.BeginFrame();
            Player.RunPass(Player.Pass.OnGUI);
            GUI.EndFrame();
            Scheduler.Resume(WaitKind.EndOfFrame);
            Player.ProcessDestroys();
            Scenes.ProcessPending();
            PlayerPrefs.SaveIfDirty();
            if (FrameEnded != null)
            {
                FrameEnded();
            }
        }

        // Nothing is drawn, but each enabled camera "renders": its target is active while its scripts get OnPostRender.
        static void Render()
        {
            List<Camera> cams = new List<Camera>();
            foreach (GameObject go in Player.Objects.ToArray())
            {
                foreach (Component c in go.m_components)
                {
                    Camera cam = c as Camera;
                    if (!ReferenceEquals(cam, null) && cam.m_live)
                    {
                        cams.Add(cam);
                    }
                }
            }
            cams.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera cam in cams)
            {
                if (!cam.m_live)
                {
                    continue;
                }
                RenderTexture.active = cam.targetTexture;
                Player.Broadcast(cam.gameObject, t => t.OnPostRender);
                RenderTexture.active = null;
            }
        }

        // Frames until that much simulated (unscaled) time has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        // Runs at the start of the next frame.
        public static void Later(Action action)
        {
            if (action != null)
            {
                s_later.Add(action);
            }
        }

        static void RunLater()
        {
            List<Action> now = s_later;
            s_later = new List<Action>();
            foreach (Action a in now)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Destroys everything and clears scenes, time, input, GUI, records and in-memory prefs.
        public static void Reset()
        {
            Player.Building = false;
            Player.Pending.Clear();
            Player.DestroyScene(true);
            Player.Clear();
            Scheduler.Clear();
            Scenes.Reset();
            s_later.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            GUI.Reset();
            Records.Reset();
            PlayerPrefs.Unload();
            Caching.Reset();
            SystemInfo.Reset();
            Random.Reset();
            WWW.Reset();
            RenderTexture.active = null;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            AudioListener.volume = 1f;
            AudioListener.pause = false;
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                List<GameObject> live = new List<GameObject>();
                foreach (GameObject go in Player.Objects)
                {
                    if (!go.m_destroyed)
                    {
                        live.Add(go);
                    }
                }
                return live;
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.Objects)
            {
                if (!go.m_destroyed && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        // ---- input for the next frame ----

        public static void SetTouches(params Touch[] touches)
        {
            Input.s_pendingTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static void PressKey(KeyCode key) { Input.s_pendingKeys.Add(key); }

        public static Vector3 Acceleration
        {
            get { return Input.acceleration; }
            set { Input.acceleration = value; }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.s_width = width;
            Screen.s_height = height;
        }

        // Sends OnApplicationPause(paused) to every live script, as when the app goes to the background and back.
        public static void SendApplicationPause(bool paused)
        {
            foreach (GameObject go in Player.Objects.ToArray())
            {
                Player.Broadcast(go, t => t.OnApplicationPause, paused);
            }
        }

        // ---- OnGUI ----

        public static IReadOnlyList<string> GuiLines
        {
            get
            {
                List<string> lines = new List<string>();
                foreach (GuiItem i in GUI.s_last)
                {
                    lines.Add(i.ToString());
                }
                return lines;
            }
        }

        public static IReadOnlyList<GuiItem> GuiItems { get { return GUI.s_last.AsReadOnly(); } }

        public static void TapGuiButton(string text) { GUI.s_taps.Add(text ?? string.Empty); }
        public static void SetGuiText(string text) { GUI.s_text = text; }

        // ---- physics events ----

        public static void SendTrigger(Collider trigger, Collider other, string phase)
        {
            Func<MessageTable, System.Reflection.MethodInfo> pick = Phase(phase, t => t.OnTriggerEnter, t => t.OnTriggerStay, t => t.OnTriggerExit);
            if (Object.IsNull(trigger) || Object.IsNull(other))
            {
                return;
            }
            Player.Broadcast(trigger.gameObject, pick, other);
            Player.Broadcast(other.gameObject, pick, trigger);
        }

        /// <summary>
        /// Unity sends collision messages only when one side has a non-kinematic Rigidbody and its
        /// physics finds the contact; here the host's call alone decides, with no component check.
        /// </summary>
        public static void SendCollision(GameObject a, GameObject b, string phase, Vector3 point)
        {
            Func<MessageTable, System.Reflection.MethodInfo> pick = Phase(phase, t => t.OnCollisionEnter, t => t.OnCollisionStay, t => t.OnCollisionExit);
            if (Object.IsNull(a) || Object.IsNull(b))
            {
                return;
            }
            Collision forA = Describe(a, b, point);
            Collision forB = Describe(b, a, point);
            Player.Broadcast(a, pick, forA);
            Player.Broadcast(b, pick, forB);
        }

        // The collision as `self` sees it: the other object, its body and collider, one contact.
        static Collision Describe(GameObject self, GameObject other, Vector3 point)
        {
            Collider mine = self.GetComponent<Collider>();
            Collider theirs = other.GetComponent<Collider>();
            Rigidbody myBody = self.GetComponent<Rigidbody>();
            Rigidbody body = !Object.IsNull(theirs) ? theirs.attachedRigidbody : other.GetComponent<Rigidbody>();
            // Unity takes contact normals from its physics; here the single contact's normal
            // points from the given point toward self's position, or up when the two coincide.
            Vector3 normal = (self.transform.position - point).normalized;
            if (normal.sqrMagnitude < 1e-6f)
            {
                normal = Vector3.up;
            }
            Vector3 rel = (Object.IsNull(body) ? Vector3.zero : body.velocity) - (Object.IsNull(myBody) ? Vector3.zero : myBody.velocity);
            return new Collision
            {
                gameObject = other,
                collider = theirs,
                rigidbody = body,
                relativeVelocity = rel,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = mine, otherCollider = theirs } },
            };
        }

        static Func<MessageTable, System.Reflection.MethodInfo> Phase(string phase, Func<MessageTable, System.Reflection.MethodInfo> enter,
            Func<MessageTable, System.Reflection.MethodInfo> stay, Func<MessageTable, System.Reflection.MethodInfo> exit)
        {
            switch ((phase ?? string.Empty).ToLowerInvariant())
            {
                case "enter":
                    return enter;
                case "stay":
                    return stay;
                case "exit":
                    return exit;
            }
            throw new ArgumentException("phase must be \"enter\", \"stay\" or \"exit\"", "phase");
        }

        // ---- records ----

        public static IReadOnlyList<string> OpenedUrls { get { return Records.Urls.AsReadOnly(); } }
        public static bool QuitRequested { get { return Records.QuitRequested; } }
        public static IReadOnlyList<string> MoviesPlayed { get { return Records.Movies.AsReadOnly(); } }

        public static TextAsset CreateTextAsset(string name, string text)
        {
            TextAsset t = new TextAsset(text);
            t.name = name;
            return t;
        }
    }

    // One thing OnGUI drew: kind ("label", "button", "slider", "grid", "textarea", "texture"), where, and its text.
    public sealed class GuiItem
    {
        public GuiItem(string kind, Rect rect, string text)
        {
            Kind = kind;
            Rect = rect;
            Text = text;
        }

        public string Kind { get; private set; }
        public Rect Rect { get; private set; }
        public string Text { get; private set; }

        public override string ToString() { return Kind + " " + Text; }
    }
}
