/*
 * Queues an animation clip and sets the playback speed of that queued state.
 */
using UnityEngine;

public static class AnimationExtension
{
    public static void PlayQueuedWithSpeed(this Animation obj, string animation, float speed)
    {
        obj.PlayQueued(animation).speed = speed;
    }
}
