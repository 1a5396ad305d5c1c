/*
 * Scales this object so its combined renderer bounds cover the tk2d camera's screen extents. The
 * aspect ratio is kept, so one axis overflows the screen.
 */
using UnityEngine;

public class tk2dStretch : MonoBehaviour {
    public tk2dCamera cam;

    // Use this for initialization
    void Start () {
        StretchScale();
    }

    public void StretchScale()
    {
        // The scale is reset first so bounds are measured at unit scale and repeated calls don't
        // compound.
        gameObject.transform.localScale = Vector3.one;
        Bounds bound = GetRenderBound(gameObject);

        Rect screenRect = cam.ScreenExtents;

        float renderScreenAspectRatio = bound.size.x/bound.size.y;
        float screenAspectRatio = screenRect.width/screenRect.height;

        // Content wider than the screen is fitted by height, otherwise by width. For 20×10 bounds
        // on a 16×12 screen, 2 > 1.33, so the scale is 12/10 = 1.2, giving 24×12.
        if(renderScreenAspectRatio > screenAspectRatio)
        {
            transform.localScale = transform.localScale * (screenRect.height/bound.size.y);
        }
        else
        {
            transform.localScale = transform.localScale * (screenRect.width/bound.size.x);
        }
    }
    Bounds GetRenderBound(GameObject go)
    {
        // Bounds start as a zero-size box at the object's position, so that point is always inside
        // even if no renderer covers it.
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);

        foreach(Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(r.bounds);
        }

        return bounds;
    }
}
