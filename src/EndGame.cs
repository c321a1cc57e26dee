/*
 * Runs the closing sequence when the spawner reports chapter 5 or Left Ctrl+E is pressed. After a
 * one-second wait it removes gravity from the active 2D bodies and flings them upward, stops the
 * problem pieces, swaps scene objects and hands the view from the scrolling camera to a
 * Cinemachine camera. It also fades into a looping ambient track, and the button and canvas fade
 * in later through DOTween delayed calls.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

public class EndGame : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private CinemachineCamera _cinemachineCamera;
    [SerializeField] private List<GameObject> _objectsToActivateOnEndGame;
    [SerializeField] private List<GameObject> _objectsToDeactivateOnEndGame;
    [SerializeField] private CanvasGroup _endGameCanvas;
    [SerializeField] private SpriteRenderer _endGameButton;

    [SerializeField] private float _launchForce = 400f;
    [SerializeField] private float _torgueForce = 100f;

    [Header("Sounds")]
    [SerializeField] private AudioClip _gongSound;
    [SerializeField] private AudioClip _zenLoop;
    [SerializeField] private AudioMixerGroup _sfxMixerGroup;
    private AudioSource _audioSource;
    private Spawner _spawner;
    private void Awake()
    {
        _spawner = GetComponent<Spawner>();
        _audioSource = GetComponent<AudioSource>();
    }
    private void Start()
    {
        _spawner.OnChapterStart.AddListener(EndGameHandler);
    }
    private void Update()
    {
        if (Keyboard.current.leftCtrlKey.isPressed && Keyboard.current.eKey.wasPressedThisFrame)
        {
            // The shortcut goes through the same handler as a real chapter 5.
            EndGameHandler(5);
        }
    }
    private void EndGameHandler(int chapter)
    {
        if (chapter == 5)
        {
            Debug.Log("End Game");
            StartCoroutine(EndCoroutine());
        }
    }
    IEnumerator EndCoroutine()
    {
        yield return new WaitForSeconds(1f);
        _spawner.ForceLastChapter();
        foreach (Rigidbody2D item in FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None))
        {
            item.gravityScale = 0f;
            // Random.Range(-1, 1f) uses the float overload, so the sideways part lies between -1
            // and 1 and the upward part is 1 before scaling.
            item.AddForce(new Vector2(Random.Range(-1, 1f), 1) * _launchForce, ForceMode2D.Impulse);
            item.AddTorque(Random.Range(-1f, 1f) * _torgueForce, ForceMode2D.Impulse);
        }
        foreach (ProblematicStatesController item in FindObjectsByType<ProblematicStatesController>(FindObjectsSortMode.None))
        {
            item.CanBeProblematic = false;
            item.GetComponent<AudioSource>().outputAudioMixerGroup = _sfxMixerGroup;
        }
        // The button starts fully transparent and fades in over 2 seconds after a 10-second delay.
        // Its collider is enabled only after that fade, so it cannot be clicked while invisible.
        _endGameButton.color = new Color(1, 1, 1, 0);
        DOVirtual.DelayedCall(10f, () =>
        {
            _endGameButton.DOFade(1f, 2f).OnComplete(() =>
            {
                _endGameButton.color = Color.white;
                _endGameButton.GetComponent<BoxCollider2D>().enabled = true;
            });
        });
        foreach (GameObject item in _objectsToActivateOnEndGame)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in _objectsToDeactivateOnEndGame)
        {
            item.SetActive(false);
        }
        AudioSource.PlayClipAtPoint(_gongSound, Camera.main.transform.position);
        // The canvas accepts input at once, though its fade to full opacity starts only 10 seconds
        // later and lasts 5 seconds.
        _endGameCanvas.interactable = true;
        _endGameCanvas.blocksRaycasts = true;
        DOVirtual.DelayedCall(10f, () =>
        {
            _endGameCanvas.DOFade(1f, 5f);
        });
        FindFirstObjectByType<CameraMovement>().enabled = false;
        _cinemachineCamera.gameObject.SetActive(true);
        _audioSource.Stop();
        _audioSource.clip = _zenLoop;
        _audioSource.loop = true;
        // The loop starts silent and rises to full volume over 4 seconds.
        _audioSource.volume = 0f;
        _audioSource.Play();
        _audioSource.DOFade(1f, 4f);
    }
}
