/*
 * Stand-in for the engine's JsonUtility, through Newtonsoft.Json with the engine's field rules
 * (see UnityContract).
 */
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                JsonSerializer.Create(UnityContract.Settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        /// <summary>
        /// Any T is accepted here; Unity throws ArgumentException when T derives from MonoBehaviour
        /// or ScriptableObject.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, UnityContract.Settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, UnityContract.Settings);
    }
}
