/*
 * Keeps the positioned nodes (destination, crossroad, inside) and the roads as full ordered node
 * lists, and tracks one walker moving along a single road, spending INTERVAL ticks on each
 * segment. GetSettingsForWalk is the per-tick step: it picks a road from LastStoppedOnNode when
 * none is active, turns the tick into a segment index and fraction, and gets the position and
 * bridge adjustments from GetCoordsBetweenNodes. When the last node is reached, it clears the road
 * and records the arrival. Destination and crossroad nodes also carry coulisse prefix names, drawn
 * from seven names picked out of the list given to the two-argument Initialize. The mole-hill,
 * footbridge and owl queries look at the nodes of the active road.
 */
using System.Collections.Generic;
using Common;
using System.Collections;
using System;
using UnityEngine;

namespace ColoredCrossroads {

	public class CCRepreEngine {

		/// <summary>
		/// Ticks per segment between two consecutive road nodes; tick 30 means segment index 2 at
		/// fraction 6/12 = 0.5.
		/// </summary>
		public const int INTERVAL = 12;

		List<DestinationNode> _destinations;
		List<CrossroadNode> _crossroads;
		List<InsideNode> _insideNodes;
		List<Node> _allNodes;

		string _actualNodeName;
		/// <summary>
		/// Last tick given to GetSettingsForWalk; the mole-hill and footbridge checks and the
		/// mole-hill turn-back read it.
		/// </summary>
		int _actualTimeTick;

		/// <summary>
		/// An empty list means no walk is in progress; _SetActualRoadIfNotExist fills it only while
		/// it is empty.
		/// </summary>
		List<Node> _actualRoad;
		string _lastVisitedCrossDestNode;
		string _lastStoppedOnNode;
		string _lastStoppedTimeTick;

		public string ActualNodeName { get { return _actualNodeName; } }
		/// <summary>
		/// Needs an active road; on an empty list the indexing throws.
		/// </summary>
		public string ActualGoToNodeName { get { return _actualRoad[_actualRoad.Count - 1].name; } }
		/// <summary>
		/// Finds the walker's current node on the road and returns the node after it. Returns null
		/// when the road is empty or the walker is on its last node. If the current node is not on
		/// the road, IndexOf gives -1 and the road's first node is returned.
		/// </summary>
		public string NextNodeName { get {
				if(_actualRoad.Count != 0){
					Node actualNode = getNodeByName(_actualNodeName);
					int _actualNodeIndex = _actualRoad.IndexOf(actualNode);
					if(_actualNodeIndex + 1 == _actualRoad.Count)
						return null;
					return _actualRoad[_actualNodeIndex + 1].name;
				}
				return null;
			} }

		public string LastVisitedCrossEndNode { get { return _lastVisitedCrossDestNode; } }
		public string LastStoppedOnNode { get { return _lastStoppedOnNode; } }
		/// <summary>
		/// The next road built by GetSettingsForWalk will then start from the walker's current
		/// node.
		/// </summary>
		public void SetActualNodeAsLastStopped(){ _lastStoppedOnNode = _actualNodeName; }

		public List<InsideNode> InsideNodes { get { return _insideNodes; } }

		///
		/// Destination Only
		/// 
		public void ClearDummyFromDestinations(DummyDestinationCoulisse coulisse){
			// Only nodes holding this exact coulisse reference lose it, together with their
			// prefix; nameCoulisse is kept.
			foreach(DestinationNode node in _destinations){
				if(node.DummyCoulisse == coulisse){
					node.DummyCoulisse = null;
					node.namePrefixCoulisse = null;
				}
			}
		}

		/// <summary>
		/// The name must be a destination: for any other node the as-cast gives null and reading
		/// DummyCoulisse throws. The result is true only when the placed dummy's PrefixName equals
		/// the prefix assigned to the node.
		/// </summary>
		public bool IsCorrectDummyCoulisseOnNode(string nodeName){
			// checking if correct
			var node = getNodeByName(nodeName) as DestinationNode;
			if(node.DummyCoulisse == null)
				return false;
			return node.namePrefixCoulisse == node.DummyCoulisse.PrefixName;
		}

