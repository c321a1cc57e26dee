/*
 * Plays a stone sound at the first contact point when a body on the masked layers starts touching
 * this one. It tracks contacts by instance id, so a body that is still touching does not trigger
 * the sound again until it has left.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoneSoundScript : MonoBehaviour
{
    [SerializeField] private LayerMask _layerMask;

    private HashSet<int> _colliding = new HashSet<int>();

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (((1 << collision.gameObject.layer) & _layerMask) != 0)
        {
            if (_colliding.Add(collision.gameObject.GetInstanceID()))
            {
                AudioManager.Instance.PlayStoneSound(collision.contacts[0].point);
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (((1 << collision.gameObject.layer) & _layerMask) != 0)
        {
            _colliding.Remove(collision.gameObject.GetInstanceID());
        }
    }
}
