/*
 * Each frame, even in edit mode, fits targetCamera's viewport to a centered rectangle with the
 * aspectVec ratio, adding bars at the sides or at the top and bottom.
 */
using UnityEngine;
using Cinemachine;

[ExecuteAlways]
public class AspectKeeper : MonoBehaviour
{
    [SerializeField]
    Camera targetCamera;

    [SerializeField]
    Vector2 aspectVec;

    void Update()
    {
        float screenAspect = (float)Screen.width / Screen.height;
        float cameraAspect = aspectVec.x / aspectVec.y / screenAspect;
        Rect cameraRect = new Rect(0f, 0f, 1f, 1f);

        // For example, 16:9 on a 4:3 screen gives 1.78 / 1.33 = 1.33, so the height is 0.75 at y
        // 0.125.
        if (cameraAspect < 1f)
        {
            cameraRect.width = cameraAspect;
            cameraRect.x = 0.5f - cameraRect.width * 0.5f;
        }
        else
        {
            cameraRect.height = 1f / cameraAspect;
            cameraRect.y = 0.5f - cameraRect.height * 0.5f;
        }

        targetCamera.rect = cameraRect;
    }
}
