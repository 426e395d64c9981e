/*
 * Spawns one enemy per frame around the assigned player transform until this object has 8 child
 * enemies. Each frame the GameManager level picks how many prefab slots are allowed, and the
 * spawned enemy is parented here so that childCount tracks the live count.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public GameObject[] enemyPrefab;
    public float minDistance = 6f;
    public float maxDistance = 14f;
    public Transform player;

    int childCount;
    int enemyLimit;

    void Start()
    {
    }

    void Update()
    {
        if(GameManager.m_level < 3){
            enemyLimit = 1;
        }
        if(GameManager.m_level >= 3 && GameManager.m_level <= 5){
            enemyLimit = 2;
        }
        if(GameManager.m_level >= 6 && GameManager.m_level <= 8){
            enemyLimit = 3;
        }
        if(GameManager.m_level >= 9){
            enemyLimit = 4;
        }
        childCount = transform.childCount;

        // Counts every child, not only enemies, and because Update runs every frame an emptied
        // spawner refills within 8 frames.
        if(childCount < 8){
            SpawnEnemies();
        }
        
    }

    void SpawnEnemies()
    {
        Vector2 spawnPos = GetRandomSpawnPosition();
        // Levels 0–2 pick only index 0, levels 3–5 pick 0–1, and levels 6–8 pick 0–2.
        if (enemyLimit !=4)
        {  
            int randomIndex = Random.Range(0, enemyLimit);
            GameObject enemy = Instantiate(enemyPrefab[randomIndex], spawnPos, Quaternion.identity);
            enemy.transform.parent = transform;
            enemy.tag = "Enemy";
        }
        else{
            // From level 9 on, Range(2, 4) picks only index 2 or 3, so enemyPrefab needs at least
            // 4 entries.
            int randomIndex = Random.Range(enemyLimit-2, enemyLimit);
            GameObject enemy = Instantiate(enemyPrefab[randomIndex], spawnPos, Quaternion.identity);
            enemy.transform.parent = transform;
            enemy.tag = "Enemy";
        }
    }

    Vector2 GetRandomSpawnPosition()
    {
        // Places the enemy 6 to 14 units from the player, in a random direction.
        Vector2 randomDir = Random.insideUnitCircle.normalized * Random.Range(minDistance, maxDistance);
        return (Vector2)player.position + randomDir;
    }
}
