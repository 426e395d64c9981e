/*
 * Records the object's position with a timestamp each time it moves more than pointAddDistance,
 * drops points older than lifeTime, and redraws the LineRenderer from the remaining points each
 * frame. points and pointTimes are parallel lists kept the same length. GetPoints hands out the
 * live points list that TrailCol and LineBox read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrailLine : MonoBehaviour
{
    public float pointAddDistance = 0.1f;
    private float lifeTime = 3.5f;
    private List<Vector3> points = new List<Vector3>();
    private List<float> pointTimes = new List<float>();
    public float lineThickness = 0.3f;
    private LineRenderer line;
    private void Start()
    {
        line = GetComponent<LineRenderer>();
        line.positionCount = 0;
    }
    private void Update()
    {
        AddPoint();
        UpdateTrail();
    }

    private void AddPoint()
    {
        if (points.Count == 0 || Vector3.Distance(points[points.Count - 1], transform.position) > (pointAddDistance))
        {
            points.Add(transform.position);
            pointTimes.Add(Time.time);
            line.positionCount = points.Count;
            line.SetPosition(points.Count - 1, transform.position);
        }
    }

    private void UpdateTrail()
    {
        // 時間が経った古い点を削除
        float currentTime = Time.time;
        // Timestamps are appended in order, so expired points are always at the front. With the
        // default 3.5 s life, a point added at 10 s is removed once Time.time exceeds 13.5.
        while (pointTimes.Count > 0 && (currentTime - pointTimes[0] > lifeTime))
        {
            pointTimes.RemoveAt(0);
            points.RemoveAt(0);
        }
        line.positionCount = points.Count;

        for (int i = 0; i < points.Count; i++)
        {
            line.SetPosition(i, points[i]);
        }
    }
    public void ClearTrail()
    {
        // LineRenderer は削除しない
        Debug.Log("LINECLEAR");

        // トレイルポイントのリストをクリア
        points.Clear();
        pointTimes.Clear();

        // LineRenderer の位置をリセット
        line.positionCount = 0;
    }

    /// <summary>
    /// Always returns true. The yellow flash lasts 0.2 s before the previous colour is restored.
    /// </summary>
    public bool LineColor()
    {
        StartCoroutine(FlashLine(line, 0.2f)); // 線の色を変える
        return true;
    }

    IEnumerator FlashLine(LineRenderer lr, float duration)
    {
        Color original = lr.material.color;
        lr.material.color = Color.yellow;

        yield return new WaitForSeconds(duration);
        lr.material.color = original;

    }
    public List<Vector3> GetPoints() => points;

    public void LifeTimePlus(float reward)
    {
        // Capped at 7: 3.5 + 2 gives 5.5, and another 2 gives 7.
        lifeTime += reward;

        if(lifeTime > 7)
        {
            lifeTime = 7;
        }
    }
}
