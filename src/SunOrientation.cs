/*
 * Every half second, turns this object's y rotation toward the player's and keeps x and z as they
 * are; Start requires Player to be assigned.
 */
using System;
using UnityEngine;
using System.Collections;

public class SunOrientation : MonoBehaviour
{
    public Player Player;

    private float _vel = 0;

    private void Start()
    {
        if (Player == null)
        {
            throw new ArgumentNullException("Player");
        }

        StartCoroutine(Orientate());
    }

    private IEnumerator Orientate()
    {
        while (true)
        {
            // The 0.5 delta time matches the coroutine's interval, because the damping runs twice
            // a second rather than every frame.
            float yAngle = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.y, Player.transform.rotation.eulerAngles.y, ref _vel, 0.3f, Mathf.Infinity, 0.5f);
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, yAngle, transform.rotation.eulerAngles.z);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
