/*
 * Reads one car record by key from GDEDataManager and keeps its name; a missing key leaves data
 * null, so the lookup throws.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// 车辆数据
    /// </summary>
    public class GDECarDataData
    {
        /// <summary>Resources 中车辆预制体的名字</summary>
        public string name;

        public GDECarDataData(string key)
        {
            Dictionary<string, object> data;
            GDEDataManager.Get(key, out data);
            name = (string)data["name"];
        }
    }
}
