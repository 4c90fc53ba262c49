/*
 * Builds one chapter from its GDEDataManager record. The spawn interval bounds and target score go
 * through Convert, because the JSON gives numbers as boxed long or double. Each key in cars
 * becomes a car record, in order.
 */
using System;
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// 关卡数据
    /// </summary>
    public class GDEChapterData
    {
        /// <summary>本关依次创建的车辆</summary>
        public List<GDECarDataData> cars = new List<GDECarDataData>();

        /// <summary>创建车辆的最短、最长间隔（秒）</summary>
        public float minTimer;
        public float maxTimer;

        /// <summary>离开本关需要的总分</summary>
        public int score;

        public GDEChapterData(string key)
        {
            Dictionary<string, object> data;
            GDEDataManager.Get(key, out data);
            minTimer = Convert.ToSingle(data["minTimer"]);
            maxTimer = Convert.ToSingle(data["maxTimer"]);
            score = Convert.ToInt32(data["score"]);
            foreach (object carKey in (IEnumerable<object>)data["cars"])
            {
                cars.Add(new GDECarDataData(carKey.ToString()));
            }
        }
    }
}
