using UnityEngine;

public class EdgeEnemy : MonoBehaviour
{
    public AudioClip breakSound;
    public GameObject breakEffect;

    /// <summary>
    /// Set in Start; null when this object has no AudioSource.
    /// </summary>
    private AudioSource audioSrc;

    // Start is called before the first frame update
    void Start()
    {
        // 가장 초기의 오디오 정보
        audioSrc = GetComponent<AudioSource>();
    }

    //충돌
    private void OnTriggerEnter2D(Collider2D col)
    {

    }
}
