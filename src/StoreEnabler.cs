/*
 * Shows or hides the store through a static call. The parent object is toggled, and the subtree
 * under the second child is switched children first, skipping Wait and always leaving Fade
 * inactive.
 */
using UnityEngine;

public class StoreEnabler : MonoBehaviour
{
    private static StoreEnabler _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static void Visible(bool val)
    {
        _instance.ReverseRecursiveEnable(_instance.transform.GetChild(1), val);
        _instance.transform.parent.gameObject.active = val;
    }

    private void ReverseRecursiveEnable(Transform obj, bool val)
    {
        if (obj.name == "Wait")
        {
            return;
        }

        // When showing, a MessageBox keeps its children's state and only the box itself is
        // activated.
        if (!(obj.name == "MessageBox" && val))
        {
            for (int i = 0; i < obj.GetChildCount(); i++)
            {
                var child = obj.GetChild(i);
                ReverseRecursiveEnable(child, val);
            }
        }
        obj.gameObject.active = obj.name != "Fade" && val;
    }
}
