using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuadeVo.AtoB
{
    /// <summary>
    /// The body prefab of each item type, by the type's name.
    /// </summary>
    [Serializable]
    public class ItemsBodies
    {
        public List<ItemBody> Bodies = new List<ItemBody>();

        /// <summary>
        /// The body of that type name, or null when there is none.
        /// </summary>
        public GameObject GetBody(string type)
        {
            var entry = Bodies.Find(b => b.Name == type);
            return entry == null ? null : entry.Body;
        }

        [Serializable]
        public class ItemBody
        {
            public string Name;
            public GameObject Body;
        }
    }
}
