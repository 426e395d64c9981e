/*
 * Moves the player one axis at a time from raw input: Update stores the direction and FixedUpdate
 * applies it through the Rigidbody2D. Once GameManager reports gears enabled, it fires a gear on a
 * cooldown. Gem pickups and enemy or missile damage come from trigger contacts, each guarded by a
 * short lockout flag that a delayed Invoke clears. A timed shield coroutine suppresses damage
 * while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    private Rigidbody2D rb;
    private Vector2 moveInput;
    private float speed = 4.0f;
    public float deadZone = 0.2f;
    public AudioClip footSound;
    public AudioClip damageSound;
    private AudioSource audioSource;
    private Animator anim;

    GameObject gameManager;
    GameManager manager;

    int rewardtypeNumber;
    float rewardValue;

    public GameObject shield;
    private bool gearOn;

    void Awake()
    {
        shield.SetActive(false);
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.freezeRotation = true;

    }

    // Update is called once per frame
    void Update()
    {
        gearOn = manager.GearOn();
        if (gearOn == true)
        {
            // Nothing in this class clears shootGear, so gear firing stays on once it has been
            // enabled.
            shootGear = true;
        }

        float moveX = Input.GetAxisRaw("Horizontal");
        float moveY = Input.GetAxisRaw("Vertical");

        if (moveX != 0 || moveY != 0)
        {
            Vector2 pos = transform.position;
            // The clamp to x ±35 and y ±25 runs before this frame's move, and only while input is
            // held.
            pos.x = Mathf.Clamp(pos.x, -35f, 35f);
            pos.y = Mathf.Clamp(pos.y, -25f, 25f);
            transform.position = pos;
            // The dead zone is applied after the nonzero check, so a slight tilt still sets Walk
            // while moveInput ends up zero.
            if (Mathf.Abs(moveX) < deadZone) moveX = 0;
            if (Mathf.Abs(moveY) < deadZone) moveY = 0;

            anim.SetBool("Walk", true);

            // 水平か垂直のどちらかにしか移動しないように調整
            if (Mathf.Abs(moveX) > Mathf.Abs(moveY))
            {
                // Equal magnitudes fall to the vertical branch: an input of (0.7, 0.7) yields (0,
                // 1).
                moveInput = new Vector2(Mathf.Sign(moveX), 0); // X軸移動
            }
            else if (Mathf.Abs(moveY) > 0)
            {
                moveInput = new Vector2(0, Mathf.Sign(moveY)); // Y軸移動
            }
            else
            {
                moveInput = Vector2.zero; // 停止
            }

            // 最後に移動した方向を記録
            if (moveInput != Vector2.zero)
            {
                lastMoveDir = moveInput.normalized;
            }
        }
        else
        {
            anim.SetBool("Walk", false);
            moveInput = Vector2.zero;
        }

        // ギアを発射
        if (shootGear && Time.time >= lastGearTime + gearCooldown)
        {
            // lastGearTime starts at -999, so the first gear fires as soon as shootGear is set.
            // After that, one gear fires every gearCooldown seconds.
            FireGear();
            lastGearTime = Time.time;
        }
    }

    /// <summary>
    /// At the default speed of 4 and a 0.02 s fixed step, the body moves 0.08 units per step.
    /// </summary>
    void FixedUpdate()
    {
        // 入力を適用して移動
        rb.MovePosition(rb.position + moveInput * speed * Time.fixedDeltaTime);
    }

    public void FootP()
    {
        audioSource.PlayOneShot(footSound); // 歩行時の音を再生
    }

    // ギアの生成と方向付け
    public float gearSpawnDistance = 0.8f;
    public GameObject gearPrefab;
    public float gearCooldown = 3f;
    private float lastGearTime = -999f;

    private Vector2 lastMoveDir = Vector2.right; // 初期方向（右向き）
    public bool shootGear;

    private void FireGear()
    {
        if (gearPrefab == null) return;

        // プレイヤーの位置から移動方向に少し離れた位置に生成
        Vector2 spawnPos = (Vector2)transform.position + lastMoveDir * gearSpawnDistance;

        // ギアを生成
        var gearObj = Instantiate(gearPrefab, spawnPos, Quaternion.identity);
        var gearScript = gearObj.GetComponent<GearMovement>();
        if (gearScript != null)
        {
            gearScript.Init(lastMoveDir);  // プレイヤーの向きに応じて方向決定
        }
    }

    public void SpeedUp(float value)
    {
        // The cap of 6 applies only from above: 4 + 1.5 gives 5.5, and another 1.5 gives 6.
        speed += value;
        if (speed >= 6) speed = 6;
    }

    public void ShieldOn(float value)
    {
        // A later call replaces the running shield, which then lasts the later value.
        if (shieldRoutine != null) StopCoroutine(shieldRoutine);
        shieldRoutine = StartCoroutine(Shield(value));
    }

    bool shieldOn = false;
    Coroutine shieldRoutine;

    private IEnumerator Shield(float val)
    {
        shieldOn = true;
        shield.SetActive(true);

        yield return new WaitForSeconds(val);
        shieldOn = false;
        shield.SetActive(false);
    }

    bool itemOnce = false;
    public AudioClip getGemSound;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Gem pickup is checked before the shield test, so it also works while shielded. A second
        // gem entered within 0.3 s is not collected by that contact.
        if (collision.tag == "Gem")
        {
            if (!itemOnce)
            {
                itemOnce = true;
                int gemNumber = collision.gameObject.GetComponent<Gem>().GemReturn();
                Destroy(collision.gameObject); // オブジェクトを削除
                manager.GetGem(gemNumber);
                Invoke("ItemDelay", 0.3f);
            }
        }

        // While shielded, enemy and missile contacts are ignored, and missiles are not destroyed.
        if (shieldOn) return;

        // Enemies and missiles share damageOnce, so any hit within 0.4 s of another is ignored. A
        // missile is destroyed only when it deals damage.
        if (collision.gameObject.tag == "Enemy")
        {
            if (!damageOnce)
            {
                damageOnce = true;
                audioSource.PlayOneShot(damageSound);
                manager.HPMinus();
                Invoke("DamageDelay", 0.4f);
            }
        }

        if (collision.gameObject.tag == "Missile")
        {
            if (!damageOnce)
            {
                damageOnce = true;
                audioSource.PlayOneShot(damageSound);
                Destroy(collision.gameObject); // ショットを削除
                manager.HPMinus();
                Invoke("DamageDelay", 0.4f);
            }
        }
        
    }

    /// <summary>
    /// ItemDelay and DamageDelay are called by name through Invoke, so renaming them stops the
    /// lockouts from resetting.
    /// </summary>
    private void ItemDelay()
    {
        itemOnce = false;
    }

    private void DamageDelay()
    {
        damageOnce = false;
    }

    bool damageOnce = false;
}
