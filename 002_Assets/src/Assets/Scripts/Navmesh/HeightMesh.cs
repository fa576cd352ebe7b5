/*
 * Builds a navigation graph of HeightNode triangles from the mesh of the attached MeshCollider and
 * answers position queries against it. Init converts mesh vertices to world space and tags each
 * triangle with a material vector taken from its submesh. It then links triangles that share an
 * edge, lets each node find its vertex neighbours, and keeps the unlinked edges as the mesh
 * border. GetNodeFromPosition and GetPointFromRay raycast against the same collider; a hit
 * triangle index maps straight into the node array, and a miss can fall back to the nearest border
 * edge. Init must run before any query or Draw, because nodes and edges start empty.
 */
using UnityEngine;
using System.Collections.Generic;

/** Uses a MeshCollider as source data to construct a HeightNode graph */
[RequireComponent (typeof(MeshCollider))]
public class HeightMesh : MonoBehaviour
{
	public Scene scene;
	private MeshCollider cachedCollider;

	protected HeightNode[] nodes = new HeightNode[0];

	/// <summary>
	/// Submesh i gets materialOrder[i % Length], so with these five entries submesh 6 reuses index
	/// 1, which is (0,1,0,0).
	/// </summary>
	public Color[]  materialOrder = new Color[] {new Color (1, 0, 0, 0), new Color (0, 1, 0, 0), new Color (0, 0, 1, 0), new Color (0, 0, 0, 1), new Color (1, 1, 1, 1)};

	/// <summary>
	/// Pairs a border line with the node it belongs to, for FindClosestEdge.
	/// </summary>
	protected struct MeshEdge
	{
		public Line edge;
		public HeightNode node;

        public MeshEdge(Line e, HeightNode n) { 
			edge = e; 
			node = n; }
	}

	protected MeshEdge[] edges = new MeshEdge[0];

	void Awake ()
	{
		// Makes the collider a trigger so it doesn't block physics bodies, while lookups here use
		// collider.Raycast on this collider alone.
		collider.isTrigger = true;
	}

    public HeightNode[] allNodes { get { return nodes; } }

	protected MeshCollider collider { get { if (cachedCollider == null) cachedCollider = GetComponent (typeof(MeshCollider)) as MeshCollider; return cachedCollider; } }

	/// <summary>
	/// Records which node first produced a Line and at which of its three edge slots, so the next
	/// triangle with that line can fill the slot.
	/// </summary>
	protected class MeshNodeIndexPair
	{
		public HeightNode node;
		public int index;

        public MeshNodeIndexPair(HeightNode node, int index) { this.node = node; this.index = index; }
	}

    [ContextMenu ("Recalculate")]
	public void Init ()
	{
		if (collider.sharedMesh != null) {
			Mesh mesh = collider.sharedMesh;
			
			// Keyed by the sum of a face's three vertices, so the key ignores vertex order:
			// (0,0,0),(1,0,0),(0,0,1) in any order gives (1,0,1).
			Dictionary <Vector3, Vector4> vectorColors = new Dictionary <Vector3, Vector4> ();
			
			Dictionary<Line,MeshNodeIndexPair> lineLookup = new Dictionary <Line, MeshNodeIndexPair> ();
			
			List <HeightNode> nodeList = new List<HeightNode> ();
			
			// Positions are fixed in world space when Init runs, so if the object moves later the
			// nodes keep their old positions until Init runs again.
			Vector3[] vertices = MultiTransform (mesh.vertices);
			 
			for (int i=0;i<mesh.subMeshCount;i++) {
				int[] tris = mesh.GetTriangles (i);
				Vector4 materialVector = materialOrder[i % materialOrder.Length];
				for (int j=0;j<tris.Length;j+=3) {
					Vector3[] vers = GetFace (tris, vertices, j);
					vectorColors [vers[0]+vers[1]+vers[2]] = materialVector;
				}
			}
			
			int[] triangles = mesh.triangles;
			
			// Node order follows mesh.triangles, so nodes[k] is triangle k; GetNodeFromPosition
			// relies on this when it indexes by hit.triangleIndex.
			for (int mi=0;mi<triangles.Length;mi+=3) {
				Vector3[] vers = GetFace (triangles,vertices,mi);
				Vector4 materialVector;
				// On a miss TryGetValue leaves materialVector at zero, and the node is still
				// created.
				if (!vectorColors.TryGetValue (vers[0]+vers[1]+vers[2],out materialVector)) { 
					Debug.LogError (string.Format ("Could not find triangle [{0}, {1}, {2}] in cost map. This is a SERIOUS error!",vers[0],vers[1],vers[2]));
				}
			
				HeightNode node = new HeightNode ();
				node.vertices = vers;
				node.materialVector = materialVector;
				
				nodeList.Add (node);
				
				int c = 0;
				
				// c is the edge slot in GetLines order, which is the same order used by
				// edgeNeighbors and by the border scan.
				foreach (Line ln in node.GetLines()) {
					// The lookup entry is kept after a match, so a third triangle on the same line
					// overwrites both links and logs.
					if (lineLookup.ContainsKey (ln)) {
						MeshNodeIndexPair p = lineLookup[ln];
						if (p.node.edgeNeighbors[p.index] != null) {
							Debug.Log (string.Format ("Multiple edgeNeighbors found for node {0}, edge: {1} in mesh: {2} on {3}",p.node,ln,mesh.name,gameObject.name));
						}
						p.node.edgeNeighbors[p.index] = node;
						if (node.edgeNeighbors[c] != null) {
							Debug.Log (string.Format ("Multiple edgeNeighbors found for node {0}, edge: {1} in mesh: {2} on {3}",node,ln,mesh.name,gameObject.name));
						}
						node.edgeNeighbors[c] = p.node;
					} else {
						lineLookup [ln] = new MeshNodeIndexPair (node, c);
					}
					c++;
				}
			}
			
			nodes = new HeightNode[nodeList.Count];
			nodeList.CopyTo (nodes, 0);
			
			foreach (HeightNode node in nodes) {
				// Runs only once the full array exists, because a node's neighbours may come later
				// in the list.
				node.FindVertexNeigbors (nodes);
			}
			
			List <MeshEdge> holeEdges = new List <MeshEdge> ();
			
			for (int i=0;i<nodes.Length;i++) {
				Line[] lines = nodes[i].GetLines ();
				
				for (int j=0;j<3;j++) {
					// An edge with no neighbour lies on the mesh border or beside a hole.
					if (nodes[i].edgeNeighbors[j] == null) {
						holeEdges.Add (new MeshEdge (lines[j], nodes[i]));
					}
				}
			}
			
			edges = new MeshEdge[holeEdges.Count];
			holeEdges.CopyTo (edges, 0);
		} else
			Debug.LogError ("No mesh in graph!", this);
	}

