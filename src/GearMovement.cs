using UnityEngine;

/// <summary>
/// Moves a fired gear or a spat missile along the direction it was given.
/// </summary>
public class GearMovement : MonoBehaviour
{
    public float speed = 8f;
    private Vector2 direction;

    public void Init(Vector2 dir)
    {
        direction = dir;
    }

    void Update()
    {
        transform.position += (Vector3)direction * speed * Time.deltaTime;
    }
}
