/*
 * Bundles loose objects handed to a new scene, flattening nested SceneData so new SceneData(a, new
 * SceneData(b)) holds a and b; GetData returns the first held object of type T, or default.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker
{
    public class SceneData
    {
        List<object> data;
        public SceneData(params object[] data)
        {
            this.data = new List<object>();
            foreach (var d in data)
            {
                if (d is SceneData segment)
                    this.data.AddRange(segment.data);
                else
                    this.data.Add(d);
            }
        }

        public T GetData<T>()
        {
            foreach (var d in data)
            {
                if (d is T t)
                    return t;
            }
            return default;
        }
    }
}