	protected Vector3[] MultiTransform (Vector3[] vectors)
	{
		Vector3[] outVectors = new Vector3[vectors.Length];
		for (int i=0;i<vectors.Length;i++) {
			outVectors[i] = transform.TransformPoint (vectors[i]);
		}
		return outVectors;
	}

	HeightNode FindClosestEdge (Vector3 point)
	{
		float closestSqrDistance = float.MaxValue;
		HeightNode node = null;
		
		foreach (MeshEdge e in edges) {
			float sqrDistance = e.edge.SqrDistance (point);
			if (sqrDistance < closestSqrDistance) {
				closestSqrDistance = sqrDistance;
				node = e.node;
			}
		}
		
		return node;
	}

    public HeightNode GetRandomNode()
    {
        // With int arguments Random.Range excludes the maximum and gives 0 to Length-1, so at
        // least one node is needed.
        return nodes[(int)Mathf.Round(Random.Range(0, nodes.Length))];
    }

    public Vector3 GetRandomPoint()
    {
        return GetRandomNode().RandomPoint();
    }

	public HeightNode GetNodeFromPosition (Vector3 position)
	{
        return GetNodeFromPosition(position, false);
	}

	public HeightNode GetNodeFromPosition (Vector3 position, bool canReturnNull)
	{
		// Starts the downward ray 1000 units above the point so a surface up to that height above
		// it is still hit.
		position.y += 1000;
		RaycastHit hit;
		
		if (collider.Raycast (new Ray (position, Vector3.down), out hit, Mathf.Infinity)) {
			if (hit.triangleIndex < nodes.Length)
				return nodes[hit.triangleIndex];
			else
				Debug.LogWarning (string.Format ("Hit.triangleIndex was higher than nodes.Length ({0} > {1})",hit.triangleIndex,nodes.Length));
		}
		
		if (canReturnNull) {
			return null;
		}
		
		// Removes the 1000-unit lift before the search; returns null when there are no border
		// edges.
		return FindClosestEdge (position - Vector3.up * 1000);
	}

	/** Returns true if the ray hit the mesh */
	public bool GetPointFromRay (Ray ray)
	{
        Vector3 trash;
        return GetPointFromRay(ray, true, out trash);
    }

    /** Returns true if the ray hit the mesh, otherwise Vector3.zero is put into the point */
    public bool GetPointFromRay(Ray ray, out Vector3 point)
    {
        return GetPointFromRay(ray, true, out point);
    }

    /** Returns true if the ray hit the mesh */
    public bool GetPointFromRay(Ray ray, bool canReturnZero, out Vector3 point)
    {
        // Set before the cast so that a miss leaves zero.
        point = Vector3.zero;

        RaycastHit hit;

        if (collider.Raycast(ray, out hit, Mathf.Infinity))
        {
            point = hit.point;
            return true;
        }

        if (canReturnZero)
        {
        }
        else
        {
            Debug.LogWarning("This code path hasn't been implemented");
        }

        return false;
    }

	protected Vector3[] GetFace (int[] triangles, Vector3[] vertices, int index)
	{
		Vector3[] v = new Vector3[3];
		v[0] = vertices[triangles[index]];
		v[1] = vertices[triangles[index+1]];
		v[2] = vertices[triangles[index+2]];
		return v;
	}
	
	public virtual void Draw (float triangleScale)
	{
        foreach (HeightNode node in nodes)
        {
            node.Draw(Utilities.VectorToColor(node.materialVector), triangleScale);
        }
	}
}
