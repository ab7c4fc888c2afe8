/*
 * A destination node whose route midpoint is its own x,y, with a coulisse name and prefix required
 * from config and a dummy coulisse that is assigned afterwards through DummyCoulisse.
 */
using System.Collections;
using UnityEngine;

namespace ColoredCrossroads
{
    public class DestinationNode : Node
    {
        private DummyDestinationCoulisse _dummyCoulisse;
        
        public string  nameCoulisse { get; set; }
        public string  namePrefixCoulisse { get; set; }
        public DummyDestinationCoulisse DummyCoulisse { get { return _dummyCoulisse; } set { _dummyCoulisse = value; } }

        public override Vector2 middleRouteXY
        {
            get
            {
                return new Vector2(x,y);
            }
        }
        public DestinationNode(IDictionary configDict): base (configDict)
        {
            nameCoulisse = configDict.GetOrThrow<string>("coulisse-name");
            namePrefixCoulisse = configDict.GetOrThrow<string>("coulisse-name-prefix");
        }

    }
}