		/// <summary>
		/// Draws from a copy, so the configured name list is never handed to PopRandom.
		/// _picked7Names keeps all seven draws, while _unusedPickedNames is the pool that
		/// NodesToSymbolsAndSetRandomDest later draws from.
		/// </summary>
		public void ToPick7Names(){
			var allNames = new List<string>();
			foreach(string name in _allDestinationsCoulissesNames)
				allNames.Add(name);

			if(_picked7Names.Count > 0) _picked7Names.Clear();
			if(_unusedPickedNames.Count > 0) _unusedPickedNames.Clear();

			for(int i = 0 ; i < 7 ; ++i){
				var name = allNames.PopRandom();
				_picked7Names.Add(name);
				_unusedPickedNames.Add(name);
			}
		}
		/// <summary>
		/// Determines whether this instance are all destinations nodes occupied.
		/// </summary>
		/// <returns><c>true</c> if this instance are all destinations nodes occupied; otherwise, <c>false</c>.</returns>
		public bool AreAllDestinationsNodesOccupied(){
			// Returns false at the first destination that is empty or still holds a draggable
			// coulisse; with no destinations it returns true.
			foreach(DestinationNode node in _destinations)
				if(node.DummyCoulisse == null)
					return false;
				else if(node.DummyCoulisse.Dragable)
					return false;
			return true;
		}

		/// End destination only

		IList _allDestinationsCoulissesNames;

		List<string> _picked7Names = new List<string>();
		public List<string> Picked7Names { get { return _picked7Names; } }

		List<string> _unusedPickedNames = new List<string>();

		/// <summary>
		/// Node lists are built before the roads because road building looks names up with
		/// getNodeByName; a name with no node puts null into the road.
		/// </summary>
		public void Initialize(System.Collections.IDictionary configurationDict){
			_destinations = new List<DestinationNode>();
			foreach(IDictionary node in configurationDict.GetOrNull<IList>("destinations-nodes")){
				var destNode = new DestinationNode(node);
				_destinations.Add(destNode);
			}

			_crossroads = new List<CrossroadNode>();
			foreach(IDictionary node in configurationDict.GetOrNull<IList>("crossroads-nodes")){
				var crossNode = new CrossroadNode(node);
				_crossroads.Add(crossNode);
			}

			_insideNodes = new List<InsideNode>();
			foreach(IDictionary node in configurationDict.GetOrNull<IList>("insides-nodes")){
				var insideNode = new InsideNode(node);
				_insideNodes.Add(insideNode);
			}

			// for easy getting
			_allNodes = new List<Node>();
			foreach(var node in _destinations)
				_allNodes.Add(node);
			foreach(var node in _crossroads)
				_allNodes.Add(node);
			foreach(var node in _insideNodes)
				_allNodes.Add(node);

			_roads = new List<Road>();
			// Unlike the logic graph, a road keeps every node including both endpoints, so
			// nodeList starts with A and ends with B.
			foreach(IList road in configurationDict.GetOrNull<IList>("roads")){
				Road r;
				r.A = getNodeByName((string)road[0]);
				r.B = getNodeByName((string)road[road.Count - 1]);
				r.nodeList = new List<Node>();
				foreach(string name in road){
					r.nodeList.Add(getNodeByName(name));
				}
				_roads.Add(r);
			}

			// Starts idle with no active road.
			_actualRoad = new List<Node>();
		}
		public void Initialize(System.Collections.IDictionary configurationDict, IList allDestinationsCoulissesNames){
			this.Initialize(configurationDict);
			// Clears the prefixes of every destination before picking names, so no destination
			// keeps a prefix left over from the configuration.
			_allDestinationsCoulissesNames = allDestinationsCoulissesNames;
			foreach(var node in _destinations){
				node.nameCoulisse = null;
				node.namePrefixCoulisse = null;
			}
			this.ToPick7Names();
		}

		/// <summary>
		/// Resets destination names and picks a new seven; dummy coulisses placed on nodes are left
		/// as they are.
		/// </summary>
		public void ReInitialize(){
			// niszczenie nazwy w nodach destination
			foreach(var node in _destinations){
				node.nameCoulisse = null;
				node.namePrefixCoulisse = null;
			}
			this.ToPick7Names();
		}

