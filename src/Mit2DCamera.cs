using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves and zooms the 2D layer's main camera smoothly: to a map point, onto a building, or to a
/// zoom factor, over a given time. A new move replaces a move still running, and likewise for
/// zooms. A time of 0 or less jumps at once.
/// </summary>
public static class Mit2DCamera
{
    static Coroutine s_MoveRoutine;
    static Coroutine s_ZoomRoutine;

    public static void MoveTo(float x, float y, float duration, Action onComplete = null)
    {
        GameObject cameraObject = Project2App.instance.mit2DSystem.GetMainCameraObject();
        if (cameraObject == null)
            return;
        if (s_MoveRoutine != null)
            Project2App.instance.StopCoroutine(s_MoveRoutine);
        s_MoveRoutine = Project2App.instance.StartCoroutine(MoveRoutine(cameraObject.transform, new Vector2(x, y), duration, onComplete));
    }

    /// <summary>
    /// Centres the main camera on the building; nothing happens for a building not on the map.
    /// </summary>
    public static void MoveToBuilding(int buildingGUID, Action onComplete = null)
    {
        if (Project2App.instance.mapManager == null)
            return;
        Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
        if (building == null)
            return;
        Vector3 position = building.transform.position;
        MoveTo(position.x, position.y, 0.5f, onComplete);
    }

    public static void ZoomTo(float zoomFactor, float duration)
    {
        tk2dCamera mainCamera = Project2App.instance.mit2DSystem.GetMainCamera();
        if (mainCamera == null)
            return;
        if (s_ZoomRoutine != null)
            Project2App.instance.StopCoroutine(s_ZoomRoutine);
        s_ZoomRoutine = Project2App.instance.StartCoroutine(ZoomRoutine(mainCamera, zoomFactor, duration));
    }

    static IEnumerator MoveRoutine(Transform cameraTransform, Vector2 target, float duration, Action onComplete)
    {
        Vector3 start = cameraTransform.position;
        Vector3 end = new Vector3(target.x, target.y, start.z);
        for (float t = 0f; t < duration && cameraTransform != null; t += Time.deltaTime)
        {
            cameraTransform.position = Vector3.Lerp(start, end, EaseOut(t / duration));
            yield return null;
        }
        if (cameraTransform != null)
            cameraTransform.position = end;
        s_MoveRoutine = null;
        if (onComplete != null)
            onComplete();
    }

    static IEnumerator ZoomRoutine(tk2dCamera mainCamera, float zoomFactor, float duration)
    {
        float start = mainCamera.ZoomFactor;
        for (float t = 0f; t < duration && mainCamera != null; t += Time.deltaTime)
        {
            mainCamera.ZoomFactor = Mathf.Lerp(start, zoomFactor, EaseOut(t / duration));
            yield return null;
        }
        if (mainCamera != null)
            mainCamera.ZoomFactor = zoomFactor;
        s_ZoomRoutine = null;
    }

    static float EaseOut(float t)
    {
        return 1f - (1f - t) * (1f - t);
    }
}
