/*
 * Picks one of several cameras by the screen's width-to-height ratio. Awake turns every camera off
 * and schedules Set after delay seconds. Set then turns on the first camera whose ratio matches,
 * or cam_default if none does. The measured ratio is kept in a static field, so later instances
 * reuse the first measurement.
 */
using UnityEngine;

public class IosCameraSelector : MonoBehaviour
{
    private static IosCameraSelector sInstance;
    public static  float             sAspectRatio = 2f/3f;

    public Camera cam_default;

    public Camera cam_2X3;
    public Camera cam_3X4;

    public Camera cam_40X71;
    public Camera cam_9X16;
    public Camera cam_5X8;
    public Camera cam_75X128;
    public Camera cam_3X5;

    public float  delay;

    void Awake()
    {
        // Only the first instance measures the screen; any later instance keeps the stored ratio.
        if (sInstance == null)
        {
            sInstance    = this;
            sAspectRatio = (float)Screen.width / (float)Screen.height;
            Debug.Log("ASPECT RATIO: " + sAspectRatio);
        }

        cam_default.gameObject.SetActive(false);
        cam_2X3.gameObject.SetActive(false);
        cam_3X4.gameObject.SetActive(false);
        cam_40X71.gameObject.SetActive(false);
        cam_9X16.gameObject.SetActive(false);
        cam_5X8.gameObject.SetActive(false);
        cam_75X128.gameObject.SetActive(false);
        cam_3X5.gameObject.SetActive(false);

        // Set runs by name after delay seconds, so all cameras stay off until then.
        Invoke("Set", delay);
    }

    void Set()
    {
        // Mathf.Approximately allows a small float tolerance, and the first match wins. For
        // example, 640x960 gives 0.6667 and picks cam_2X3, while 1080x1920 gives 0.5625 and picks
        // cam_9X16.
        if (Mathf.Approximately(sAspectRatio, 2f/3f))
        {
            cam_2X3.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 3f/4f))
        {
            cam_3X4.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 40f/71f))
        {
            cam_40X71.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 9f/16f) || Mathf.Approximately(sAspectRatio, 0.5620609f))
        {
            cam_9X16.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 5f/8f))
        {
            cam_5X8.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 75f/128f))
        {
            cam_75X128.gameObject.SetActive(true);
        }
        else if (Mathf.Approximately(sAspectRatio, 3f/5f))
        {
            cam_3X5.gameObject.SetActive(true);
        }
        else
        {
            // Any other ratio, including a landscape screen above 1, gets the default camera.
            cam_default.gameObject.SetActive(true);
        }
    }
}
