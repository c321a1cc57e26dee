/*
 * Trigger that hides the parent of whatever collider enters it, zeroes that parent's velocity and
 * queues it on the spawner's respawn queue.
 */
using UnityEngine;

public class Despawner : MonoBehaviour
{
    public Spawner spawner;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        spawner.ItemsToRespawn.Enqueue(collision.gameObject.transform.parent.gameObject);
        collision.gameObject.transform.parent.gameObject.SetActive(false);
        collision.gameObject.transform.parent.GetComponent<Rigidbody2D>().linearVelocity = Vector3.zero;
        Debug.Log("Despawned");
    }
}
