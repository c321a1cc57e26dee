/*
 * When the VideoPlayer on this object finishes its clip, fades the screen to black and then loads
 * the next scene in build order. Awake caches the player and Start subscribes to its end event.
 * EndReached runs the fade coroutine, which builds a temporary overlay canvas and waits out the
 * fade before loading.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using System.Collections;

public class TransitionFromVideo : MonoBehaviour
{
    [SerializeField] private float _fadeDuration = 0.5f;
    public VideoClip clip;

    private VideoPlayer _videoPlayer;
    private bool _isTransitioning = false;

    private void Awake()
    {
        _videoPlayer = GetComponent<VideoPlayer>();
    }

    private void Start()
    {
        _videoPlayer.loopPointReached += EndReached;
    }

    private void EndReached(VideoPlayer vp)
    {
        // The flag is set in the coroutine's first step, which runs during StartCoroutine, so
        // later end events during the fade are ignored.
        if (_isTransitioning)
            return;

        StartCoroutine(FadeOutAndLoadIndexCoroutine(SceneManager.GetActiveScene().buildIndex + 1));
    }



    private IEnumerator FadeOutAndLoadIndexCoroutine(int nextSceneIndex)
    {
        yield return StartCoroutine(FadeOutRoutine());
        Debug.Log(string.Format("Loading next scene with index {0}", nextSceneIndex));
        SceneManager.LoadScene(nextSceneIndex);
    }

    private IEnumerator FadeOutRoutine()
    {
        _isTransitioning = true;

        GameObject canvasObject = new GameObject("TemporaryFadeOutCanvas");
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sorting order draws the fade above overlay canvases with lower orders.
        canvas.sortingOrder = 999;
        canvasObject.AddComponent<GraphicRaycaster>();

        GameObject fadeImageObject = new GameObject("FadeImage");
        fadeImageObject.transform.SetParent(canvasObject.transform, false);
        Image fadeImage = fadeImageObject.AddComponent<Image>();
        fadeImage.color = new Color(0, 0, 0, 0);

        RectTransform rect = fadeImageObject.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        // SetUpdate(true) lets the tween ignore Time.timeScale, matching the realtime wait below.
        fadeImage.DOFade(1f, _fadeDuration).SetUpdate(true);

        yield return new WaitForSecondsRealtime(_fadeDuration);
    }
}
