/*
 * Moves an enemy every frame, either wandering in a direction that changes on a timer or chasing
 * the object tagged Player, with separate start and stop distances. Each frame it reads the reward
 * type and the stop flag from the GameManager component, keeps the enemy inside a ±35 by ±25 area
 * and resets its rotation. A Gear trigger, or touching "Edge" while the stop flag is on, stuns the
 * enemy for one second, and Update skips all movement until the Stun coroutine clears the flag.
 * Clones of Enemy3 occasionally fire a missile along their wander direction.
 */
using UnityEngine;

public class EnemyMove : MonoBehaviour
{
    private Transform player;
 
    public float speed = 1.5f;
    public float chaseDistance = 4f;
    public float stopChaseDistance = 6f;

    public float wanderChangeInterval = 2f;
    public GameObject missile;

    private Vector2 wanderDir;
    private float wanderTimer;
    /// <summary>
    /// Switches only at the distance thresholds, so between them the enemy keeps whatever it was
    /// doing.
    /// </summary>
    private bool isChasing = false;

    private bool inStun;
    private float stunTime;

    private int rewardNumber;
    private GameObject gameManager;
    private GameManager manager;


    public AudioClip hitSound;
    public GameObject hitEffect;

    private AudioSource audioSource;

    private bool inStop;

    void Start()
    { 
        audioSource = GetComponent<AudioSource>();

        gameManager = GameObject.Find("GameManager");

        manager = gameManager.GetComponent<GameManager>();

        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject != null)
        {
            player = playerObject.transform;
        }

        ChooseNewWanderDirection();
    }

    void Update()
    {
        rewardNumber = manager.RewardTypeNumber();
        inStop = manager.StopOn();

        // The integer Random.Range excludes its upper bound, so this fires on about 1 in 2500
        // frames, roughly every 42 seconds at 60 fps.
        if(gameObject.name == "Enemy3(Clone)"){
            if(Random.Range(0, 2500) == 0){
                Spit();
            }
        }

        // Reassigned every frame, so every stun lasts one second whatever the field held before.
        stunTime = 1f;

        //바깥으로 안 벗어나게끔
        if (transform.position.x < -35f || transform.position.x > 35f || transform.position.y < -25f || transform.position.y > 25f)
        {
            // Destroy takes effect at the end of the frame, so the clamp and movement below still
            // run this frame.
            Destroy(gameObject);
        }

        Vector2 pos = transform.position;

        pos.x = Mathf.Clamp(pos.x, -35f, 35f);
        pos.y = Mathf.Clamp(pos.y, -25f, 25f);

        transform.position = pos;

        if(inStun){
            return;
        }

        if (player != null)
        {
            float distance = Vector2.Distance(transform.position, player.position);

            // 추적 시작
            if (!isChasing && distance < chaseDistance)
            {
                isChasing = true;
            }
            // 추적 종료
            else if (isChasing && distance > stopChaseDistance)
            {
                isChasing = false;
                ChooseNewWanderDirection();
            }
        }

        if (isChasing)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            player = playerObject != null ? playerObject.transform : null;
            if (player == null)
            {
                // This early return also skips the rotation reset at the end of Update.
                return;
            }
            
            ChasePlayer();
        }
        else
        {
            Wander();
        }

        transform.rotation = Quaternion.identity;
    }

    void Wander()
    {
        wanderTimer -= Time.deltaTime;
        if (wanderTimer <= 0f)
        {
            ChooseNewWanderDirection();
        }

        transform.position += (Vector3)wanderDir * speed * Time.deltaTime;
    }

    void ChooseNewWanderDirection()
    {
        // Normalizing the point inside the unit circle gives a unit vector, so wander speed stays
        // equal to speed in every direction.
        wanderDir = Random.insideUnitCircle.normalized;
        wanderTimer = wanderChangeInterval;
    }

    void ChasePlayer()
    {
        Vector2 dir = (player.position - transform.position).normalized;
        transform.position += (Vector3)dir * speed * Time.deltaTime;
    }
    
    void OnTriggerEnter2D(Collider2D collision){
        // The !inStun check keeps repeated hits from starting overlapping stun coroutines.
        if(collision.tag == "Gear" && !inStun){
            inStun = true;
            audioSource.PlayOneShot(hitSound);
            Destroy(Instantiate(hitEffect, transform.position, Quaternion.identity), 0.2f);
            Destroy(collision.gameObject);
            StartCoroutine("Stun");
        }
     
        if(collision.gameObject.name == "Edge" && !inStun && inStop){
            inStun = true;
            audioSource.PlayOneShot(hitSound);
            Destroy(Instantiate(hitEffect, transform.position, Quaternion.identity), 0.2f);
            StartCoroutine("Stun");
        }

    }
    System.Collections.IEnumerator Stun(){
        yield return new WaitForSeconds(stunTime);
        inStun = false;
    }

    void Spit()
    {
        // Spawns 0.8 units ahead along the wander direction, which also sets the missile's
        // direction, even while the enemy is chasing.
        Vector2 spawnPos = (Vector2)transform.position + wanderDir * 0.8f;
        GameObject bullet = Instantiate(missile, spawnPos, Quaternion.identity);

        GearMovement move = bullet.GetComponent<GearMovement>();
        if (move != null)
        {
            move.Init(wanderDir);
        }
    }
}
