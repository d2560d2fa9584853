// The start's generic scene builder: it creates the objects a scene would hold, with the game's
// real components, and fills their inspector fields as the scene file would have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Builds one scene. Inspector fields left empty are filled generically: a field of one of the
    /// game's component types gets the scene's component of that type (created if there is none),
    /// an engine component, GameObject or Transform field a new child object named after the
    /// field, an asset field a blank placeholder or the data file of that name, a serialisable
    /// class a new instance, an array the size the scene's table gives (else empty). What cannot
    /// be inferred comes from the table: concrete types for abstract fields, array sizes,
    /// positions, and values set by hand.
    /// </summary>
    public class SceneBuilder
    {
        readonly List<Component> m_Created = new List<Component>();
        readonly Dictionary<string, Type> m_Concrete = new Dictionary<string, Type>();
        readonly Dictionary<string, int> m_Sizes = new Dictionary<string, int>();
        readonly HashSet<string> m_Leave = new HashSet<string>();
        readonly Dictionary<string, HashSet<string>> m_CameraRenderers = new Dictionary<string, HashSet<string>>();
        readonly bool m_Persistent;

        /// <summary>Where the objects made for fields go (none: the top of the scene).</summary>
        public GameObject Under;

        public SceneBuilder(bool persistent = false)
        {
            m_Persistent = persistent;
        }

        /// <summary>An object at the top of the scene holding these components.</summary>
        public GameObject Add(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (m_Persistent)
            {
                Engine.KeepAcrossLoads(go);
            }
            foreach (Type t in components)
            {
                m_Created.Add(go.AddComponent(t));
            }
            return go;
        }

        public T Add<T>(string name = null) where T : Component
        {
            return Add(name ?? typeof(T).Name, typeof(T)).GetComponent<T>();
        }

        /// <summary>A child object holding these components.</summary>
        public GameObject AddChild(Component parent, string name, params Type[] components)
        {
            return AddChild(parent.gameObject, name, components);
        }

        public GameObject AddChild(GameObject parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            foreach (Type t in components)
            {
                m_Created.Add(go.AddComponent(t));
            }
            return go;
        }

        /// <summary>More components on an object already made: they start after those made before
        /// them, as a scene's script execution order sets.</summary>
        public GameObject AddTo(GameObject go, params Type[] components)
        {
            foreach (Type t in components)
            {
                m_Created.Add(go.AddComponent(t));
            }
            return go;
        }

        /// <summary>The abstract (or base) field "Type.m_Field" gets this concrete type.</summary>
        public SceneBuilder Use<TOwner, TConcrete>(string field)
        {
            m_Concrete[typeof(TOwner).Name + "." + field] = typeof(TConcrete);
            return this;
        }

        /// <summary>The array field "Type.m_Field" gets this many elements.</summary>
        public SceneBuilder Size<TOwner>(string field, int size)
        {
            m_Sizes[typeof(TOwner).Name + "." + field] = size;
            return this;
        }

        /// <summary>The field stays empty, as in the scene.</summary>
        public SceneBuilder Leave<TOwner>(string field)
        {
            m_Leave.Add(typeof(TOwner).Name + "." + field);
            return this;
        }

        /// <summary>The scene's component of this type, made if there is none.</summary>
        public Component Find(Type type)
        {
            Component found = m_Created.FirstOrDefault(c => c != null && type.IsInstanceOfType(c));
            if (found == null)
            {
                found = Engine.AllObjects.SelectMany(go => go.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c));
            }
            if (found == null)
            {
                found = (Under != null ? AddChild(Under, type.Name, type) : Add(type.Name, type)).GetComponent(type);
            }
            return found;
        }

        public T Find<T>() where T : Component
        {
            return (T)Find(typeof(T));
        }

        /// <summary>Fills every empty inspector field of the components made so far, and of those
        /// that filling makes.</summary>
        public void Fill()
        {
            for (int i = 0; i < m_Created.Count; i++)
            {
                FillObject(m_Created[i], m_Created[i]);
                ShareCameras(m_Created[i]);
            }
        }

        void FillObject(object target, Component owner)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.IsInitOnly || field.IsLiteral || field.DeclaringType.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                string key = FieldKey(target.GetType(), field.Name);
                if (key != null && m_Leave.Contains(key))
                {
                    continue;
                }
                object value = field.GetValue(target);
                Type type = field.FieldType;
                if (type.IsArray)
                {
                    Array array = value as Array;
                    int size = key != null && m_Sizes.ContainsKey(key) ? m_Sizes[key] : -1;
                    if (array == null || (size >= 0 && array.Length != size))
                    {
                        array = Array.CreateInstance(type.GetElementType(), Math.Max(size, 0));
                        field.SetValue(target, array);
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array.GetValue(i) == null || IsNullObject(array.GetValue(i)))
                        {
                            array.SetValue(Make(type.GetElementType(), field.Name + i, owner, key, true), i);
                        }
                    }
                }
                else if (value == null || IsNullObject(value))
                {
                    object made = Make(type, field.Name, owner, key, false);
                    if (made != null)
                    {
                        field.SetValue(target, made);
                    }
                }
            }
        }

        string FieldKey(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                string key = t.Name + "." + field;
                if (m_Concrete.ContainsKey(key) || m_Sizes.ContainsKey(key) || m_Leave.Contains(key))
                {
                    return key;
                }
            }
            return type.Name + "." + field;
        }

        static bool IsNullObject(object value)
        {
            Object o = value as Object;
            return o is Object && o == null;
        }

        /// <summary>A sprite or font renderer with its own camera, framing the 16:9 screen (one Nui
        /// unit a pixel of 1280x720), so that a list scrolled by moving its camera moves alone.</summary>
        NuiControlRenderer MakeRenderer(Component owner, string name)
        {
            GameObject go = MakeCamera(owner, name);
            NuiControlRenderer renderer = go.AddComponent<NuiControlRenderer>();
            m_Created.Add(renderer);
            renderer.m_RenderingCamera = go.GetComponent<NuiCamera>();
            return renderer;
        }

        GameObject MakeCamera(Component owner, string name)
        {
            GameObject go = AddChild(owner, name, typeof(NuiCamera), typeof(Camera));
            Camera camera = go.GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = Start.ScreenHeight / 2;
            return go;
        }

        /// <summary>A page's scrolling renderers (named "Scrolling...", or those the table names)
        /// draw through the page's own camera field, which the page moves to scroll them.</summary>
        void ShareCameras(Component owner)
        {
            FieldInfo[] fields = owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo cameraField in fields.Where(f => f.FieldType == typeof(NuiCamera)))
            {
                NuiCamera camera = (NuiCamera)cameraField.GetValue(owner);
                string key = owner.GetType().Name + "." + cameraField.Name;
                foreach (FieldInfo field in fields.Where(f => f.FieldType == typeof(NuiControlRenderer) || f.FieldType == typeof(NuiControlRenderer[])))
                {
                    bool listed = m_CameraRenderers.ContainsKey(key) ? m_CameraRenderers[key].Contains(field.Name) : field.Name.Contains("Scrolling");
                    if (!listed || camera == null)
                    {
                        continue;
                    }
                    object value = field.GetValue(owner);
                    foreach (NuiControlRenderer renderer in value is NuiControlRenderer[] ? (NuiControlRenderer[])value : new[] { (NuiControlRenderer)value })
                    {
                        if (renderer != null)
                        {
                            renderer.m_RenderingCamera = camera;
                        }
                    }
                }
            }
        }

        /// <summary>These renderer fields of the owner draw through its camera field.</summary>
        public SceneBuilder CameraFor<TOwner>(string cameraField, params string[] rendererFields)
        {
            m_CameraRenderers[typeof(TOwner).Name + "." + cameraField] = new HashSet<string>(rendererFields);
            return this;
        }

        object Make(Type type, string fieldName, Component owner, string key, bool element)
        {
            string name = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName;
            if (key != null && m_Concrete.ContainsKey(key))
            {
                type = m_Concrete[key];
            }
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type == typeof(GameObject))
            {
                return AddChild(owner, name).gameObject;
            }
            if (type == typeof(Transform))
            {
                return AddChild(owner, name).transform;
            }
            if (type == typeof(NuiControlRenderer))
            {
                return MakeRenderer(owner, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                // The engine's components (cameras, lights, sources, bodies) and list elements are
                // each their own object; the game's components are one per scene.
                if (type == typeof(NuiCamera) || type == typeof(Camera))
                {
                    return MakeCamera(owner, name).GetComponent(type);
                }
                if (element || type.Assembly == typeof(Object).Assembly)
                {
                    return AddChild(owner, name, type).GetComponent(type);
                }
                return Find(type);
            }
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                return Resources.Load(name, typeof(TextAsset)) ?? Engine.CreateTextAsset(name, string.Empty);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Art and other assets: a blank placeholder with a name.
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    return null;
                }
                Object asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                if (type.Assembly != typeof(Object).Assembly)
                {
                    FillObject(asset, owner);
                }
                return asset;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object instance = Activator.CreateInstance(type);
                FillObject(instance, owner);
                return instance;
            }
            if (type == typeof(AnimationCurve))
            {
                return new AnimationCurve();
            }
            return null;
        }
    }
}