		/// <summary>
		/// Lists each distinct prefix once per node kind; unassigned nodes add a single null entry.
		/// </summary>
		public IDictionary GetDestinationsCrossroadsDict(){
			var coulissesNamesDict = new Dictionary<string, List<string>>();
			coulissesNamesDict["destinations-coulisses"] = new List<string>();
			foreach(DestinationNode destinationNode in _destinations){
				if(!coulissesNamesDict["destinations-coulisses"].Contains(destinationNode.namePrefixCoulisse))
					coulissesNamesDict["destinations-coulisses"].Add(destinationNode.namePrefixCoulisse);
			}
			coulissesNamesDict["crossroads-coulisses"] = new List<string>();
			foreach(CrossroadNode crossroadNode in _crossroads){
				if(!coulissesNamesDict["crossroads-coulisses"].Contains(crossroadNode.namePrefixCoulisse))
					coulissesNamesDict["crossroads-coulisses"].Add(crossroadNode.namePrefixCoulisse);
			}
			return coulissesNamesDict;
		}


		public struct Road{
			public Node A, B;
			public List<Node> nodeList;
		}
		List<Road> _roads;
		/// <summary>
		/// Returns a copy that starts at nodeA, reversed when the road is stored from B to A.
		/// Returns null if no road joins the pair. The loop does not stop at a match, so the last
		/// matching road wins.
		/// </summary>
		public List<Node> GetCopyRoadBetweenNodes(Node nodeA, Node nodeB){
			List<Node> nodes = null;
			foreach(var road in _roads){
				if(road.A == nodeA && road.B == nodeB){
					nodes = new List<Node>();
					foreach(var node in road.nodeList)
						nodes.Add(node);
				}
				if(road.B == nodeA && road.A == nodeB){
					nodes = new List<Node>();
					foreach(var node in road.nodeList)
						nodes.Add(node);
					nodes.Reverse();
				}
			}
			return nodes;
		}

		/// <summary>
		/// Joins the roads between consecutive names, dropping each piece's end node so the shared
		/// joints appear once, then adds the final node. Route [D1,C1,D2] with roads D1-i1-C1 and
		/// C1-i2-D2 gives [D1,i1,C1,i2,D2]. Pairs with no road add nothing.
		/// </summary>
		public List<Node> GetAllNodesOnListOfCrossDests(List<string> routeOfNodes){
			var nodes = new List<Node>();
			List<Node> someNodes;
			Node nodeA = null, nodeB=null;
			for(int i = 1 ; i < routeOfNodes.Count ; ++i){
				nodeA = getNodeByName(routeOfNodes[i - 1]);
				nodeB = getNodeByName(routeOfNodes[i]);
				someNodes = GetCopyRoadBetweenNodes(nodeA, nodeB);
				if(someNodes != null){
					someNodes.Remove(nodeB);
					nodes.AddRange(someNodes);
				}
			}
			// adding LAST node
			nodes.Add(nodeB);
			return nodes;
		}

		/// <summary>
		/// Matches only a road stored from start to end, and places a copy of the scene object
		/// "hotspot" at each node, with z left at 0.
		/// </summary>
		public void PrintRoad(string startNodeName, string endNodeName){
			var nodeA = getNodeByName(startNodeName);
			var nodeB = getNodeByName(endNodeName);
			var pathNodes = new List<Node>();
			foreach(Road road in _roads)
				if(road.A.Equals(nodeA) & road.B.Equals(nodeB)){
					pathNodes = road.nodeList;
					break;
				}

			var hotspot = GameObject.Find("hotspot");
			foreach(var node in pathNodes){
				var ins = GameObject.Instantiate(hotspot);
				Vector3 v =new Vector3();
				v.x = node.x;
				v.y = node.y;
				ins.transform.position = v;
			}
		}

		#region MOLEHILL
		/// <summary>
		/// Only inside nodes with a mole hill are checked, by 2D distance to their middleRouteXY;
		/// the nearest is returned only if it is closer than 0.5 units.
		/// </summary>
		public InsideNode GetNearestNodeWithMoleHill(Vector3 position){
			float minDistance = 10000;
			InsideNode minNode = null;
			foreach(InsideNode node in _insideNodes){
				if(node.moleHill){
					var distance = Vector2.Distance(node.middleRouteXY, new Vector2(position.x, position.y));
					if(distance < minDistance){
						minDistance = distance;
						minNode = node;
					}
				}
			}
			if(minDistance < 0.5f)
				return minNode;
			return null;
		}

