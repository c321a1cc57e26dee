/*
 * Scrolls the camera vertically while the mouse sits near the top or bottom of the screen. Speed
 * eases toward a target chosen each frame, and the position is clamped between the world limits.
 * The listed transforms are moved by the same vertical step, so they keep their offset from the
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraMovement : MonoBehaviour
{
    [Header("Refs")]
    public List<Transform> AlsoMoveThese;
    [Header("Movement")]
    public float MaxSpeed = 15f;
    public float Acceleration = 7f;   // how fast speed builds up
    public float Deceleration = 18f;  // how fast speed decays

    public float TurnSpeed = 30f;     // extra punch when reversing direction
    [Header("Screen Edges")]
    public float TopBorder = 0.8f;    // in viewport space
    public float BottomBorder = 0.3f; // in viewport space
    [Header("World Clamps")]
    public float MaxTopY = 40f;
    public float MaxBottomY;

    private float _currentVelocity;
    void Update()
    {
        Vector2 mouse = Mouse.current.position.ReadValue();
        float targetSpeed = 0f;

        // Mouse intent
        if (mouse.y > Screen.height * TopBorder && transform.position.y < MaxTopY)
            targetSpeed = MaxSpeed;
        else if (mouse.y < Screen.height * BottomBorder && transform.position.y > MaxBottomY)
            targetSpeed = -MaxSpeed;

        // Choose acceleration mode
        float accel;
        // The product of target and current velocity is below zero only when they point opposite
        // ways. For example, moving at +10 when the mouse drops below the bottom border gives a
        // target of -15 and uses TurnSpeed.
        if (targetSpeed == 0f)
            accel = Deceleration;
        else if (targetSpeed * _currentVelocity < 0f)
            accel = TurnSpeed;          // direction flip, sharper corner
        else
            accel = Acceleration;

        // Smoothly approach target
        _currentVelocity = Mathf.MoveTowards(
            _currentVelocity,
            targetSpeed,
            accel * Time.deltaTime
        );

        if (_currentVelocity != 0f)
        {
            Vector3 before = transform.position;
            Vector3 pos = transform.position;
            pos.y += _currentVelocity * Time.deltaTime;
            pos.y = Mathf.Clamp(pos.y, MaxBottomY, MaxTopY);
            transform.position = pos;

            // The step is measured after clamping, so the followers stop when the camera stops at
            // a limit.
            float yDifference = pos.y - before.y;

            foreach (Transform t in AlsoMoveThese)
            {
                Vector3 pos2 = t.position;
                pos2.y += yDifference;
                t.position = pos2;
            }
        }
    }
}
