/*
 * A crossroad node whose route midpoint is its own x,y; its config must hold a coulisse name and
 * prefix, and GetOrThrow makes a missing key fail during construction.
 */
using System.Collections;
using UnityEngine;

namespace ColoredCrossroads
{
    public class CrossroadNode : Node
    {
        public string  nameCoulisse { get; set; }
        public string  namePrefixCoulisse { get; set; }

        public override Vector2 middleRouteXY
        {
            get
            {
                return new Vector2(x,y);
            }
        }
        public CrossroadNode(IDictionary configDict): base (configDict)
    {
            nameCoulisse = configDict.GetOrThrow<string>("coulisse-name");
            namePrefixCoulisse = configDict.GetOrThrow<string>("coulisse-name-prefix");
        }

    }
}