		/// <summary>
		/// Buries the object first, then clears the reference, so later mole-hill checks see the
		/// node as free.
		/// </summary>
		public void DestroyAllMoleHills(){
			foreach(InsideNode node in InsideNodes){
				if(node.moleHill != null){
					node.moleHill.ToBury();
					node.moleHill = null;
				}
			}
		}

		#endregion


		#region GETPARAMS
		/// <summary>
		/// Puts the walker on the named node: the actual, last-visited and last-stopped names all
		/// become this node. Only its X and Y are returned.
		/// </summary>
		public IDictionary GetThomasSettingsForNode(string nodeName){
			_actualNodeName = nodeName;
			_lastVisitedCrossDestNode = nodeName;
			_lastStoppedOnNode = nodeName;
			var ret = new Dictionary<string, object>();

			var node = getNodeByName(nodeName);
			ret["X"] = node.x;
			ret["Y"] = node.y;

			return ret;
		}

		/// <summary>
		/// Searches destinations, then crossroads; inside nodes and unknown names give null.
		/// </summary>
		public string GetPrefixCoulisseName(string NodeName){
			foreach(var node in _destinations)
				if(node.name.Equals(NodeName))
					return node.namePrefixCoulisse;
			foreach(var node in _crossroads)
				if(node.name.Equals(NodeName))
					return node.namePrefixCoulisse;
			return null;
		}

		/// <summary>
		/// Nodes to symbols.
		/// </summary>
		/// <returns>The symbols.</returns>
		/// <param name="nodes">Node names.</param>
		public List<string> NodesToSymbols(List<string> nodes){
			var ret = new List<string>();
			foreach(var nodeName in nodes)
				ret.Add(this.GetPrefixCoulisseName(nodeName));
			return ret;
		}

		/// <summary>
		/// Nodes without a prefix, and destinations whose dummy coulisse is still draggable, get a
		/// new name from _unusedPickedNames; all others keep their prefix. The drawn name goes only
		/// into the returned list, and the node's fields are left unchanged.
		/// </summary>
		public List<string> NodesToSymbolsAndSetRandomDest(List<string> nodesNames){
			var resultList = new List<string>();
			foreach(var nodeName in nodesNames){
				// zwykły wezeł, bez coulisse
				string prefixSymbol;
				prefixSymbol = this.GetPrefixCoulisseName(nodeName);
				var node = this.getNodeByName(nodeName);
				if(prefixSymbol == null){
					// jest to zwykły węzeł
					prefixSymbol = _unusedPickedNames.PopRandom();
				}else if(node is DestinationNode && (node as DestinationNode).DummyCoulisse != null && (node as DestinationNode).DummyCoulisse.Dragable){
					prefixSymbol = _unusedPickedNames.PopRandom();
				}
				resultList.Add(prefixSymbol);
			}
			return resultList;
		}


		/// <summary>
		/// Vector2.Angle gives an unsigned 0–180 angle; a positive z in the cross product means a
		/// counter-clockwise turn, which is mapped to 360 minus the angle. The result is a
		/// clockwise heading: up to (1,0) gives 90, and up to (-1,0) gives cross z = 1, so 270.
		/// </summary>
		float _GetDirection(Vector2 fromVector2, Vector2 toVector2){
			var angle = Vector2.Angle(fromVector2, toVector2);		
			var cross = Vector3.Cross(fromVector2, toVector2);
			if(cross.z > 0)
				angle = 360 - angle;
			return angle;
		}


		public List<string> GetAllDestinationsCoulissesNames(){
			var ret = new List<string>();
			foreach(DestinationNode node in _destinations){
				ret.Add(node.namePrefixCoulisse);
			}
			return ret;
		}

		public List<string> GetAllNodesWithPrefixName(string prefixName){
			var ret = new List<string>();
			foreach(var node in _destinations){
				if(node.namePrefixCoulisse == prefixName)
					ret.Add(node.name);
			}
			foreach(var node in _crossroads){
				if(node.namePrefixCoulisse == prefixName)
					ret.Add(node.name);
			}
			return ret;
		}

