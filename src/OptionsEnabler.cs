/*
 * Shows or hides the options panel through a static instance set in Awake. Visible walks the first
 * child's tree depth-first, handling children before their parent. It skips any Wait subtree,
 * leaves a MessageBox's children alone when showing, and always turns Fade off.
 */
using UnityEngine;

public class OptionsEnabler : MonoBehaviour
{
    private static OptionsEnabler _instance;

    private void Awake()
    {
        _instance = this;
    }
    
    public static void Visible(bool val)
    {
        _instance.ReverseRecursiveEnable(_instance.transform.GetChild(0), val);
        _instance.transform.parent.gameObject.active = val;
    }

    private void ReverseRecursiveEnable(Transform obj, bool val)
    {
        if (obj.name == "Wait")
        {
            return;
        }

        if (obj.name != "MessageBox" || !val)
        {
            for (int i = 0; i < obj.GetChildCount(); ++i)
            {
                var child = obj.GetChild(i);
                ReverseRecursiveEnable(child, val);
            }
        }

        obj.gameObject.active = obj.name != "Fade" && val;
    }
}
