/*
 * Builds an undirected graph from configuration, with destination and crossroad names as vertices
 * and each road reduced to one edge between its first and last names. Neighbour lookup scans every
 * edge for every vertex, and GetAllRoutesAmong uses it to list simple routes lazily. Initialize
 * must run first, because it creates all the lists the other methods read.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Collections;
using UnityEngine;

namespace ColoredCrossroads {

	public class CCLogicEngine {

		List<string> _destinations;
		List<string> _crossroads;
		List<string> _inside_nodes;
		List<string> _allCrossDestNodes;
		List<Edge> _edges;

		public List<string> Destinations { get { return _destinations; } }

		public void Initialize(System.Collections.IDictionary configurationDict) {

			_destinations = new List<string>();
			// Each entry is expected to be a dictionary with a "name" string; destinations are
			// added before crossroads, and that order sets the neighbour order.
			foreach(var node in configurationDict.GetOrNull<IList>("destinations-nodes")){
				_destinations.Add(((System.Collections.IDictionary)node).GetOrThrow<string>("name"));
			}

			_crossroads = new List<string>();
			foreach(var node in configurationDict.GetOrNull<IList>("crossroads-nodes")){
				_crossroads.Add(((IDictionary)node).GetOrThrow<string>("name"));
			}

			_allCrossDestNodes = new List<string>();
			_allCrossDestNodes.AddRange(_destinations);
			_allCrossDestNodes.AddRange(_crossroads);

			_edges = new List<Edge>();
			// Only a road's endpoints become an edge: ["D1","i1","i2","C1"] gives the edge D1–C1,
			// and the inside names are not used here.
			foreach(IList road in configurationDict.GetOrNull<IList>("roads")){
				Edge e;
				e.A = (string)road[0];
				e.B = (string)road[road.Count - 1];
				_edges.Add(e);
			}
		}

		public void PrintAllNodes(){
			foreach(var node in _allCrossDestNodes){
				Debug.LogFormat("Dest. node: {0}", node);
			}
		}
		public void PrintAllEdges(){
			foreach(var edge in _edges){
				Debug.LogFormat("A: {0} - B: {1}", edge.A, edge.B);
			}
		}

		/// <summary>
		/// Checks each destination and crossroad against the whole edge list, so the cost is
		/// vertices times edges. Skipping the node itself means a road from a node to itself never
		/// makes it its own neighbour.
		/// </summary>
		public List<string> GetNeighbours(string nodeName){

			var neighbours = new List<string>();
			foreach(string node in _allCrossDestNodes){
				if(node == nodeName) continue;
				if(this.IsEdgeExists(nodeName, node)){
					neighbours.Add(node);
				}
			}

			return neighbours;
		}

		/// <summary>
		/// Each pending route needs its own list; if the list were shared, extending one branch
		/// would also change its siblings.
		/// </summary>
		List<string> GetCopyAndAdd(List<string> list, string s){
			var aList = new List<string>();
			foreach(var i in list)
				aList.Add(i);
			aList.Add(s);
			return aList;
		}


		public IEnumerable<List<string>> GetAllRoutesAmong(string startNodeName, string endNodeName){

			var todoNodes = new List<string>();
			var paths = new List<List<string>>();
			var path = new List<string>();

			todoNodes.Add(startNodeName);
			paths.Add(new List<string>{startNodeName});
			while(todoNodes.Count > 0){

				var node = todoNodes[todoNodes.Count - 1];
				todoNodes.RemoveAt(todoNodes.Count - 1);
				path = paths[paths.Count - 1];
				paths.RemoveAt(paths.Count - 1);

				foreach(string neighbour in GetNeighbours(node)){
					if(!path.Contains(neighbour)){
						if(neighbour == endNodeName){
							yield return GetCopyAndAdd(path, neighbour);
						}else{
							todoNodes.Add(neighbour);
							paths.Add(GetCopyAndAdd(path, neighbour));
						}
					}
				}

			}

		}


		/// <summary>
		/// Matches in either direction, so edge order in the configuration does not matter.
		/// </summary>
		public bool IsEdgeExists(string  StartNodeName, string EndNodeName){

			foreach(var edge in _edges){
				if(	edge.A == StartNodeName && edge.B == EndNodeName 
				   || edge.A == EndNodeName && edge.B == StartNodeName)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the first candidate in list order that shares an edge with the actual node, or
		/// null for an empty list or no match.
		/// </summary>
		public string GetEndNodeNameIfPathExists(string actualNodeName, List<string> nodesNames){
			foreach(string nodeName in nodesNames)
				if(IsEdgeExists(actualNodeName, nodeName))
					return nodeName;
			return null;
		}

		public bool IsDestinationNode(string nodeName){
			return _destinations.Contains(nodeName);
		}


		public struct Edge{
			public string A, B;
		}

	}
}
