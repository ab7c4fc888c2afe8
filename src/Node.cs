/*
 * Graph node read from a configuration dictionary whose "name", "x" and "y" entries are required
 * through GetOrThrow; subclasses may override the bridge type, None here, and the footbridge name,
 * null here.
 */
namespace ColoredCrossroads
{
    using System.Collections;
    using Common;
    using UnityEngine;
	
	public class Node
    {
        public Node(IDictionary configDict)
        {
            name = configDict.GetOrThrow<string>("name");
            x = configDict.GetOrThrow<float>("x");
            y = configDict.GetOrThrow<float>("y");
        }

        public virtual Vector2 middleRouteXY { get; set; }

        public string name { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        /// <summary>
        /// Builds a new vector from x and y on each read.
        /// </summary>
        public Vector2 XY { get { return new Vector2(x, y); } }

        public virtual BridgeTypeE GetBridgeType { get { return BridgeTypeE.None; } }
        public virtual string GetFootBridgeName { get { return null; } }
    }
}
