/*
 * Represents a navigation mesh as a graph of triangle nodes. Edge neighbours are assigned from
 * outside, and FindVertexNeigbors grows from them the set of triangles touching this one at a
 * corner. Point queries convert positions into barycentric weights over x and z only. RandomPoint
 * and Draw also work from the three vertices.
 */
using UnityEngine;
using System.Collections.Generic;

/** A triangle node in a mesh graph */
public class MeshNode
{

    /** Holds all nodes this node is connected to by the vertices on the node */
    public MeshNode[] vertexNeighbors;

    public Vector3 center = Vector3.zero;

    protected Vector3[] _vertices = new Vector3[3];

    /** Holds which nodes are connected to which edges */
    public MeshNode[] edgeNeighbors = new MeshNode[3];

    public Vector4 materialVector = new Vector4(1, 1, 1, 1);

    public MeshNode()
    {
        edgeNeighbors = new MeshNode[3];
        vertices = new Vector3[3];
    }

    public virtual Vector3[] vertices { 
        
        get { return _vertices; } 
        
        set { _vertices = value; CalcCenter(); } 
    }

    protected void CalcCenter()
    {
        center = (vertices[0] + vertices[1] + vertices[2]) / 3.0F;
    }

    public Line[] GetLines()
    {
        return new Line[]  {new Line (vertices[0],vertices[1]), 
								new Line (vertices[1],vertices[2]),
								new Line (vertices[2],vertices[0])};
    }

    /// <summary>
    /// Breadth-first walk over edgeNeighbors, which must be filled beforehand. Only nodes sharing
    /// one or two vertices with this node are kept and expanded, so the search stays in the fan
    /// around this triangle's corners. closedList stops any node from being visited twice.
    /// </summary>
    public void FindVertexNeigbors(MeshNode[] nodes)
    {
        List<MeshNode> connections = new List<MeshNode>();
        List<MeshNode> openList = new List<MeshNode>();
        List<MeshNode> closedList = new List<MeshNode>();

        closedList.Add(this);
        foreach (MeshNode n in edgeNeighbors)
        {
            if (n != null)
                openList.Add(n);
        }

        while (openList.Count > 0)
        {
            if (openList[0].IsVertexNeighbor(this))
            {
                connections.Add(openList[0]);
                foreach (MeshNode n in openList[0].edgeNeighbors)
                {
                    if (n != null && !openList.Contains(n) && !closedList.Contains(n))
                        openList.Add(n);
                }
            }

            closedList.Add(openList[0]);
            openList.RemoveAt(0);

        }
        vertexNeighbors = new MeshNode[connections.Count];
        connections.CopyTo(vertexNeighbors);
    }

    /// <summary>
    /// Uses exact float equality, so vertices must be bit-identical to count. Three matches, which
    /// means the same triangle or this node itself, return false, as do zero matches.
    /// </summary>
    public bool IsVertexNeighbor(MeshNode other)
    {
        int shared = 0;
        foreach (Vector3 v1 in vertices)
        {
            foreach (Vector3 v2 in other.vertices)
            {
                if (v1.x == v2.x && v1.y == v2.y && v1.z == v2.z)
                    shared++;
            }
        }
        if (shared == 2 || shared == 1) return true;

        return false;
    }

    /// <summary>
    /// Uses x and z only and ignores y. For the triangle (0,0,0), (1,0,0), (0,0,1) and the point
    /// (0.25, 0, 0.25), it returns (0.5, 0.25, 0.25). If the triangle is collinear in x/z, both
    /// denominators are zero.
    /// </summary>
    public Vector3 PointToBaryCentric(Vector3 point)
    {
        float x1 = vertices[0].x - vertices[2].x;
        float x2 = vertices[1].x - vertices[2].x;
        float x3 = vertices[2].x - point.x;

        float z1 = vertices[0].z - vertices[2].z;
        float z2 = vertices[1].z - vertices[2].z;
        float z3 = vertices[2].z - point.z;

        float b1 = (x2*z3 - x3*z2) / (x1*z2 - x2*z1);
        float b2 = (x1*z3 - x3*z1) / (x2*z1 - x1*z2);
        float b3 = 1.0F - b1 - b2;

        return new Vector3(b1, b2, b3);
    }

    public Vector3 BaryCentricToPoint(Vector3 weights)
    {
        return BaryCentricToPoint(weights.x, weights.y, weights.z);
    }

    public Vector3 BaryCentricToPoint(float w1, float w2, float w3)
    {
        return vertices[0] * w1 + vertices[1] * w2 + vertices[2] * w3;
    }

    public bool IsPointInside(Vector3 point)
    {
        // Edges count as inside because the test is >= 0, so a point on a shared edge passes for
        // both triangles.
        Vector3 baryCentric = PointToBaryCentric(point);

        return baryCentric.x >= 0 && baryCentric.y >= 0 && baryCentric.z >= 0;
    }

    // http://mathworld.wolfram.com/TrianglePointPicking.html

    public Vector3 RandomPoint()
    {
        float r1 = Random.value;
        float r2 = Random.value;

        // Folds the unit square onto the triangle so points are spread evenly. For example, r1 =
        // 0.7 and r2 = 0.6 become 0.3 and 0.4, which leaves r3 = 0.3.
        if (r1 + r2 > 1)
        {
            r1 = 1 - r1;
            r2 = 1 - r2;
        }

        float r3 = 1 - r1 - r2;

        return vertices[0] * r1 + vertices[1] * r2 + vertices[2] * r3;
    }

    public override string ToString()
    {
        return string.Format("Vertices: {0}, {1}, {2}",vertices[0],vertices[1],vertices[2]);
    }

    public virtual void Draw(Color c)
    {
        Draw(c, 1.0F);
    }

    public virtual void Draw(Color c, float scale)
    {
        // With scale 1 the outline sits on the real edges, and smaller values shrink it toward
        // center.
        Vector3 p0 = Vector3.Lerp(center, vertices[0], scale);
        Vector3 p1 = Vector3.Lerp(center, vertices[1], scale);
        Vector3 p2 = Vector3.Lerp(center, vertices[2], scale);

        // Saves the previous gizmo colour and restores it afterwards, so callers keep their
        // colour.
        Color previousColor = Gizmos.color;
        Gizmos.color = c;

        Gizmos.DrawLine(p0, p1);
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p0);

        Gizmos.color = previousColor;
    }
}
