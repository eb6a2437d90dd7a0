/*
 * Sets the orthographic camera size to 6 on screens no wider than 3:2.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour {

    //one time calculation
    private void Awake()
    {
        float _aspectRatio = (float)Screen.width / (float)Screen.height;
        if (_aspectRatio <= 1.5f)
            transform.GetComponent<Camera>().orthographicSize = 6f;
    }
}