		/// <summary>
		/// dist runs from 0 to 1 along the segment. The first half moves from A's middleRouteXY to
		/// the midpoint of the two nodes' XY, and the second half from that midpoint to B's
		/// middleRouteXY. At dist 0.25 the point is halfway between A's route point and the
		/// midpoint. Later blocks can overwrite keys set by earlier ones.
		/// </summary>
		public IDictionary GetCoordsBetweenNodes(Node nodeA, Node nodeB, float dist){
			IDictionary bridgeSettings = new Dictionary<string, object>();
			var middleXY = nodeA.XY + (nodeB.XY - nodeA.XY) / 2;
			var newXY = new Vector2();
			if(dist <= 0.5f)
				newXY = nodeA.middleRouteXY + (middleXY - nodeA.middleRouteXY) * dist * 2;
			else
				newXY = middleXY + (nodeB.middleRouteXY - middleXY) * ((dist - 0.5f) * 2);

			// True when the segment is more horizontal than vertical; footbridge shifts then act
			// on y, and otherwise on x.
			var isDomination = Math.Abs(nodeA.x - nodeB.x) > Math.Abs(nodeA.y - nodeB.y);

			// dodatki za footbridge
			if(isDomination){
				if(nodeB.GetFootBridgeName != null){
					if(dist >= 0.5f){
						bridgeSettings["TmpHotSpotY"] = newXY.y;
						// At dist 0.75 the lift is 0.375 - 0.22 = 0.155.
						newXY.y = newXY.y + dist / 2 - 0.22f;
					}
				}
				if(nodeA.GetFootBridgeName != null){
					if(dist < 0.5f){
						bridgeSettings["TmpHotSpotY"] = newXY.y;
						// The lift is 0.25 at dist 0 and shrinks toward 0 as dist nears 0.5.
						newXY.y = newXY.y + (0.25f - dist * dist);
					}
				}
			}else{
				if(nodeB.GetFootBridgeName != null){
					if(dist >= 0.5f){
						newXY.x = newXY.x - (dist/1.3f - 0.4f);
					}
				}
				if(nodeA.GetFootBridgeName != null){
					if(dist < 0.5f){
						newXY.x = newXY.x - (0.7f - dist) / 2.2f;
					}
				}
			}

			if(isDomination && (nodeA.GetBridgeType != BridgeTypeE.None | nodeB.GetBridgeType != BridgeTypeE.None)){
				// PRZESUNIĘCIA ZATECZEK

				if(nodeB.GetBridgeType == BridgeTypeE.Horizontal && dist >= 0.5f){
					// At dist 0.5, dd = 0.55 and the lift is (0.5 - 0.3025) * 0.46 ≈ 0.091; at
					// dist 1, dd = -0.35 and the lift ≈ 0.404.
					float dd = (0.1f + (1.45f - dist*2));
					var x = (dist - dd*dd) * 0.46f;
					newXY.y = newXY.y + x;
				}
				if(nodeA.GetBridgeType == BridgeTypeE.Horizontal && dist <= 0.5f){
					// Mirrors dist about 0.5 (0.2 becomes 0.8) so the B-side curve can be reused;
					// every later check in this block sees the mirrored value.
					dist = 0.5f - dist;
					dist += 0.5f;
					float dd = (0.1f + (1.45f - dist*2));
					var x = (dist - dd*dd) * 0.46f;
					newXY.y = newXY.y + x;
				}

				if(nodeA.GetBridgeType == BridgeTypeE.Horizontal | nodeB.GetBridgeType == BridgeTypeE.Horizontal){
					// Replaces any footbridge TmpHotSpotY set above.
					bridgeSettings["TmpHotSpotY"] = middleXY.y - 0.19f;
				}
				if(nodeB.GetBridgeType == BridgeTypeE.Vertical && dist >= 0.5f){
					float delta = (dist-0.5f) * (dist+0.1f);
					newXY.y = newXY.y - delta;
					// Scale falls from 0.95 at dist 0.5 to 0.4 at dist 1.
					bridgeSettings["Scale"] = (1.5f - dist*1.1f);
					if(dist < 0.68f && nodeB.x < nodeA.x)
						bridgeSettings["TmpHotSpotY"] = middleXY.y - 0.7f;
				}
				if(nodeA.GetBridgeType == BridgeTypeE.Vertical && dist <= 0.5f){
					float delta = (0.5f - dist) * 0.8f;
					newXY.y = newXY.y - delta;
					// Scale grows from 0.5 at dist 0 to 1.0 at dist 0.5.
					bridgeSettings["Scale"] = (0.5f + dist);
					if(dist > 0.2f && nodeB.x > nodeA.x)
						bridgeSettings["TmpHotSpotY"] = middleXY.y - 0.7f;
				}
				if(nodeA.GetBridgeType == BridgeTypeE.Vertical && (dist >= 0.5f &&dist < 0.75f) && nodeB.x > nodeA.x)
					bridgeSettings["TmpHotSpotY"] = middleXY.y - 0.7f;
			}else if(nodeA.GetBridgeType !=  BridgeTypeE.None | nodeB.GetBridgeType != BridgeTypeE.None){
				// wariant, nie jest dominacja ale node jest jakimś typem branch
				// PRZESUNIĘCIA ZATECZEK

				// dla pionowych
				if(nodeA.y < nodeB.y){
					// jest wjazd
					if(nodeB.GetBridgeType == BridgeTypeE.Vertical && dist >= 0.5f){
						// Taken when the segment goes toward higher y.
						float delta = (dist-0.5f) * 0.6f;
						newXY.x = newXY.x - delta;
						bridgeSettings["TmpHotSpotY"] = nodeB.y - 0.7f;
					}
					if(nodeA.GetBridgeType == BridgeTypeE.Vertical && dist <= 0.5f){
						var u = (dist - 0.65f) * 1.25f;
						// At dist 0, u = -0.8125, so delta = 0.5 * (1.2 - 0.66) ≈ 0.27.
						float delta = (0.5f - dist) * (1.2f - u*u);
						newXY.x = newXY.x - delta;
						bridgeSettings["TmpHotSpotY"] = nodeA.y - 0.7f;
					}
				}else{
					// jest zjazd
					if(nodeB.GetBridgeType == BridgeTypeE.Vertical && dist >= 0.5f){
						// Here, or else in the branch below, dist is mirrored to 1 - dist for the
						// downhill case. Later checks in this block see the changed value.
						dist = (1 - dist);
						var u = (dist - 0.65f) * 1.25f;
						float delta = (0.5f - dist) * (1.2f - u*u);
						newXY.x = newXY.x - delta;
						bridgeSettings["TmpHotSpotY"] = nodeB.y - 0.7f;
					}
					else if(nodeA.GetBridgeType == BridgeTypeE.Vertical && dist <= 0.5f){
						dist = (1 - dist);
						float delta = (dist - 0.5f) *  0.6f;
						newXY.x = newXY.x - delta;
						bridgeSettings["TmpHotSpotY"] = nodeA.y - 0.7f;
					}
				}
				// dist may already be mirrored above. Scale is 0.9 at 0.5 and 0.45 at 1.
				if(nodeB.GetBridgeType == BridgeTypeE.None && dist >= 0.5f){
					bridgeSettings["Scale"] = (1.5f - dist) * 0.9f;
						if(dist > 0.65f && nodeA.y < nodeB.y)
							bridgeSettings["TmpHotSpotY"] = nodeB.y - 0.15f;
				}
				if(nodeA.GetBridgeType == BridgeTypeE.None && dist <= 0.5f){
					// Scale is 0.55 at dist 0 and 1.0 at 0.5.
					bridgeSettings["Scale"] = (1f - (0.5f - dist) * 0.9f);
						if(dist < 0.33f && nodeA.y > nodeB.y)
							bridgeSettings["TmpHotSpotY"] = nodeA.y - 0.15f;
				}
			}
			// X and Y are always set; Scale and TmpHotSpotY appear only when a branch above sets
			// them.
			bridgeSettings["X"] = newXY.x;
			bridgeSettings["Y"] = newXY.y;


			return bridgeSettings;
		}

