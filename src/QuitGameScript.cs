/*
 * Quits the application when this object is clicked or when QuitGame is called directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuitGameScript : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        QuitGame();
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
