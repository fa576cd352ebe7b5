using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles everything to do with navigation.
/// </summary>
public class NavMesh : MonoBehaviour {
	
	public Scene scene;
	
	private MeshCollider cachedCollider;
	
	/// <summary>
	/// Colors to be used as navmesh cost modifiers.
	/// 
	/// Each submesh of the collider mesh gets the color at its index (wrapping around),
	/// which is used as the material vector of its triangles.
	/// </summary>
	public Color[] materialOrder = new Color[]{ new Color(1,0,0,0), 
												new Color(0,1,0,0), 
												new Color(0,0,1,0),
												new Color(0,0,0,1),
												new Color(1,1,1,1) };
	
	// Variables for finding a path
	private Vector4 defaultCostFactor = new Vector4(1,1,1,1);
	
	/// <summary>
	/// The nodes that make up the mesh.
	/// </summary>
	protected NavNode[] nodes = new NavNode[0];
	
	/// <summary>
	/// All nodes in the mesh.
	/// </summary>
	public NavNode[] allNodes {
		get { return nodes; }
	}
	
	/// <summary>
	/// Outer edges of the mesh.
	/// </summary>
	protected MeshEdge[] edges = new MeshEdge[0];
		
	/// <summary>
	/// Collider for raycasting and finding navmesh dimensions.
	/// </summary>
	protected MeshCollider collider {
		get {
			if(cachedCollider == null) {
				cachedCollider = GetComponent(typeof(MeshCollider)) as MeshCollider;
			}
			return cachedCollider;
		}
	}
	
	private void Awake() {
		collider.isTrigger = true;
	}
	
	#region Pathfinding
	
	/// <summary>
	/// Determines whether a point is contained in the navigation mesh.
	/// </summary>
	/// <returns><c>true</c> if the specified point is outside the navigation mesh otherwise, <c>false</c>.</returns>
	/// <param name="point">Point.</param>
	public bool IsPointOutside(Vector3 point) {
		NavNode navNode = null;
		return IsPointOutside(point, ref navNode);
	}

	/// <summary>
	/// Determines whether a point is within the navigation mesh. This caches the calculated point for performance.
	/// </summary>
	/// <returns><c>true</c> if the specified point is outside the navigation mesh otherwise, <c>false</c>.</returns>
	/// <param name="point">Point.</param>
	/// <param name="navNode">Nav node cached from a previous (up to) call (null by default) which will be updated during the call before returning.</param>
	public bool IsPointOutside(Vector3 point, ref NavNode navNode) {
		// && binds tighter than ||, so the raycast lookup runs only when there is no cached node,
		// or the point is in neither the cached node nor a neighbor. The neighbor check may itself
		// replace navNode.
		if (navNode == null || !navNode.IsPointInside(point) && !navNode.IsPointInsideNeighbor(point, ref navNode)) navNode = GetNodeFromPosition(point, true);
		return navNode == null;
	}
	
	/// <summary>
	/// Finds the path from one Vector3 to another.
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
	public NavPath FindPath(Vector3 startPoint, Vector3 endPoint) {
		return FindPath(startPoint, endPoint, defaultCostFactor);
	}
	
	/// <summary>
	/// Finds the path from one Vector3 to another.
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
	public NavPath FindPath(Vector3 startPoint, Vector3 endPoint, Vector4 costFactor) {
		// Heights are flattened. Node lookup casts down from 1000 units above the point anyway.
		startPoint.y = 0;
		endPoint.y = 0;
		// Without canReturnNull, off-mesh points snap to the nearest border edge's node. So these
		// are null only when the mesh has no border edges.
		NavNode start = GetNodeFromPosition(startPoint);
		NavNode target = GetNodeFromPosition(endPoint);
		
		if(start == null || target == null)
			return null;

		// A* pathfinding			
		NavNode.ClearLists();
		
		start.parent = null;
		start.g = 0;
		start.h = 0;
		start.AddToOpenList();
			
		bool foundPath = false;
		while( NavNode.open.Count > 0 && !foundPath) {
			NavNode best = NavNode.GetSmallestOpen();
			foreach(NavNode neighbor in best.edgeNeighbors) {
				if (neighbor == null) continue;
				neighbor.h = NavNode.CalculateH(neighbor, target, costFactor);
				if(neighbor.isInOpenList) {
					// Calculate and set g in SetParentIfBetter
					neighbor.SetParentIfBetter(best, costFactor);
				} else if (!neighbor.isInClosedList){
					// Calculate and set g in SetParent
					neighbor.SetParent(best, costFactor);
					neighbor.AddToOpenList();
				}
			}
			best.AddToClosedList();
			// The search stops when the target is taken off the open list, not when it is first
			// discovered.
			if(best == target) foundPath = true;
		}

		if(foundPath) {
			NavPath path = target.ExtractPath(startPoint, endPoint);
			path.PostProcess();
			
			return path;
		} else {
			return null;
		}
	}
	