		/// <summary>
		/// Does nothing while a road is active. Otherwise it copies the road joining the two nodes,
		/// reversing it when the road is stored the other way round, so the road starts at the
		/// start node. If no road matches, the list stays empty.
		/// </summary>
		public void _SetActualRoadIfNotExist(string startNodeName, string endNodeName){
			if(_actualRoad.Count != 0) return ;
			var nodeA = getNodeByName(startNodeName);
			var nodeB = getNodeByName(endNodeName);
			foreach(var road in _roads){
				if(road.A.Equals(nodeA) & road.B.Equals(nodeB)){
					foreach(var node in road.nodeList)
						_actualRoad.Add(node);
					return;
				}else if(road.A.Equals(nodeB) & road.B.Equals(nodeA)){
					foreach(var node in road.nodeList)
						_actualRoad.Add(node);
					_actualRoad.Reverse();
					return;
				}
			}

			_actualRoad.Clear();

		}
		/// <summary>
		/// timeTick counts from 0 at the road's start. For a five-node road, tick 48 gives index 4,
		/// the last node, so the walk finishes and the road is cleared. Tick 30 gives index 2 at
		/// fraction 0.5 toward node 3. Ticks beyond (Count - 1) * INTERVAL would index past the
		/// road.
		/// </summary>
		public IDictionary GetSettingsForWalk(string endNodeName, int timeTick, bool backwards){
			_actualTimeTick = timeTick;
			_SetActualRoadIfNotExist(this.LastStoppedOnNode, endNodeName);

			// settings
			IDictionary returnSettings = new Dictionary<string, object>();
			var timeTickMod = timeTick % CCRepreEngine.INTERVAL;
			int indexNode = timeTick / CCRepreEngine.INTERVAL;
			// czy koniec podróży, czyli indexNode == ostatni node w drodze aktualnej
			if(indexNode == _actualRoad.Count - 1){
				// koniec
				returnSettings["Finish"] = true;
				returnSettings["X"] = _actualRoad[indexNode].x;
				returnSettings["Y"] = _actualRoad[indexNode].y;
				returnSettings["StartNodeName"] = endNodeName;
				_actualNodeName = endNodeName;
				_actualRoad.Clear(); // czyścimy aktualną drogę
				_lastVisitedCrossDestNode = endNodeName;
				_lastStoppedOnNode = endNodeName;
				return returnSettings;
			}
			// normal settings
			Node nodeTmp, nextNodeTmp = _actualRoad[indexNode + 1];
			nodeTmp = _actualRoad[indexNode];


			// checking direction
			if(timeTickMod == 0){
				// The actual node and the direction change only on ticks that land exactly on a
				// node.
				_actualNodeName = nodeTmp.name;
				var heading = _GetDirection(Vector2.up, nextNodeTmp.XY - nodeTmp.XY);

				// Heading bands: 315–55 is forward, 55–125 right, 125–230 back, 230–315 left;
				// backwards swaps each band for its opposite.
				if(heading < 55 | heading >= 315)
					returnSettings["Direction"] = (backwards == false) ? Directions.Forward : Directions.Backward;
				else if(heading < 125)
					returnSettings["Direction"] = (backwards == false) ? Directions.Right : Directions.Left;
				else if(heading < 230)
					returnSettings["Direction"] = (backwards == false) ? Directions.Backward : Directions.Forward;
				else if(heading < 315)
					returnSettings["Direction"] = (backwards == false) ? Directions.Left : Directions.Right; 
			}


			// The fraction of the segment covered, e.g. mod 3 gives 0.25.
			var dist = (timeTickMod == 0) ? 0 : timeTickMod / (float)CCRepreEngine.INTERVAL;
			var bridgeSettings = GetCoordsBetweenNodes(nodeTmp, nextNodeTmp, dist);
			returnSettings["X"] = bridgeSettings["X"];
			returnSettings["Y"] = bridgeSettings["Y"];
			// Scale and TmpHotSpotY are copied only when present, so callers must check for them.
			if(bridgeSettings.Contains("Scale"))
				returnSettings["Scale"] = bridgeSettings["Scale"];
			if(bridgeSettings.Contains("TmpHotSpotY"))
				returnSettings["TmpHotSpotY"] = bridgeSettings["TmpHotSpotY"];

			return returnSettings;
		}

