/*
 * Keeps this object at the player's position plus a fixed offset, every frame.
 */
using UnityEngine;

public class ShieldFollow : MonoBehaviour
{
    
    public Transform player;
    public Vector3 offset;
    void Update()
    {
        transform.position = player.position + offset;
    }
}