	#endregion
	
	#region Init
	
	[ContextMenu("Recalculate")]
	public void Init() {
		if(collider.sharedMesh != null) {
			Mesh mesh = collider.sharedMesh;
			
			// Make a list for storing cost factor lookups
			Dictionary<Vector3, Vector4> materialCosts = new Dictionary<Vector3, Vector4>();
			// make a list for storing node edge lookups
			Dictionary<Line, MeshNodeIndexPair> edgeLookup = new Dictionary<Line, MeshNodeIndexPair>();
			// List of all nodes.
			List<NavNode> nodeList = new List<NavNode>();
			

			// Everything below works in world space, so nodes match world-space raycast hits and
			// path points.
			Vector3[] vertices = MultiTransform(mesh.vertices);

			// Calculate material value for each triangle
			for(int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++) {
				int[] indices = mesh.GetTriangles(subMeshIndex);
				// Submesh colors wrap. With 5 colors, submesh 6 uses materialOrder[1].
				Vector4 materialVector = materialOrder[subMeshIndex % materialOrder.Length];
				
				// access vertices
				for(int i = 0; i < indices.Length; i+=3) {
					// Get face
					Vector3[] face = GetFace(indices, vertices, i);
					// A triangle is keyed by the sum of its three vertices. The key is independent
					// of vertex order, and the second loop rebuilds the same key. For example,
					// (0,0,0), (1,0,0) and (0,0,1) give (1,0,1).
					materialCosts[face[0] + face[1] + face[2]] = materialVector;
				}
			}
			
			// Recreate triangles
			int[] triangles = mesh.triangles;
			for(int i = 0; i < triangles.Length; i += 3) {
				// Get face
				Vector3[] vectors = GetFace(triangles, vertices, i);
				Vector4 materialValue;
				// On a miss, materialValue stays the zero vector.
				if(!materialCosts.TryGetValue(vectors[0]+vectors[1]+vectors[2], out materialValue)) {
					Debug.LogError(string.Format("Could not find triangle [{0}, {1}, {2}] in cost map. This is a SERIOUS error!", vectors[0], vectors[1], vectors[2]));
				}
				
				NavNode node = new NavNode();
				node.vertices = vectors;
				node.materialVector = materialValue;
				
				nodeList.Add(node);
				
				// Slot j of edgeNeighbors pairs with line j of GetLines(). The border-edge loop
				// below relies on the same order.
				int edgeNeighborIndex = 0;
				// Edge neighbors
				foreach( Line line in node.GetLines() ) {
					// The first triangle on a line registers it. The next one links both triangles
					// to each other. A third one overwrites the links and logs.
					if(edgeLookup.ContainsKey(line)) {
						MeshNodeIndexPair neighbor = edgeLookup[line];
						if(neighbor.node.edgeNeighbors[neighbor.index] != null)
							Debug.Log(string.Format("Multiple edgeNeighbors found for node {0}, edge: {1} in mesh: {2} on {3}", neighbor.node, line, mesh.name, this.gameObject.name));
						neighbor.node.edgeNeighbors[neighbor.index] = node;
						if(node.edgeNeighbors[edgeNeighborIndex] != null)
							Debug.Log(string.Format("Multiple edgeNeighbors found for node {0}, edge: {1} in mesh: {2} on {3}", node, line, mesh.name, this.gameObject.name));
						node.edgeNeighbors[edgeNeighborIndex] = neighbor.node;
					} else {
						edgeLookup[line] = new MeshNodeIndexPair(node, edgeNeighborIndex);
					}
					edgeNeighborIndex++;
				}
			}
			
			nodes = new NavNode[nodeList.Count];
			nodeList.CopyTo(nodes, 0);
			// Vertex neighbors are searched only after every node exists.
			foreach(NavNode node in nodes) {
				node.FindVertexNeigbors(nodes);
			}
			
			
			List<MeshEdge> edgeList = new List<MeshEdge>();
			for(int i = 0; i < nodes.Length; i++) {
				Line[] lines = nodes[i].GetLines();
				for(int j = 0; j < 3; j++) {
					// A side with no neighbor lies on the mesh border. These border edges are what
					// FindClosestEdge searches.
					if(nodes[i].edgeNeighbors[j] == null) {
						edgeList.Add(new MeshEdge(lines[j], nodes[i]));
					}
				}
			}
			
			edges = new MeshEdge[edgeList.Count];
			edgeList.CopyTo(edges, 0);
		} else {
			Debug.LogError("No mesh in graph!", this);
		}
	}
	
