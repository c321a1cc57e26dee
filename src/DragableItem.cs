/*
 * Lets the player pick up a physics piece with the left mouse button, pull it toward the cursor by
 * setting velocity, and turn it with Q, E or the scroll wheel, while tinting its sprites on hover.
 * Pointer events set and clear the grabbed flag, and FixedUpdate reads it every physics step to
 * steer the body. Gravity is switched off while the piece is held and restored on release. If the
 * pointer leaves during a drag, restoring the colour waits until release.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class DragableItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [Header("Movement Settings")]
    [SerializeField] private float _moveSpeed = 30f;
    [SerializeField] private float _rotationSpeed = 200f;
    [SerializeField] private float _scrollRotationSpeed = 400f;
    [Header("Refferences")]
    [SerializeField] private GameObject _dragableChild;
    [SerializeField] private LayerMask _slowDownLayerMask;
    [Header("Colors")]
    [SerializeField] private Color _onHoverColor = Color.grey;
    private List<SpriteRenderer> _spriteRenderers = new List<SpriteRenderer>();
    private Rigidbody2D _rb;
    private Camera _mainCamera;
    private bool _isGrabbed;
    public bool IsGrabbed => _isGrabbed;
    private Vector3 _grabOffset = Vector3.zero;
    private float _originalGravity;
    private float _currentRotation;
    private Color _ogColor;
    private bool _stoppedHoverWhileGrabbed;
    private float _lastScrollValue;
    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _mainCamera = Camera.main;
        _spriteRenderers = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
    }

    private void Start()
    {
        // The first sprite's colour is restored to all sprites after hovering. A near-zero alpha
        // is raised to 1 so the restore does not leave them invisible.
        _ogColor = _spriteRenderers[0].color;
        if (_ogColor.a < 0.01f)
        {
            _ogColor.a = 1f;
        }
    }

    private void Update()
    {
        // Scroll is added up per rendered frame and consumed in FixedUpdate so every notch
        // survives until a physics step.
        _lastScrollValue += Mouse.current.scroll.ReadValue().y;
    }

    private void FixedUpdate()
    {
        if (_isGrabbed)
        {
            Vector2 mousePosition = Mouse.current.position.ReadValue();
            // Using the camera's negated z as depth projects the cursor onto the z = 0 plane for a
            // camera looking along z.
            Vector3 screenPosition = new Vector3(mousePosition.x, mousePosition.y, -_mainCamera.transform.position.z);
            Vector3 mouseWorldPos = _mainCamera.ScreenToWorldPoint(screenPosition);

            Vector2 targetPos = (Vector2)mouseWorldPos - (Vector2)_grabOffset;
            Vector2 dir = targetPos - _rb.position;

            // Velocity is proportional to the remaining gap, so the piece slows as it arrives. For
            // example, a gap of 0.2 units at speed 30 gives 6 units per second.
            _rb.linearVelocity = dir * _moveSpeed;

            if (Keyboard.current.qKey.isPressed)
                _currentRotation += _rotationSpeed * Time.fixedDeltaTime;

            if (Keyboard.current.eKey.isPressed)
                _currentRotation -= _rotationSpeed * Time.fixedDeltaTime;

            if (Mouse.current != null && Mathf.Abs(_lastScrollValue) > 0.01f)
            {
                _currentRotation += _lastScrollValue * _scrollRotationSpeed * Time.fixedDeltaTime;
                Debug.Log($"Cached ScrollWheel: {_lastScrollValue}");
                Debug.Log($"Rotation moved by: {_currentRotation}");
                // Cleared so one wheel notch rotates once, not on every physics step.
                _lastScrollValue = 0f;
            }
            // The stored angle is reapplied on every held physics step, so contacts cannot leave
            // the piece turned away from it.
            _rb.MoveRotation(_currentRotation);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // The offset keeps the clicked spot under the cursor instead of snapping the piece's
        // origin to it.
        _grabOffset = _mainCamera.ScreenToWorldPoint(eventData.position) - transform.position;
        _isGrabbed = true;
        // The body's own gravity is saved before zeroing so that release restores it.
        _originalGravity = _rb.gravityScale;
        _rb.gravityScale = 0f;
        _currentRotation = _rb.rotation;
        _rb.linearVelocity = Vector2.zero;
        _rb.angularVelocity = 0f;
        // Scroll added up while not held does not turn the piece.
        _lastScrollValue = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        _isGrabbed = false;
        _grabOffset = Vector3.zero;
        _rb.gravityScale = _originalGravity;

        // OnPointerExit skipped the colour restore because the piece was held, so it happens here
        // on release.
        if (_stoppedHoverWhileGrabbed)
        {
            foreach (SpriteRenderer renderer in _spriteRenderers)
            {
                renderer.color = _ogColor;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        foreach (SpriteRenderer renderer in _spriteRenderers)
        {
            renderer.color = _onHoverColor;
        }
        _stoppedHoverWhileGrabbed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isGrabbed)
        {
            foreach (SpriteRenderer renderer in _spriteRenderers)
            {
                renderer.color = _ogColor;
            }
            _stoppedHoverWhileGrabbed = false;
        }
        else
        {
            _stoppedHoverWhileGrabbed = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {

    }
}
