/*
 * Adds per-vertex heights to the triangle node. Assigning vertices moves each y into verticeHeight
 * and flattens the triangle onto y = 0, so the inherited centre, barycentric and containment code
 * works in the x/z plane. GetHeight then rebuilds a surface y from those stored heights.
 */
using UnityEngine;

public class HeightNode : MeshNode
{
    protected float[] verticeHeight;

    public override Vector3[] vertices 
    { 
        get { 
        
            return _vertices; } 

        set { _vertices = value;
            // The stored array is the caller's own, so their y values are zeroed as well. The base
            // constructor's virtual call also lands here, which starts a node with three zero
            // heights.
            verticeHeight = new float[_vertices.Length];
            for (int i = 0; i < _vertices.Length; i++ )
            {
                verticeHeight[i] = _vertices[i].y;
                _vertices[i].y = 0;
            }
            CalcCenter();
        } 
    }

    public float GetHeight(Vector3 position)
    {
        Vector3 weights = PointToBaryCentric(position);
        return GetHeight(weights.x, weights.y, weights.z);
    }

    public float GetHeight(float verticeWeight1, float verticeWeight2, float verticeWeight3)
    {
        // Weights (0.5, 0.5, 0) with heights 2 and 4 give 3.
        return verticeHeight[0] * verticeWeight1 + verticeHeight[1] * verticeWeight2 + verticeHeight[2] * verticeWeight3;
    }

    /// <summary>
    /// FindVertexNeigbors must have filled vertexNeighbors with HeightNodes first. On false, node
    /// is left as it was.
    /// </summary>
    public bool IsPointInsideNeighbor(Vector3 point, ref HeightNode node)
    {
        foreach (HeightNode neighbor in vertexNeighbors)
        {
            if (neighbor.IsPointInside(point))
            {
                node = neighbor;
                return true;
            }
        }
        return false;
    }

    public override void Draw(Color c, float scale)
    {
        Vector3 p0 = Vector3.Lerp(center, vertices[0], scale);
        Vector3 p1 = Vector3.Lerp(center, vertices[1], scale);
        Vector3 p2 = Vector3.Lerp(center, vertices[2], scale);

        // The corners are scaled in the flat plane and then lifted back to their stored heights.
        p0.y = verticeHeight[0];
        p1.y = verticeHeight[1];
        p2.y = verticeHeight[2];

        Color previousColor = Gizmos.color;
        Gizmos.color = c;

        Gizmos.DrawLine(p0, p1);
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p0);

        Gizmos.color = previousColor;
    }
}
