/*
 * A node inside the map whose route midpoint comes from a separate "route-middle-position" entry
 * rather than its own x,y. It may also take a bridge type, a footbridge name and an owl-port flag
 * from config, all optional.
 */
using System.Collections;
using UnityEngine;

namespace ColoredCrossroads
{
    public class InsideNode : Node
    {
        private BridgeTypeE _bridgeType = BridgeTypeE.None;
        public Hill moleHill;
        public bool owlPort;
        public bool owl;
        public float routeX { get; set; }
        public float routeY { get; set; }
        public string footBridgeName;

        public BridgeTypeE BridgeType
        {
            get
            {
                return _bridgeType;
            }
        }
        public override Vector2 middleRouteXY
        {
            get
            {
                return new Vector2(routeX,routeY);
            }
        }

        public InsideNode(IDictionary configDict): base (configDict)
        {
            // The midpoint entry is dereferenced right away, so inside-node configs are expected
            // to include it.
            var routeMiddlePositionDict = configDict.GetOrNull<IDictionary>("route-middle-position");
            routeX = routeMiddlePositionDict.GetOrNull<float>("x");
            routeY = routeMiddlePositionDict.GetOrNull<float>("y");
        
        var bridgeTypeStr = configDict.GetOrNull<string>("bridge-type");
        if(bridgeTypeStr != null)
            {
                // Any bridge-type other than "horizontalny", misspellings included, becomes
                // Pionowy; with no key it stays None.
                _bridgeType = bridgeTypeStr == "horizontalny" ? BridgeTypeE.Horizontalny : BridgeTypeE.Pionowy;
            }
        var footBridgeDict = configDict.GetOrNull<IDictionary>("footbridge");
            if (footBridgeDict != null)
            {
                footBridgeName = footBridgeDict.GetOrNull<string>("name");
            }

            // A missing owl-port key means false.
            owlPort = configDict.GetOrDefault<bool>("owl-port", false);
        }

        public override BridgeTypeE GetBridgeType
        {
            get
            {
                return _bridgeType;
            }
        }
        public override string GetFootBridgeName
        {
            get
            {
                return footBridgeName;
            }
        }


    }
}
