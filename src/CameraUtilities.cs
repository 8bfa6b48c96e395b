using UnityEngine;

/// <summary>
/// Helpers around the game's main camera (the GameInfoManager's, else Camera.main).
/// </summary>
public static class CameraUtilities
{
    /// <summary>The aspect the game is laid out for.</summary>
    public const float TargetAspect = 16f / 9f;

    private static Camera MainCamera
    {
        get
        {
            GameInfoManager info = Singleton<GameInfoManager>.Instance;
            Camera camera = info != null ? info.MainCamera : null;
            return camera != null ? camera : Camera.main;
        }
    }

    public static Transform CameraTransform
    {
        get
        {
            Camera camera = MainCamera;
            return camera != null ? camera.transform : null;
        }
    }

    /// <summary>Renders the canvas through the main camera.</summary>
    public static void AttachCameraToCanvas(Canvas aCanvas)
    {
        if (aCanvas == null)
            return;
        aCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        aCanvas.worldCamera = MainCamera;
    }

    /// <summary>
    /// Makes the camera orthographic; with aLetterbox its viewport is narrowed to 16:9, with bars
    /// above and below or at the sides.
    /// </summary>
    public static void SetupCamera(Camera aCamera, bool aLetterbox)
    {
        if (aCamera == null)
            return;
        aCamera.orthographic = true;
        if (!aLetterbox || Screen.height <= 0)
        {
            aCamera.rect = new Rect(0f, 0f, 1f, 1f);
            return;
        }
        float scale = ((float)Screen.width / Screen.height) / TargetAspect;
        if (scale < 1f)
            aCamera.rect = new Rect(0f, (1f - scale) / 2f, 1f, scale);
        else
            aCamera.rect = new Rect((1f - 1f / scale) / 2f, 0f, 1f / scale, 1f);
    }

    /// <summary>The world area the main camera shows, centred on it.</summary>
    public static Bounds CameraBounds()
    {
        Camera camera = MainCamera;
        if (camera == null)
            return new Bounds();
        float height = camera.orthographicSize * 2f;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
    }

    /// <summary>Rounds a world coordinate to the nearest screen pixel of the main camera.</summary>
    public static float RoundToNearestPixel(float aUnits)
    {
        Camera camera = MainCamera;
        if (camera == null || camera.orthographicSize <= 0f)
            return aUnits;
        float pixelsPerUnit = camera.pixelHeight / (camera.orthographicSize * 2f);
        return pixelsPerUnit > 0f ? Mathf.Round(aUnits * pixelsPerUnit) / pixelsPerUnit : aUnits;
    }
}