		/// <summary>
		/// Reverses the active road so the walker turns back, and returns the tick to resume from,
		/// mirrored onto the reversed road as (Count - 1) * INTERVAL - tick. With five nodes and
		/// tick 30 this gives 18, which is index 1.5 on the new road against 2.5 on the old. Mole
		/// hills on nodes from index 2 on, ahead in the new direction, are buried. The road stays
		/// active, so _SetActualRoadIfNotExist keeps it.
		/// </summary>
		public int StartThomasWalkFromMoleHill(){
			// odwrócenie drogi i wybranie właściwego portu
			_actualRoad.Reverse();
			_lastStoppedOnNode = _actualRoad[0].name;
			var nextTimeTick = (_actualRoad.Count)*CCRepreEngine.INTERVAL;
			var distance = nextTimeTick - _actualTimeTick - CCRepreEngine.INTERVAL;
			var buryFromIndex = (distance/CCRepreEngine.INTERVAL) + 1;
			for(int i = buryFromIndex; i < _actualRoad.Count; ++i){
				if(_actualRoad[i] is InsideNode && (_actualRoad[i] as InsideNode).moleHill != null){
					(_actualRoad[i] as InsideNode).moleHill.ToBury();
					(_actualRoad[i] as InsideNode).moleHill = null;
				}
			}
			return distance;
		}

