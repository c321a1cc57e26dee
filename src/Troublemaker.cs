/*
 * At random intervals, picks one ProblematicStatesController that can be problematic and can
 * currently start, tells it to begin warning, and listens for its problem start and end. The
 * countdown pauses while that problem is active and restarts with a fresh random interval when it
 * ends. Until the picked item's problem actually starts, the countdown keeps running, so another
 * item may be picked after a further interval.
 */
using System.Linq;
using UnityEngine;

public class Troublemaker : MonoBehaviour
{
    [Header("Timer Settings")]
    [SerializeField] private float _troubleCooldownMin = 10;
    [SerializeField] private float _troubleCooldownMax = 20;
    private ProblematicStatesController[] _problematicItems;

    private ProblematicStatesController _currentTroubleItem;

    private bool _doingTrouble;
    private float _troubleCooldown;

    private float _problemInterval;
    private void Awake()
    {
        ResetTroubleTimer();
    }

    private void Start()
    {
        _problematicItems =  FindObjectsByType<ProblematicStatesController>(FindObjectsSortMode.None);
        _problematicItems = _problematicItems.Where(x=> x.CanBeProblematic).ToArray(); 
    }

    private void Update()
    {
        if (!_doingTrouble)
        {
            _troubleCooldown += Time.deltaTime;
            if (_troubleCooldown > _problemInterval)
            {
                StartTrouble();
                // Resets even when nothing could be picked, so the next attempt waits a full new
                // interval.
                ResetTroubleTimer();
            }
        }
    }

    private void ResetTroubleTimer()
    {
        _troubleCooldown = 0;
        // Random.value lies in [0, 1]; with the defaults, a value of 0.25 gives 10 + 0.25 × 10 =
        // 12.5 seconds.
        _problemInterval = Mathf.Lerp(_troubleCooldownMin, _troubleCooldownMax, Random.value);
    }

    private void StartTrouble()
    {
        // Queried again on every attempt so that controllers created after Start are included.
        _problematicItems =  FindObjectsByType<ProblematicStatesController>(FindObjectsSortMode.None);
        _problematicItems = _problematicItems.Where(x => x.CanBeProblematic).ToArray();

        var canStartList = _problematicItems.Where(x => x.CanStartProblematic()).ToArray();
        if (canStartList.Length == 0)
        {
            Debug.LogWarning("No problematic items found");
            return;
        }

        // The previous pick stops calling back before a new one is listened to.
        _currentTroubleItem?.OnProblematicStart.RemoveListener(TroubleStart);
        _currentTroubleItem?.OnProblematicEnd.RemoveListener(TroubleDone);
        // The integer overload excludes the upper bound, so the index stays within the array.
        _currentTroubleItem = canStartList[Random.Range(0, canStartList.Length)];
        _currentTroubleItem.StartWarning();
        _currentTroubleItem.OnProblematicStart.AddListener(TroubleStart);
        _currentTroubleItem.OnProblematicEnd.AddListener(TroubleDone);
    }

    private void TroubleStart()
    {
        _doingTrouble = true;
    }

    private void TroubleDone()
    {
        _doingTrouble = false;
        ResetTroubleTimer();
    }

    private void OnDisable()
    {
        _currentTroubleItem?.OnProblematicStart.RemoveListener(TroubleStart);
        _currentTroubleItem?.OnProblematicEnd.RemoveListener(TroubleDone);
    }

    private void OnDestroy()
    {
        _currentTroubleItem?.OnProblematicStart.RemoveListener(TroubleStart);
        _currentTroubleItem?.OnProblematicEnd.RemoveListener(TroubleDone);
    }
}
