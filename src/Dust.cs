/*
 * Forwards Emit, Play and Stop to the particle system on this object.
 */
using UnityEngine;

public class Dust : MonoBehaviour
{
    public void Emit(int count)
    {
        particleSystem.Emit(count);
    }

    public void Play()
    {
        particleSystem.Play();
    }

    public void Stop()
    {
        particleSystem.Stop();
    }
}