		/// <summary>
		/// Only nodes of the requested type are compared, by 2D distance to middleRouteXY; on ties
		/// the earlier node in destination, crossroad, inside order wins. Returns default, which is
		/// null for node classes, when none is nearer than distance.
		/// </summary>
		public NodeType GetNearestNode<NodeType>(Vector3 position, float distance = 0.75f){
			float minDistance = 100;
			NodeType minNode = default(NodeType);
			foreach(Node node in _allNodes){
				if(node is NodeType){
					var distanceTmp = Vector2.Distance(node.middleRouteXY, new Vector2(position.x, position.y));
					if(distanceTmp < minDistance){
						minDistance = distanceTmp;
						minNode = ObjectExtension.Cast<NodeType>(node);
					}
				}
			}
			if(minDistance < distance)
				return minNode;
			return default(NodeType);
		}

		/// <summary>
		/// True only once the walker is more than 3 ticks into the segment and the next node is an
		/// inside node with a mole hill. With no next node, the null name finds no node and the
		/// result is false.
		/// </summary>
		public bool IsNextContainMoleHill(){
			var nextNode = getNodeByName(NextNodeName);
			if(nextNode is InsideNode && _actualTimeTick % CCRepreEngine.INTERVAL > 3){
				if((nextNode as InsideNode).moleHill != null){
					return true;
				}
			}
			return false;
		}

		public bool IsNextContainFootbridge(){
			var nextNode = getNodeByName(NextNodeName);
			// Matches only tick 5 of a segment, so the result is true at most once per segment.
			if(nextNode is InsideNode && _actualTimeTick % CCRepreEngine.INTERVAL == 5){
				if((nextNode as InsideNode).footBridgeName != null){
					return true;
				}
			}
			return false;
		}
		public bool IsNextGetoffFootbridge(){
			// Same tick-5 test as IsNextContainFootbridge, but for the node the walker is leaving.
			var actualNode = getNodeByName(this.ActualNodeName);
			if(actualNode is InsideNode && _actualTimeTick % CCRepreEngine.INTERVAL == 5){ 
				if((actualNode as InsideNode).footBridgeName != null){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears the owl flag that GetOwlPortPosition sets.
		/// </summary>
		public void SetFalseOwlInNodes(){
			foreach(var node in _insideNodes)
				node.owl = false;
		}

		public bool IsNextContainOwl(){
			var nextNode = getNodeByName(NextNodeName);
			if(nextNode is InsideNode){
			if((nextNode as InsideNode).owl){
				return true;
				}
			}
			return false;
		}
		public bool IsNodeContainMoleHill(string nodeName){
			var node = getNodeByName(nodeName);
			if (node is InsideNode && (node as InsideNode).moleHill != null) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Gives no owl position while any inside node on the active road has a mole hill.
		/// Otherwise it takes the owl-port inside node closest to the road's end, sets its owl flag
		/// (which IsNextContainOwl then reports), and returns its route point.
		/// </summary>
		public Vector2? GetOwlPortPosition(){
			foreach(var node in _actualRoad){
				if(node is InsideNode && (node as InsideNode).moleHill != null)
					return null;
			}

			Node nextNode;
			for(int i = _actualRoad.Count - 1 ; i >= 0 ; --i){
				nextNode = _actualRoad[i];
				if(nextNode is InsideNode && (nextNode as InsideNode).owlPort){
					(nextNode as InsideNode).owl = true;
					return nextNode.middleRouteXY;
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Linear search in destination, crossroad, inside order; returns null for unknown names,
		/// including null.
		/// </summary>
		public Node getNodeByName(string name){
			foreach(DestinationNode node in _destinations){
				if(node.name.Equals(name))
					return node;
			}
			foreach(CrossroadNode node in _crossroads){
				if(node.name.Equals(name))
					return node;
			}
			foreach(InsideNode node in _insideNodes){
				if(node.name.Equals(name))
					return node;
			}
			return null;
		}

	}
}
