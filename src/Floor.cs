/*
 * Tracks what touches the floor and tells the spawner the tower is standing once the floor has
 * been empty for 5 seconds with the left button up. A held button restarts that wait, and any
 * contact clears the flag at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Floor : MonoBehaviour
{
    public Spawner spawner;
    private float _timer = 5f;
    private float _currentTime;
    private HashSet<int> _objectsOnFloor = new HashSet<int>();
    void Update()
    {
        if(_objectsOnFloor.Count == 0)
        {
            if(_currentTime < _timer)
            {
                _currentTime += Time.deltaTime;
            }
            else
            {
                if (Mouse.current.leftButton.isPressed)
                {
                    _currentTime = 0f;
                    return;
                }
                spawner.TowerStanding = true;
            }
        }
        else
        {
            _currentTime = 0f;
            spawner.TowerStanding = false;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Keying the set by instance id makes repeated contacts from one object count once.
        _objectsOnFloor.Add(collision.gameObject.GetInstanceID());
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        _objectsOnFloor.Remove(collision.gameObject.GetInstanceID());
    }
}
