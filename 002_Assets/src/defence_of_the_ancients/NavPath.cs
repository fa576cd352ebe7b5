/*
 * Turns the chain of triangle nodes found by the pathfinder into a list of waypoints. Nodes are
 * appended start-first through AddNode. PostProcess then pulls a straight line through the shared
 * edges and keeps only the corner points it must bend around, ending with the end point. The
 * indexer, Count, the enumerator and the travel distance all work on these waypoints rather than
 * the nodes, and the storage properties save and restore them through a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NavPath : IEnumerable, IStorable {
	protected List<NavNode> rawPath;
	protected int currentTarget;
	
	protected Vector3 startPoint, endPoint;
	protected List<Vector3> processedPath;

	public NavPath(Vector3 startPoint, Vector3 endPoint): this(startPoint, endPoint, false) {}

	/// <summary>
	/// With initializeWithStraitPath the waypoint list holds only the end point, so the path can be
	/// followed without running PostProcess.
	/// </summary>
	public NavPath(Vector3 startPoint, Vector3 endPoint, bool initializeWithStraitPath) {
		this.startPoint = startPoint;
		this.endPoint = endPoint;
		rawPath = new List<NavNode>();
		processedPath = new List<Vector3>();
		if (initializeWithStraitPath) {
			processedPath.Add(this.endPoint);
			currentTarget = 0;
		}
	}

	public Vector3 target {
		get {
			return endPoint;
		}
	}
	
	public Vector3 this[int index] {
		get {
			return processedPath[index];
		}
	}
	
	public int Count {
		get { return processedPath.Count; }
	}
	
	public NavPath AddNode(NavNode node) {
		rawPath.Add(node);
		return this;
	}
	
	/// <summary>
	/// Post process path to find smoother path from start to end.
	/// </summary>
	public void PostProcess() {
		// we want a smother path here
		processedPath = new List<Vector3>();
		if(rawPath.Count > 0) {
			// Head straight towards target if the path is only one cell.
			if(rawPath.Count == 1) {
				processedPath.Add(endPoint);
			// More than one cell.
			} else {
				// Edge i is the side shared by nodes i and i+1. The last entry is a zero-length
				// line at the end point, so aiming at its center means aiming at the target.
				Line[] edges = GetEdgesInPath(rawPath);
				Vector3 rayOrigin = startPoint;
				int startEdgePosition = 0;
				int currentEdgePosition = 1;
				int failedEdgeIndex = 0;
				while(currentEdgePosition < edges.Length) {
					// Extends the sight line to later edge centers while it still crosses every
					// edge from startEdgePosition up to the one being aimed at. Leaving with
					// currentEdgePosition equal to edges.Length means the end point is in direct
					// line, so only it is appended.
					while(currentEdgePosition < edges.Length && IntersectsEdges(rayOrigin, edges, startEdgePosition, currentEdgePosition, out failedEdgeIndex)) {
						// Repeat current iteration
						currentEdgePosition++;
					}
					if(currentEdgePosition < edges.Length) {
						Vector3 newRayOrigin = edges[currentEdgePosition].center;
						
						// Closest vertex magic
						float startDistance = (edges[currentEdgePosition].center - edges[failedEdgeIndex].start).sqrMagnitude;
						float endDistance = (edges[currentEdgePosition].center - edges[failedEdgeIndex].end).sqrMagnitude;
						if(startDistance < endDistance) {
							newRayOrigin = edges[failedEdgeIndex].start;
						} else {
							newRayOrigin = edges[failedEdgeIndex].end;
						}
						
						processedPath.Add(newRayOrigin);
						startEdgePosition = failedEdgeIndex + 1;
						currentEdgePosition = startEdgePosition + 1;
						rayOrigin = newRayOrigin;
					}
				}
				processedPath.Add(endPoint);
				
				// Remove middle points that lie on the line between their neighbours
				Vector3 prev, curr, next;
				int nodePosition = 1;
				Line testLine = new Line(Vector3.zero, Vector3.zero);
				while(nodePosition < processedPath.Count - 1) {
					prev = processedPath[nodePosition - 1];
					curr = processedPath[nodePosition];
					next = processedPath[nodePosition + 1];
					
					testLine.start = prev;
					testLine.end = next;
					
					// Drops an interior waypoint lying within 0.00001 units of the segment joining
					// its neighbours; the loop never touches the first and last waypoints.
					if(testLine.SqrDistance(curr) < 0.0000000001f) {
						processedPath.RemoveAt(nodePosition);
					} else {
						nodePosition++;
					}
				}
			}
			currentTarget = 0;
		} else {
			Debug.LogError("No nodes in path");	
		}
	}
	
	#region Path optimization helper functions
	/// <summary>
	/// Calculates the edges of the path. We don't want to walk into edge nodes.
	/// </summary>
	/// <returns>
	/// The edges in path.
	/// </returns>
	/// <param name='path'>
	/// Path.
	/// </param>
	private Line[] GetEdgesInPath(List<NavNode> path) {
		// For three nodes the result is {edge 0-1, edge 1-2, point line at endPoint}.
		Line[] retval = new Line[path.Count];
		for(int i = 0; i < path.Count - 1; i++) {
			NavNode current = path[i];
			NavNode next = path[i + 1];
			Line l;
			if(current.SharesEdge(next, out l)) {
				retval[i] = l;
			} else {
				retval[i] = new Line(Vector3.zero, Vector3.zero);
				Debug.LogError(string.Format("Nodes do not share edge.\n<{0}> <{1}>", current, next));
			}
		}
		retval[retval.Length - 1] = new Line(endPoint, endPoint);
		return retval;
	}
	
	private bool IntersectsEdges(Vector3 point, Line[] edges, int firstEdgeIndex, int targetEdgeIndex, out int failedEdgeIndex) {
		// Reports the first edge the line misses; it stays -1 when every edge is crossed.
		failedEdgeIndex = -1;
		
		Line testLine = new Line(point, edges[targetEdgeIndex].center);
		// All edges must intersect with testLine 
		for(int i = firstEdgeIndex; i < targetEdgeIndex; i++) {
			if(!Line.LineIntersects(testLine, edges[i])) {
				failedEdgeIndex = i;
				return false;
			}
		}
		return true;
	}
	#endregion

	public void Draw() {
		Draw(Color.black, true);
	}
	
	public void Draw(Color pathColor) {
		Draw(pathColor, true);
	}
	
	public void Draw(Color pathColor, bool simple) {
	}
	
	public override string ToString ()
	{		
		string retVal = "Raw path:\n";
		foreach(NavNode node in rawPath) {
			retVal += "\t" + node + "\n";
		}

		retVal += "\nProcessed path:\n";
		foreach(Vector3 vector in processedPath) {
			retVal += "\t" + vector + "\n";
		}

		retVal += "\nCurrent target:\n";
		if(currentTarget < processedPath.Count)
			retVal += "\t" + processedPath[currentTarget] + "\n";
	
		return retVal;
	}
	
	public float GetTravelDistance(Vector3 startPosition) {
		float travelDistance = 0;
		if (processedPath != null && processedPath.Count > 0) {
			//actual travelDistance calc
			travelDistance = (processedPath[0] - startPosition).magnitude;
			// Sums the leg from the given position to the first waypoint and each following leg:
			// from (0,0,0) via (3,0,4) to (3,0,10) this gives 5 + 6 = 11.
			for (int i = 1; i < processedPath.Count; i++) {
				travelDistance += (processedPath[i] - processedPath[i-1]).magnitude;
			}
		} else Debug.Log(string.Format("No processed path found"));
		return travelDistance;
	}
	
	public IEnumerator GetEnumerator () {
		return processedPath.GetEnumerator();
	}
	
	#region Storage
	public string storageID {
		get { return this.GetType().ToString();}
	}
	
	/// <summary>
	/// Flattens the waypoints under the keys "0" to "Count-1". The node list is not stored, so
	/// restoring sets only the waypoints, endpoints and current target.
	/// </summary>
	public Hashtable storageData {
		get {
			Hashtable data = new Hashtable();
			Debug.Log(currentTarget);
			data["currentTarget"] = currentTarget;
			data["startPoint"] = startPoint;
			data["endPoint"] = endPoint;
			data["Count"] = processedPath.Count;
			for(int i = 0; i < processedPath.Count; i++ ) {
				data[string.Empty + i] = processedPath[i];
			}
			return data;
		}
		set {
			currentTarget = (int) value["currentTarget"];
			startPoint = (Vector3) value["startPoint"];
			endPoint = (Vector3) value["endPoint"];
			processedPath = new List<Vector3>();
			int count = (int) value["Count"];
			for(int i = 0; i < count; i++) {
				processedPath.Add((Vector3) value[string.Empty + i]);
			}
		}
	}
	
	/// <summary>
	/// Supplies a Count of 0 as the default value.
	/// </summary>
	public Hashtable storageDataDefaults {
		get {
			Hashtable defaults = new Hashtable();
			defaults["Count"] = 0;
			
			return defaults;
		}
	}
	
	#endregion
}

/// <summary>
/// Nav path storage.
/// 
/// Storage class for the NavPath class.
/// </summary>
public class NavPath_Storage {
	
}
