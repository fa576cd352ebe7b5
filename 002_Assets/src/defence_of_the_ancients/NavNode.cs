using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Node for navigation near things
/// </summary>
public class NavNode : MeshNode {

	/// <summary>
	/// Parent node in the pathfinding algorithm
	/// </summary>
	public NavNode parent;
	
	/// <summary>
	/// The cost to get to this node.
	/// </summary>
	public float g;

	/// <summary>
	/// The estmated cost from this node to target.
	/// </summary>
	public float h;
	
	/// <summary>
	/// Sum of g and h to improve performance.
	/// </summary>
	/// <value>
	/// The f.
	/// </value>
	public float f { get { return g + h; } }

	/// <summary>
	/// Gets or sets the vertices.
	/// 
	/// Automatically converts all the y components to 0 to increase performance
	/// </summary>
	/// <value>
	/// The vertices.
	/// </value>
	public override Vector3[] vertices { 
		get { return _vertices; }
		set { 
			_vertices = value; 
			for(int i = 0; i < _vertices.Length; i++) _vertices[i].y = 0;
			CalcCenter();
		}
	}	
		
	#region Enumeration and data
	private static uint m_Round = 1;
	private uint m_InOpen = 0;
	private uint m_InClosed = 0;
	static int maxCount = 0;
	
	/// <summary>
	/// Open list of nodes
	/// </summary>
	public static List<NavNode> open;
	#endregion
	
	public NavNode() {
		g = 0;
		h = float.MaxValue;
		parent = null;
	}
	
	/// <summary>
	/// Given a vector4 of ground costs, calculates the cost for transveling through this node.
	/// </summary>
	/// <returns>
	/// The cost value.
	/// </returns>
	/// <param name='factor'>
	/// The cost to move through this node.
	/// </param>
	public float GetCostValue(Vector4 factor) {
		return 1 + Vector4.Dot(materialVector, factor);
	}
	
	public bool isInOpenList {
		get { 
			return m_InOpen == m_Round;
		}
	}
	
	public bool isInClosedList {
		get { 
			return m_InClosed == m_Round;
		}
	}
	
	/// <summary>
	/// Clears the global open and closed lists. Very important that this is called before a search.
	/// </summary>
	public static void ClearLists() {
		m_Round++;
		open = new List<NavNode>();
	}
	
	/// <summary>
	/// Gets the smallest open.
	/// </summary>
	/// <returns>
	/// The smallest open.
	/// </returns>
	public static NavNode GetSmallestOpen() {
		// performance unit
		if(open.Count > maxCount)
			maxCount = open.Count;
		
		NavNode smallest = open[0];
		foreach(NavNode node in open) {
			if(smallest.f > node.f)
				smallest = node;
		}
		
		open.Remove(smallest);
		smallest.m_InOpen = 0;
		
		return smallest;
	}
	
	/// <summary>
	/// Whether this node and the other have an edge in common, and which.
	/// </summary>
	public bool SharesEdge(NavNode other, out Line edge) {
		foreach(Line line in GetLines()) {
			foreach(Line otherLine in other.GetLines()) {
				if(line.Equals(otherLine)) {
					edge = line;
					return true;
				}
			}
		}
		edge = null;
		return false;
	}
	
	public void AddToOpenList() {
		m_InOpen = m_Round;
		open.Add(this);
	}
	
	public void AddToClosedList() {
		m_InClosed = m_Round;
	}
	
	/// <summary>
	/// Sets the parent and calculates G.
	/// </summary>
	/// <param name='p'>
	/// The parent node
	/// </param>
	public void SetParent(NavNode p, Vector4 costFactor) {
		parent = p;
		g = CalculateG(this, p, costFactor);
	}
	
	/// <summary>
	/// Sets the parent if think it is better to do so.
	/// </summary>
	/// <param name='p'>
	/// Proposed parent.
	/// </param>
	public void SetParentIfBetter(NavNode p, Vector4 costFactor) {
		float newG = CalculateG(this, p, costFactor);
		if(newG < g) {
			g = newG;
			parent = p;
		}
	}
	
	/// <summary>
	/// Calculate the cost of node.
	/// </summary>
	/// <param name='node'>
	/// The node we want to calculate movement cost for.
	/// </param>
	/// <param name='parent'>
	/// Parent of node.
	/// </param>
	public static float CalculateG(NavNode node, NavNode parent, Vector4 costFactor) {
		return parent.g + Vector3.Distance(parent.center, node.center) * node.GetCostValue(costFactor);
	}
	
	/// <summary>
	/// H calculated as the shortest distance from the target's center to a vertex of the node, scaled by the node's cost
	/// </summary>
	/// <param name='node'>
	/// Node that we want to calculate H for.
	/// </param>
	/// <param name='target'>
	/// Target. The node we are trying to reach.
	/// </param>
	public static float CalculateH(NavNode node, NavNode target, Vector4 costFactor) {
		Vector3 targetVector = target.center;
		return System.Math.Min(
					     	System.Math.Min(
						 		Vector3.Distance(targetVector, node.vertices[0]),
							 	Vector3.Distance(targetVector, node.vertices[1])),
					 		Vector3.Distance(targetVector, node.vertices[2])
					 	) * node.GetCostValue(costFactor);
	}
	
	/// <summary>
	/// Extracts the path from this node to its parent recursively.
	/// </summary>
	/// <returns>
	/// The path.
	/// </returns>
	/// <param name='startPoint'>
	/// Start point.
	/// </param>
	/// <param name='endPoint'>
	/// End point.
	/// </param>
	public NavPath ExtractPath(Vector3 startPoint, Vector3 endPoint) {
		NavPath path;
		if(parent == null) {
			path = new NavPath(startPoint, endPoint);
		} else {
			 path = parent.ExtractPath(startPoint, endPoint);
		}
		
		path.AddNode(this);
		return path;
	}
	#region navneighbors

	public bool IsPointInsideNeighbor(Vector3 point, ref NavNode node) {
		foreach (NavNode neighbor in vertexNeighbors) {
			if (neighbor.IsPointInside(point)) {
				node = neighbor;
				return true;
			}
		}
		return false;
	}

	#endregion
}
