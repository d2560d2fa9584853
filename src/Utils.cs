/*
 * Saves textures as PNG files, and reads JSON text assets from Resources into typed objects using
 * Prime31's dictionaryFromJson and toClass extensions; LoadJsonRootFromResources chains the text
 * loader into the converter.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using Prime31;

public static class Utils
{
    /// <summary>
    /// This function writes a PNG given a Texture2D.
    /// </summary>
    public static void SavePNG(Texture2D texture, string path)
    {
        byte[] bytes = texture.EncodeToPNG();
        File.WriteAllBytes(path, bytes);
    }

    public static string LoadJsonStringFromResources(string textAssetName)
    {
        var json = Resources.Load(textAssetName, typeof (TextAsset)) as TextAsset;
        string jsonString = json.text;
        // Logs the whole JSON text before returning it.
        Dev.Log("{0}", jsonString);
        return jsonString;
    }

    public static T LoadJsonRootFromResources<T>(string textAssetName)
    {
        string jsonString = LoadJsonStringFromResources(textAssetName);
        return JsonRootFromJsonString<T>(jsonString);
    }

    public static T JsonRootFromJsonString<T>(string jsonString)
    {
        // Parses the JSON text into a dictionary first, then maps that dictionary onto T.
        var dict = jsonString.dictionaryFromJson();
        T root = ((IDictionary)dict).toClass<T>();
        return root;
    }
}
