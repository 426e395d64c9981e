/*
 * Copies the TrailLine's points into the edge collider each frame, and disables the collider while
 * fewer than two points exist.
 */
using UnityEngine;

public class TrailCol : MonoBehaviour
{
    public TrailLine trailLine;
    public EdgeCollider2D edge;

    void Update()
    {
        var points = trailLine.GetPoints();
        if (points.Count < 2)
        {
            edge.enabled = false;
            return;
        }

        edge.enabled = true;
        Vector2[] points2D = new Vector2[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            points2D[i] = new Vector2(points[i].x, points[i].y);
        }
        edge.points = points2D;
    }
}
