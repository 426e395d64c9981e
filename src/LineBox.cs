/*
 * Traces this object's path as spaced points and, when the newest segment crosses an older one,
 * treats the path as a closed loop: enemies inside it are destroyed and rewarded, and tracing
 * restarts from the current position. Each frame it also tests the player's trail against enemies
 * named "Enemy4(Clone)" and wipes that trail on contact. Killed enemies may drop gems, picked with
 * a guard against long runs of duplicates. The 19 ownership flags are saved to and loaded from
 * PlayerPrefs as a string of 0s and 1s.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Text;
using System;

public class LineBox : MonoBehaviour
{
    public GameObject explosionEffect; // 爆発エフェクトのPrefab

    public AudioClip explosionSound; // 爆発音

    public AudioClip closedSound; // クローズ音

    public GameObject sparkEffect;

    public AudioClip breakSound;

    public GameObject[] gemObject;
    private LineRenderer line;
    private AudioSource audioSource; // 効果音再生用

    /// <summary>
    /// Set when a crossing is found, then cleared again by ResetPolygon inside the same
    /// ClosePolygon call, so sampling resumes on the next frame.
    /// </summary>
    private bool polygonClosed = false;
    public EdgeCollider2D edgeCol;
    private TrailLine trailL;

    GameObject player;
    GameObject gameManager;
    GameManager manager;

    void Start()
    {
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
        trailL = GetComponent<TrailLine>();
        line = GetComponent<LineRenderer>();
        audioSource = GetComponent<AudioSource>();
        points.Add(transform.position);
        line.positionCount = 1;
        line.SetPosition(0, transform.position);
        edgeCol = gameObject.AddComponent<EdgeCollider2D>();
        edgeCol.isTrigger = true;

    }

    void Update()
    {
        // If no Player-tagged object exists, the trail check is skipped but path sampling still
        // continues.
        player = GameObject.FindGameObjectWithTag("Player");
        if(player != null) CheckTrailCollision();

        if (polygonClosed)
            return;

        Vector3 currentPos = transform.position;

        // 一定距離ごとにポイントを追加
        if (Vector3.Distance(points[points.Count - 1], currentPos) > pointAddDistance)
        {
            points.Add(currentPos);

            // Crossing tests start at four points, the first count where an older segment exists
            // that shares no point with the newest.
            if (points.Count > 3)
            {
                Vector3 newP1 = points[points.Count - 2];
                Vector3 newP2 = points[points.Count - 1];

                // Segments up to the one ending at index Count-3 are tested, which skips the
                // neighbour sharing point Count-2: with points 0..4 the newest segment 3-4 is
                // tested against 0-1 and 1-2 but not 2-3.
                for (int i = 0; i < points.Count - 3; i++) // 最新2本と比較しないように制限
                {
                    Vector3 oldP1 = points[i];
                    Vector3 oldP2 = points[i + 1];

                    if (DoLinesIntersect(oldP1, oldP2, newP1, newP2))
                    {
                        polygonClosed = true;
                        ClosePolygon();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The newest point is overwritten with the start point, not the crossing point, so the loop
    /// follows the whole traced path, including any lead-in before the crossing. LineColor always
    /// returns true, so the flash, the closing sound and the kill pass run on every close.
    /// </summary>
    void ClosePolygon()
    {
        // 最後を始点に固定して閉じる
        points[points.Count - 1] = points[0];

        // 現在のポリゴンのコピーを作成
        List<Vector3> currentPolygon = new List<Vector3>(points);

        // LineRenderer の描画はそのまま残す！
        if (trailL.LineColor())
        {
            audioSource.PlayOneShot(closedSound);
            KillEnemiesInside(currentPolygon);
        }

        // 次の図形を描くためにリセット
        ResetPolygon();
    }

    /// <summary>
    /// Every Enemy-tagged object needs a CircleCollider2D, because its bounds centre is the point
    /// tested. Gems drop only while Title3.modeSelect is false.
    /// </summary>
    void KillEnemiesInside(List<Vector3> polygon)
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies)
        {
            Vector2 enemyPos = enemy.GetComponent<CircleCollider2D>().bounds.center;

            if (IsPointInPolygon(enemyPos, polygon))
            {
                Debug.Log("Enemy killed: " + enemy.name);

                // 爆発エフェクトと音を再生
                if (explosionEffect != null)
                {
                    GameObject explosion = Instantiate(explosionEffect, enemyPos, Quaternion.identity);
                    Destroy(explosion, 0.5f);
                }

                if (!Title3.modeSelect)
                {
                    DropGem(enemy.transform.position);
                }

                manager.TimePlus();
                manager.EnemyKill();

                int level = GameManager.m_level;
                // Level 1 gives 2 + 5 = 7 experience, level 4 gives 8 + 10 = 18, and level 9 gives
                // 18 + 15 = 33.
                float exp = level * 2 + Mathf.Sqrt(level) * 5;

                manager.AddExp(exp);

                if (explosionSound != null)
                {
                    audioSource.PlayOneShot(explosionSound);
                }

                Destroy(enemy); // エネミーを消去
            }
        }
    }

    void ResetPolygon()
    {
        points.Clear();
        points.Add(transform.position);
        polygonClosed = false;
    }

    /// <summary>
    /// Solves |p1 + t(p2 - p1) - center|² = radius² for t and reports a hit if either root lies in
    /// [0,1]. Example: p1 (0,0), p2 (2,0), centre (1,0) and radius 0.5 give a = 4, b = -4, c = 0.75
    /// and roots 0.25 and 0.75, so the result is true. A segment lying wholly inside the circle has
    /// one root below 0 and one above 1, and returns false.
    /// </summary>
    bool LineIntersectsCircle(Vector2 p1, Vector2 p2, Vector2 center, float radius)
    {
        Vector2 d = p2 - p1;
        Vector2 f = p1 - center;
        float a = Vector2.Dot(d, d);
        float b = 2 * Vector2.Dot(f, d);
        float c = Vector2.Dot(f, f) - radius * radius;
        float discriminant = b * b - 4 * a * c;

        if (discriminant < 0) return false;

        discriminant = Mathf.Sqrt(discriminant);
        float t1 = (-b - discriminant) / (2 * a);
        float t2 = (-b + discriminant) / (2 * a);

        return (t1 >= 0 && t1 <= 1) || (t2 >= 0 && t2 <= 1);
    }

    /// <summary>
    /// Solves p1 + t(p2 - p1) = p3 + u(p4 - p3) in x and y. den is the cross product of the two
    /// directions, so parallel or collinear pairs count as not crossing, while touching endpoints
    /// do count. Example: (0,0)-(2,2) and (0,2)-(2,0) give den -8, t 0.5 and u 0.5.
    /// </summary>
    bool DoLinesIntersect(Vector3 l1p1, Vector3 l1p2, Vector3 l2p1, Vector3 l2p2)
    {
        Vector2 p1 = new Vector2(l1p1.x, l1p1.y);
        Vector2 p2 = new Vector2(l1p2.x, l1p2.y);
        Vector2 p3 = new Vector2(l2p1.x, l2p1.y);
        Vector2 p4 = new Vector2(l2p2.x, l2p2.y);

        float den = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
        if (Mathf.Approximately(den, 0f)) return false;

        float t = ((p3.x - p1.x) * (p4.y - p3.y) - (p3.y - p1.y) * (p4.x - p3.x)) / den;
        float u = ((p3.x - p1.x) * (p2.y - p1.y) - (p3.y - p1.y) * (p2.x - p1.x)) / den;

        return t >= 0 && t <= 1 && u >= 0 && u <= 1;
    }

    /// <summary>
    /// Even-odd ray cast: each edge that straddles the point's y and whose crossing x lies right of
    /// the point toggles inside. The straddle test excludes horizontal edges, so the division is
    /// never by zero. It also skips the zero-length edge between the repeated start and end points.
    /// </summary>
    bool IsPointInPolygon(Vector2 point, List<Vector3> poly)
    {
        int num = poly.Count;
        bool inside = false;
        for (int i = 0, j = num - 1; i < num; j = i++)
        {
            Vector2 pi = new Vector2(poly[i].x, poly[i].y);
            Vector2 pj = new Vector2(poly[j].x, poly[j].y);
            if (((pi.y > point.y) != (pj.y > point.y)) &&
                (point.x < (pj.x - pi.x) * (point.y - pi.y) / (pj.y - pi.y) + pi.x))
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// Only an enemy named exactly "Enemy4(Clone)" is tested, as a circle of radius 0.5 around its
    /// transform position. The first hit clears the player's trail, plays the break sound, shows a
    /// 0.3 s spark and returns, so at most one hit is handled per frame.
    /// </summary>
    void CheckTrailCollision()
    {
        TrailLine trailLine = player.GetComponent<TrailLine>();
        if (trailLine == null) return;
        List<Vector3> trailPoints = trailLine.GetPoints();
        if (trailPoints.Count < 2) return;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            float enemyRadius = 0.5f;
            Vector2 enemyPos = enemy.transform.position;

            if (enemy.name == "Enemy4(Clone)")
            {
                for (int i = 0; i < trailPoints.Count - 1; i++)
                {
                    if (LineIntersectsCircle(trailPoints[i], trailPoints[i + 1], enemyPos, enemyRadius))
                    {
                        Debug.Log("HIT");

                        trailLine.ClearTrail(); // LineRendererを削除する代わりに、線を消す
                        audioSource.PlayOneShot(breakSound);
                        GameObject spark = Instantiate(sparkEffect, enemyPos, Quaternion.identity);
                        Destroy(spark, 0.3f);
                        return;
                    }
                }
            }
        }
    }

    bool DoLinesIntersect2D(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2)
    {
        float d = (A2.x - A1.x) * (B2.y - B1.y) - (A2.y - A1.y) * (B2.x - B1.x);
        if (Mathf.Approximately(d, 0f)) return false;
        float t = ((B1.x - A1.x) * (B2.y - B1.y) - (B1.y - A1.y) * (B2.x - B1.x)) / d;
        float u = ((B1.x - A1.x) * (A2.y - A1.y) - (B1.y - A1.y) * (A2.x - A1.x)) / d;
        return (t >= 0 && t <= 1 && u >= 0 && u <= 1);
    }

    public float pointAddDistance = 0.2f;
    private List<Vector3> points = new List<Vector3>();

    public void DropGem(Vector3 dropPos)
    {
        // Integer Random.Range gives 3, 4 or 5. Levels below 3 never drop, level 3 passes this
        // gate one time in three, level 4 two times in three, and level 5 and up always. After
        // that, rolls above 0.25 end the drop.
        if(GameManager.m_level < UnityEngine.Random.Range(3, 6)) { return; }
        float gemDropChance = 0.25f;
        float roll = UnityEngine.Random.value;

        if (roll > gemDropChance)
        {
            return;
        }
        // Random.Range with ints excludes the maximum, so this gives one index per ownership flag;
        // gemObject needs at least 19 entries.
        int idx = UnityEngine.Random.Range(0, playerHasGem.Length);

        // sameDropCount counts consecutive drops of gems that are already owned. The fifth such
        // drop in a row is swapped for a random unowned gem if any remain, and the count resets
        // either way.
        if (!playerHasGem[idx])
        {
            sameDropCount = 0;
        }
        else
        {
            sameDropCount++;
        }

        if (sameDropCount >= 5)
        {
            int unobtained = FindUnobtainedGem();
            if (unobtained != -1)
            {
                idx = unobtained;
            }
            sameDropCount = 0;
        }

        GameObject gemInstance = Instantiate(gemObject[idx], dropPos, Quaternion.identity);
        var gem = gemInstance.GetComponent<Gem>();
        gem.GemNumber(idx);

        // Ownership is recorded when the gem is spawned, not when it is picked up.
        playerHasGem[idx] = true;
    }

    private bool[] playerHasGem = new bool[19];
    int sameDropCount = 0;

    int FindUnobtainedGem()
    {
        List<int> unobtainedList = new List<int>();

        for (int i = 0; i < playerHasGem.Length; i++)
        {
            if (!playerHasGem[i])
            {
                unobtainedList.Add(i);
            }
        }

        if (unobtainedList.Count == 0)
        {
            return -1;
        }

        int randomIndex = UnityEngine.Random.Range(0, unobtainedList.Count);
        return unobtainedList[randomIndex];
    }

    /// <summary>
    /// One character per flag in index order, so gem 0 is the first character of the GemsOwned
    /// string.
    /// </summary>
    public void SaveGems()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < playerHasGem.Length; i++)
        {
            sb.Append(playerHasGem[i] ? "1" : "0"); // 1 = 所持, 0 = 未所持
        }

        PlayerPrefs.SetString("GemsOwned", sb.ToString());
        PlayerPrefs.Save();
        Debug.Log("Gems saved: " + sb.ToString());
    }

    public int GetGemState(int gemIndex)
    {
        if (gemIndex < 0 || gemIndex >= playerHasGem.Length) return 0; // 無効なインデックス

        return playerHasGem[gemIndex] ? 1 : 0;
    }

    public void LoadGems()
    {
        string savedData = PlayerPrefs.GetString("GemsOwned", ""); // デフォルトは空文字

        // Only a string exactly as long as the array is used, and any character other than '1'
        // reads as not owned. Anything else resets every flag to false.
        if (!string.IsNullOrEmpty(savedData) && savedData.Length == playerHasGem.Length)
        {
            for (int i = 0; i < playerHasGem.Length; i++)
            {
                playerHasGem[i] = savedData[i] == '1';
            }
            Debug.Log("Gems loaded: " + savedData);
        }
        else
        {
            playerHasGem = new bool[19]; // すべて未所持
            Debug.Log("No gem data found. Resetting.");
        }
    }



}
