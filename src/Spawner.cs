/*
 * Spawns draggable items one at a time at this object's position, grouped into five chapters.
 * Awake copies the inspector lists into queues. Update waits until the elapsed time exceeds
 * _spawnTimer. It then reactivates the next object in ItemsToRespawn or, if none is waiting,
 * instantiates the next item of the current chapter. Once that chapter's queue is empty and
 * TowerStanding is set, the chapter advances and OnChapterStart reports it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class Spawner : MonoBehaviour
{
    public bool TowerStanding;
    public List<DragableItem> ChapterOneItems;
    public List<DragableItem> ChapterTwoItems;
    public List<DragableItem> ChapterThreeItems;
    public List<DragableItem> ChapterFourItems;
    public List<DragableItem> ChapterFiveItems;
    /// <summary>
    /// Objects waiting here are reused rather than cloned, and they take priority over any chapter
    /// item.
    /// </summary>
    public Queue<GameObject> ItemsToRespawn = new();

    private Queue<DragableItem> _firstItems = new();
    private Queue<DragableItem> _secondItems = new();
    private Queue<DragableItem> _thirdItems = new();
    private Queue<DragableItem> _fourthItems = new();
    private Queue<DragableItem> _fifthItems = new();
    private int _currentChapter = 1;
    /// <summary>
    /// Seconds between spawns; the elapsed time must exceed it strictly before anything spawns.
    /// </summary>
    public float _spawnTimer;
    private float _currentTime;

    [SerializeField] private float _finalLaunchForce = 100;

    /// <summary>
    /// Receives the new chapter number, from 2 to 5, each time the chapter advances.
    /// </summary>
    [Header("Events")] [HideInInspector] public UnityEvent<int> OnChapterStart;
    /// <summary>
    /// Queues keep inspector order, so each item spawns once, first to last.
    /// </summary>
    private void Awake()
    {
        for (var i = 0; i < ChapterOneItems.Count; i++)
        {
            _firstItems.Enqueue(ChapterOneItems[i]);
        }

        for (var i = 0; i < ChapterTwoItems.Count; i++)
        {
            _secondItems.Enqueue(ChapterTwoItems[i]);
        }

        for (var i = 0; i < ChapterThreeItems.Count; i++)
        {
            _thirdItems.Enqueue(ChapterThreeItems[i]);
        }
        
        
        for (var i = 0; i < ChapterFourItems.Count; i++)
        {
            _fourthItems.Enqueue(ChapterFourItems[i]);
        }
        
        for (var i = 0; i < ChapterFiveItems.Count; i++)
        {
            _fifthItems.Enqueue(ChapterFiveItems[i]);
        }
    }

    /// <summary>
    /// Drops pending respawns and stretches the interval to 99 seconds. _currentTime is not reset,
    /// so the first chapter-five item appears once the elapsed time passes that interval.
    /// </summary>
    public void ForceLastChapter()
    {
        _currentChapter = 5;
        ItemsToRespawn.Clear();
        _spawnTimer = 99f;
    }
    

    private void Update()
    {
        if(Keyboard.current.leftCtrlKey.isPressed && Keyboard.current.sKey.wasPressedThisFrame)
        {
            _currentTime = _spawnTimer * 2;
        }
        if (_currentTime > _spawnTimer)
        {
            if (ItemsToRespawn.Count > 0)
            {
                var item = ItemsToRespawn.Dequeue();
                item.transform.position = transform.position;
                item.SetActive(true);
                _currentTime = 0;
                Debug.Log("items to respawn initialized");
            }
            else
            {
                if (_firstItems.Count > 0 && _currentChapter == 1)
                {
                    Instantiate(_firstItems.Dequeue(), transform.position, Quaternion.identity);
                    _currentTime = 0;
                }
                else if (_secondItems.Count > 0 && _currentChapter == 2)
                {
                    Instantiate(_secondItems.Dequeue(), transform.position, Quaternion.identity);
                    _currentTime = 0;
                }
                else if (_thirdItems.Count > 0 && _currentChapter == 3)
                {
                    Instantiate(_thirdItems.Dequeue(), transform.position, Quaternion.identity);
                    _currentTime = 0;
                }
                else if (_fourthItems.Count > 0 && _currentChapter == 4)
                {
                    Instantiate(_fourthItems.Dequeue(), transform.position, Quaternion.identity);
                    _currentTime = 0;
                }
                else if (_fifthItems.Count > 0 && _currentChapter == 5)
                {
                    _currentTime = 0;
                    var item =
                        Instantiate(_fifthItems.Dequeue(), transform.position, Quaternion.identity);
                    // The prefab needs a Rigidbody2D. The impulse points right and down, so with
                    // the default force of 100 its magnitude is about 141.
                    item.GetComponent<Rigidbody2D>().AddForce(new Vector2(1, -1) * _finalLaunchForce, ForceMode2D.Impulse);
                }
                else
                {
                    // A standing tower advances the chapter, up to the fifth and last.
                    if (TowerStanding && _currentChapter < 5)
                    {
                        _currentChapter++;
                        OnChapterStart.Invoke(_currentChapter);
                    }
               }
            
            }
        }
        else
        {
            // Time only accumulates while it is below the interval. When nothing can spawn, it
            // stays above the interval, so the next available item appears the very next frame,
            // including right after a chapter change.
            _currentTime += Time.deltaTime;
        }
    }
}
