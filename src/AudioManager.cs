/*
 * Keeps one persistent audio object that plays a random stone clip at a given world position,
 * dropping any request that comes too soon after the last sound rather than queuing it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [SerializeField] private List<AudioClip> _stoneClips;
    [SerializeField] private float _stoneCooldown = 0.5f;
    private float _lastStoneSoundTime;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogWarning("Multiple instances of AudioManager detected. Destroying duplicate.");
            Destroy(gameObject);
        }
        // Starting the clock at wake-up means no stone sound plays during the first cooldown.
        _lastStoneSoundTime = Time.time;
    }

    public void PlayStoneSound(Vector3 position)
    {
        Debug.Log($"Attempting to play stone sound");
        // With a 0.5 cooldown and the last sound at 2.0, a call at 2.3 returns silently and one at
        // 2.6 plays.
        if (Time.time - _lastStoneSoundTime < _stoneCooldown)
        {
            return;
        }
        Debug.Log($"Playing stone sound at position: {position}");
        AudioSource.PlayClipAtPoint(_stoneClips[Random.Range(0, _stoneClips.Count)], position);
        _lastStoneSoundTime = Time.time;
    }
}