	protected class MeshNodeIndexPair {
		public NavNode node;
		public int index;

		public MeshNodeIndexPair(NavNode node, int index) {
			this.node = node;
			this.index = index;
		}
	}

	protected struct MeshEdge {
		public Line edge;
		public NavNode node;
		public MeshEdge(Line e, NavNode n) {
			edge = e; node = n;
		}
	}	
	
	/// <summary>
	/// Transform an array of Vector3 into world space.
	/// </summary>
	/// <returns>
	/// Transformed array.
	/// </returns>
	/// <param name='vectors'>
	/// Vectors.
	/// </param>
	protected Vector3[] MultiTransform(Vector3[] vectors) {
		Vector3[] retval = new Vector3[vectors.Length];
		for(int i = 0; i < vectors.Length; i++) {
			retval[i] = transform.TransformPoint(vectors[i]);
		}
		return retval;
	}
	#endregion
	
	#region Helper functions

	/// <summary>
	/// Finds the closest edge.
	/// </summary>
	/// <returns>
	/// The closest edge.
	/// </returns>
	/// <param name='point'>
	/// Point.
	/// </param>
	private NavNode FindClosestEdge(Vector3 point) {
		// Returns null when the mesh has no border edges.
		float bestScore = float.MaxValue;
		NavNode retVal = null;
		foreach(MeshEdge edge in edges) {
			float sqrDistance = edge.edge.SqrDistance(point);
			if(sqrDistance < bestScore) {
				bestScore = sqrDistance;
				retVal = edge.node;
			}
		}
		return retVal;
	}
	
	public NavNode GetRandomNode() {
		// The int overload of Random.Range excludes the maximum, so the index runs from 0 to
		// Length - 1. An empty nodes array fails here.
		return (nodes[(int) Mathf.Round( Random.Range(0, nodes.Length) )]);
	}
	
	public Vector3 GetRandomPoint() {
		return GetRandomNode().RandomPoint();
	}
	
	public NavNode GetNodeFromPosition(Vector3 position) {
		return GetNodeFromPosition(position, false);
	}

	public NavNode GetNodeFromPosition(Vector3 position, bool canReturnNull) {
		// The ray starts 1000 units above the point, so the mesh is only found below that height.
		// The fallback subtracts the 1000 again.
		position.y+=1000;
		RaycastHit hit = new RaycastHit();
		if(collider.Raycast(new Ray(position, Vector3.down), out hit, float.PositiveInfinity)) {
			if(hit.triangleIndex < nodes.Length) {
				return nodes[hit.triangleIndex];
			} else {
				Debug.LogWarning(string.Format("Hit.triangleIndex was higher than nodes.Length ({0} > {1})", hit.triangleIndex, nodes.Length));
			}
		}
		return canReturnNull ? null : FindClosestEdge(position - Vector3.up * 1000);
	}
	
	public bool GetPointFromRay(Ray ray) {
		Vector3 unusedVector3;
		return GetPointFromRay(ray, true, out unusedVector3);
	}
	public bool GetPointFromRay(Ray ray, out Vector3 point) {
		return GetPointFromRay(ray, true, out point);	
	}
	/// <summary>
	/// Gets the point from ray.
	/// </summary>
	/// <returns><c>true</c>, if the ray intersects the mesh, <c>false</c> otherwise.</returns>
	/// <param name="ray">Ray.</param>
	/// <param name="canReturnZero">If set to <c>false</c> a warning is logged when the ray misses the mesh.</param>
	/// <param name="point">Point.</param>
	public bool GetPointFromRay(Ray ray, bool canReturnZero, out Vector3 point) {
		point = Vector3.zero;
		RaycastHit hit = new RaycastHit();
		if( collider.Raycast(ray, out hit, float.PositiveInfinity) ) {
			point = hit.point;
			return true;
		}
		
		if(!canReturnZero) Debug.LogWarning("This code path hasn't been implemented");
		
		return false;
	} 
	
	protected Vector3[] GetFace(int[] triangles, Vector3[] vertices, int index) {
		Vector3[] retval = new Vector3[3];
		retval[0] = vertices[triangles[index]];
		retval[1] = vertices[triangles[index + 1]];
		retval[2] = vertices[triangles[index + 2]];
		return retval;
	}

	public virtual void Draw(float triangleScale) {
		foreach(NavNode node in nodes) {
			node.Draw(Utilities.VectorToColor(node.materialVector), triangleScale);
		}
	}

	#endregion
}
