/*
 * Switches to full screen at the display resolution once the window width equals that resolution,
 * and drops to a 1280 by 720 window while Escape is held in full screen.
 */
using UnityEngine;

public class FullScreenMgr : SingletonMono<FullScreenMgr>
{
    private int screenWidth;
    private int screenHeight;
    private bool isFullScreen = false;
    void Awake()
    {
        // Read once at startup; Update compares Screen.width against this width.
        screenWidth = Screen.currentResolution.width;
        screenHeight = Screen.currentResolution.height;
    }

    void Update()
    {
        if (!isFullScreen)
        {
            if (Screen.width.Equals(screenWidth))
            {
                isFullScreen = true;
                Screen.SetResolution(screenWidth, screenHeight, true);
            }
        }else if(isFullScreen && !Screen.fullScreen)
        {
            // Cleared on leaving full screen so the width check can switch back again.
            isFullScreen = false;
        }

        if(Input.GetKey(KeyCode.Escape) && Screen.fullScreen)
        {
            Screen.SetResolution(1280, 720, false);
            Screen.fullScreen = false;
        }
    }
}
