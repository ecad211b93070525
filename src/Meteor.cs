/*
 * Flies a meteor in a linear iTween move from a point on a circle high above center to a point
 * within 30 degrees of it far below. When the move ends it raises FallFinished, and Throw can then
 * be called again.
 */
using UnityEngine;

public class Meteor : MonoBehaviour
{
    private const float ToRadians = -Mathf.Deg2Rad;

    private const float Deviation = -30 * Mathf.Deg2Rad;

    private Vector3 _start;

    private Vector3 _finish;

    public event System.Action FallFinished;

    public void Throw(Vector3 center, float sectorDirection, float radius = 300, float fromHeight = 300, float toHeight = -200, float time = 7)
    {
        // Degrees are negated and turned by a quarter turn: sectorDirection 0 gives PI/2, so with
        // radius 300 the meteor starts at center plus (0, fromHeight, 300).
        float angle1 = sectorDirection * ToRadians + Mathf.PI / 2.0f;

        float angle2 = Random.Range(angle1 - Deviation, angle1 + Deviation);

        float r1x = radius * Mathf.Cos(angle1);
        float r1z = radius * Mathf.Sin(angle1);

        float r2x = radius * Mathf.Cos(angle2);
        float r2z = radius * Mathf.Sin(angle2);

        _start = new Vector3(r1x, fromHeight, r1z) + center;
        _finish = new Vector3(r2x, toHeight, r2z) + center;          

        transform.position = _start;

        iTween.MoveTo(
            gameObject,
            iTween.Hash(
                "position", _finish,
                "time", time,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "DoFallFinished"));
    }

    /// <summary>
    /// iTween calls this by name through the oncomplete key.
    /// </summary>
    private void DoFallFinished()
    {
        if (FallFinished != null)
        {
            FallFinished();
        }
    }
}
