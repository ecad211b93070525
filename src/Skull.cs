/*
 * A two-unit obstacle whose Init zeroes its rotation, lifts it 0.4 along local y, then picks one
 * of two tilted poses with even odds.
 */
using UnityEngine;

public class Skull : Obstacle
{
    #region Overrides of Obstacle

    public override int Width
    {
        get { return 2; }
    }

    public override void Init(Range bands)
    {
        base.Init(bands);

        transform.localEulerAngles = new Vector3(0, 0);
        transform.Translate(0, 0.4f, 0, Space.Self);

        // The int Range excludes its maximum, so the yaw is 160 to 199 in one pose or 150 to 199
        // in the other.
        transform.localEulerAngles = Random.Range(0, 2) == 0
            ? new Vector3(340, Random.Range(160, 200), 0)
            : new Vector3(340, Random.Range(150, 200), 160);
    }

    #endregion
}
