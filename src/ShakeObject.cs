using UnityEngine;

/// <summary>
/// Empty behaviour; attaching it has no effect.
/// </summary>
public class ShakeObject : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
