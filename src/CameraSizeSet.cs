/*
 * On iOS and Android only, sets the orthographic size each frame from the screen shape and stores
 * the screen size in static fields.
 */
using UnityEngine;

public class CameraSizeSet : MonoBehaviour
{
    public static int screenw;
    public static int screenh;

    void Update()
    {
        if (Application.platform==RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            screenw = Screen.width;
            screenh = Screen.height;
            // Ratio (h/30)/(w/50): 1920x1080 gives 0.94, which keeps the size at 1.2; 1080x1920
            // gives 2.96, which gives a size of 3.56.
            if (screenh / 30F / (screenw / 50F) <= 1F)
            {
                GetComponent<Camera>().orthographicSize = 1.2F;
            } 
            else
            {
                GetComponent<Camera>().orthographicSize = (screenh / 30F) / (screenw / 50F) *1.2F;
            }
        }
    }
}
