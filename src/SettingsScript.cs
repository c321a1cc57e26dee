/*
 * Sets the target frame rate to 60 frames per second on start.
 */
using UnityEngine;

public class SettingsScript : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 60;
    }
}
