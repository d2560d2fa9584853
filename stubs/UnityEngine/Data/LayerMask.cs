// Engine stand-in: LayerMask (a stable name-to-layer table). Not Unity's code; only what the game's scripts use.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        static int s_next = 8;

        int m_mask;

        public int value { get { return m_mask; } set { m_mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

        // Unknown names get the next free user layer (8..31), the same one every time.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName == null)
            {
                return -1;
            }
            // Unity returns -1 for a name not defined in the project's layers; this stub assigns
            // one and keeps it in the shared static table.
            if (!s_layers.TryGetValue(layerName, out layer))
            {
                if (s_next > 31)
                {
                    return -1;
                }
                layer = s_next++;
                s_layers[layerName] = layer;
            }
            return layer;
        }

        public static string LayerToName(int layer)
        {
            foreach (KeyValuePair<string, int> kv in s_layers)
            {
                if (kv.Value == layer)
                {
                    return kv.Key;
                }
            }
            return string.Empty;
        }
    }
}
