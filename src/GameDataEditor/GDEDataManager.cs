/*
 * Holds every game data record by key, each a field map, parsed once from the gde_data text under
 * Resources when the class is first used; Get looks up a record by key, and GetAllDataBySchema
 * collects the records whose _gdeSchema field matches.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace GameDataEditor
{
    /// <summary>
    /// 游戏数据，首次使用时从 Resources 的 gde_data 读取
    /// </summary>
    public static class GDEDataManager
    {
        private static readonly Dictionary<string, Dictionary<string, object>> dataDictionary =
            JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(((TextAsset)Resources.Load("gde_data", typeof(TextAsset))).text);

        /// <summary>获取某个 schema 的所有数据</summary>
        public static bool GetAllDataBySchema(string schema, out Dictionary<string, object> data)
        {
            data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Dictionary<string, object>> item in dataDictionary)
            {
                // A record lacking _gdeSchema throws KeyNotFoundException; no match gives an empty
                // map and false.
                if ((string)item.Value["_gdeSchema"] == schema)
                {
                    data.Add(item.Key, item.Value);
                }
            }
            return data.Count > 0;
        }

        /// <summary>按 key 获取一条数据</summary>
        public static bool Get(string key, out Dictionary<string, object> data)
        {
            return dataDictionary.TryGetValue(key, out data);
        }
    }
}
