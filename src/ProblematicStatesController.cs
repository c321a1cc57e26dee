/*
 * Moves one piece through idle, warning and problematic states; entering each state swaps its
 * animation, particles, looped sound and shake tween. Warning turns problematic after just over 5
 * seconds, and problematic returns to idle after about 5 more. A click in either state defuses the
 * piece to idle. Every change goes through the CurrentState setter, and StateChange raises the
 * problematic start and end events. Hover feedback plays only in idle and is deferred while the
 * piece is dragged.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Playables;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ProblematicStatesController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerUpHandler
{
    [SerializeField] private bool _startsProblematic;
    public bool CanBeProblematic;
    [Header("Refferences")]
    [SerializeField] private Animator _animator;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private Transform _toShakeTransform;
    [Header("Idle Phase")]
    [SerializeField] private AudioClip _hoverSound;
    [SerializeField] private AnimationClip _idleAnim;
    [SerializeField] private AnimationClip _hoverAnim;
    [Header("Warning Phase")]
    [SerializeField] private AudioClip _warningSound;
    [SerializeField] private AnimationClip _warningAnim;
    [SerializeField] private ParticleSystem _warningParticles;
    [Header("Problematic Phase")]
    [SerializeField] private AudioClip _problematicSound;
    [SerializeField] private AnimationClip _problematicAnim;
    [SerializeField] private ParticleSystem _problematicParticles;
    [Header("Successfull defuse")]
    [SerializeField] private AudioClip _defuseSound;
    [SerializeField] private ParticleSystem _defuseParticles;
    [Header("Events")]
    public UnityEvent OnClick;
    public UnityEvent OnProblematicStart;
    public UnityEvent OnProblematicEnd;
    private EProblemState _currentState;
    public EProblemState CurrentState
    {
        get
        {
            return _currentState;
        }
        // Setting the current state again runs no entry effects. The old value is passed on so
        // entry code can tell which state it left.
        private set
        {
            EProblemState ps = _currentState;
            if (_currentState != value)
            {
                _currentState = value;
                StateChange(ps);
            }
        }
    }
    private float _timeInIdle;
    private float _timeInWarning;
    private float _timeInProblematic;
    private DragableItem _dragableItem;
    private bool _hovered;
    private bool _stoppedHoverWhileGrabbed;
    private PlayableGraph graph;
    private Tween _shakeTween;
    private void Awake()
    {
        _dragableItem = GetComponent<DragableItem>();
    }
    private void Start()
    {
        // Starting in warning rather than problematic gives the player the usual 5-second window
        // first.
        if(CanBeProblematic && _startsProblematic)
        {
            CurrentState = EProblemState.Warning;
        }
    }

    public bool CanStartProblematic()
    {
        // True only for a piece that is allowed to misbehave, is idle and is not held.
        return CanBeProblematic && CurrentState == EProblemState.Idle && !_dragableItem.IsGrabbed;
    }
    private void Update()
    {
        // Each frame only the current state's timer grows and the others are zeroed, so a state
        // entered later starts its timer from zero.
        switch (CurrentState)
        {
            case EProblemState.Idle:
                _timeInIdle += Time.deltaTime;
                _timeInWarning = 0f;
                _timeInProblematic = 0f;
                break;

            case EProblemState.Warning:
                _timeInIdle = 0f;
                _timeInWarning += Time.deltaTime;
                _timeInProblematic = 0f;
                if (_timeInWarning > 5f)
                {
                    CurrentState = EProblemState.Problematic;
                }
                break;

            case EProblemState.Problematic:
                _timeInIdle = 0f;
                _timeInWarning = 0f;
                _timeInProblematic += Time.deltaTime;
                if (_timeInProblematic > 5f)
                {
                    CurrentState = EProblemState.Idle;
                }
                break;
        }
    }

    /// <summary>
    /// A request while the piece is held or not idle only logs a warning.
    /// </summary>
    public void StartWarning()
    {
        if(CurrentState == EProblemState.Idle && !_dragableItem.IsGrabbed)
        {
            CurrentState = EProblemState.Warning;
        }
        else
        {
            Debug.LogWarning($"{gameObject.name} cannot start warning phase because it's not in idle state");
        }
    }

    private void StateChange(EProblemState previousState)
    {
        switch (CurrentState)
        {
            case EProblemState.Idle:
                StartIdle(previousState);
                break;
            case EProblemState.Warning:
                StartWarningPhase();
                break;
            case EProblemState.Problematic:
                StartProblematicPhase();
                break;
        }

        // The events fire only when crossing into or out of problematic. Warning to problematic
        // raises the start event, and problematic to idle raises the end event.
        if(previousState != EProblemState.Problematic && CurrentState == EProblemState.Problematic)
        {
            OnProblematicStart?.Invoke();
        }
        if(previousState == EProblemState.Problematic && CurrentState != EProblemState.Problematic)
        {
            OnProblematicEnd ?. Invoke();
        }
    }

    private void PlayAnimImmediately(AnimationClip clip)
    {
        // The old graph is destroyed before a new one is built, so one graph drives the animator
        // at a time and each call plays the clip from its start.
        if (graph.IsValid())
        {
            graph.Destroy();
        }

        graph = PlayableGraph.Create($"{clip.name}Graph");
        graph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

        var output = AnimationPlayableOutput.Create(graph, "Animation", _animator);
        var clipPlayable = AnimationClipPlayable.Create(graph, clip);

        output.SetSourcePlayable(clipPlayable);

        graph.Play();
    }

    private void StartIdle(EProblemState previousState)
    {
        Debug.Log($"{gameObject.name} is now IDLE");
        _shakeTween?.Kill();
        _warningParticles.Stop();
        _problematicParticles.Stop();
        PlayAnimImmediately(_idleAnim);
        _audioSource.Stop();
        // Only leaving warning or problematic plays the defuse particles and sound.
        if(previousState == EProblemState.Problematic || previousState == EProblemState.Warning)
        {
            _defuseParticles.Play();
            AudioSource.PlayClipAtPoint(_defuseSound, Camera.main.transform.position);
        }
    }

    private void StartWarningPhase()
    {
        Debug.Log($"{gameObject.name} is now in WARNING");
        _shakeTween?.Kill();
        _warningParticles.Play();
        PlayAnimImmediately(_warningAnim);
        _audioSource.clip = _warningSound;
        _audioSource.loop = true;
        _audioSource.Play();
    }

    private void StartProblematicPhase()
    {
        Debug.Log($"{gameObject.name} is now PROBLEMATIC");
        _shakeTween?.Kill();
        _warningParticles.Stop();
        _problematicParticles.Play();
        // The shake loops without end (-1 loops) until the next state entry kills it. Each entry
        // kills the previous tween first, so shakes do not stack.
        _shakeTween = _toShakeTransform.DOShakePosition(1f, new Vector3(0.5f, 0.5f, 0f), 10, 90, false, false).SetLoops(-1);
        PlayAnimImmediately(_problematicAnim);
        _audioSource.Stop();
        _audioSource.clip = _problematicSound;
        _audioSource.loop = true;
        _audioSource.Play();
    }

    /// <summary>
    /// Hover effects are limited to idle so they do not override the warning or problematic
    /// animation and sound.
    /// </summary>
    private void HoverStart()
    {
        if(CurrentState == EProblemState.Idle)
        {
            PlayAnimImmediately(_hoverAnim);
            _audioSource.Stop();
            _audioSource.PlayOneShot(_hoverSound);
        }
    }

    private void HoverEnd()
    {
        if (CurrentState == EProblemState.Idle)
        {
            PlayAnimImmediately(_idleAnim);
            _audioSource.Stop();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
        if(CurrentState == EProblemState.Warning || CurrentState == EProblemState.Problematic)
        {
            Debug.Log($"{gameObject.name} was clicked while warning or problematic, resetting to idle");
            CurrentState = EProblemState.Idle;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Returning after leaving mid-drag does not replay the hover start, because the hover end
        // never ran.
        if (!_hovered && !_stoppedHoverWhileGrabbed)
        {
            HoverStart();
        }
        _stoppedHoverWhileGrabbed = false;
        _hovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // While the piece is dragged, leaving only records the exit, and OnPointerUp plays the
        // hover end later.
        if (!_dragableItem.IsGrabbed)
        {
            if (_hovered)
            {
                HoverEnd();
            }
        }
        else
        {
            _stoppedHoverWhileGrabbed = true;
        }
        _hovered = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_stoppedHoverWhileGrabbed)
        {
            HoverEnd();
            _stoppedHoverWhileGrabbed = false;
        }
    }

    /// <summary>
    /// Playable graphs are not freed on their own, so the graph is destroyed on disable as well as
    /// destroy. IsValid prevents destroying it twice.
    /// </summary>
    private void OnDisable()
    {
        if (graph.IsValid())
        {
            graph.Destroy();
        }
    }

    private void OnDestroy()
    {
        if (graph.IsValid())
        {
            graph.Destroy();
        }
    }
}
