/*
 * A five-unit-wide obstacle whose Init moves it to local x zero, keeping y and z, then picks one
 * of two facings with even odds.
 */
using UnityEngine;

public class BrokenColumn : Obstacle
{
    #region Overrides of Obstacle

    public override int Width
    {
        get { return 5; }
    }

    public override void Init(Range bands)
    {
        base.Init(bands);

        transform.localPosition = new Vector3(
            0, 
            transform.localPosition.y, 
            transform.localPosition.z);
        transform.localEulerAngles = Random.Range(0, 2) == 0 ?
            new Vector3(-90, 180) :
            new Vector3(-90, 0);
    }

    #endregion
}
