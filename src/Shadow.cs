/*
 * Exposes a renderer's visibility and a 2D size stored in local scale through the 0.2 plane
 * factor. A Size of 10×5 becomes a scale of 2×1, with z scale set to 0.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    private const float ShadowPlaneScale = 0.2f;

    public bool Enabled
    {
        get
        {
            return renderer.enabled;
        }
        set
        {
            renderer.enabled = value;
        }

    }

    public Vector2 Size
    {
        get
        {
            return new Vector2(gameObject.transform.localScale.x, gameObject.transform.localScale.y)
                / ShadowPlaneScale;
        }
        set
        {
            gameObject.transform.localScale = new Vector3(value.x, value.y, 0) * (ShadowPlaneScale);
        }
    }
}
