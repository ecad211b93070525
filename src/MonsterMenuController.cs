/*
 * Loops the attached animation forever, crossfading to Scratch for one clip length, then to Idle
 * for a random number of Idle clip lengths.
 */
using UnityEngine;
using System.Collections;

public class MonsterMenuController: MonoBehaviour {
    void Start() {
        StartCoroutine(Animate());
    }
    IEnumerator Animate() {
        while(true) {
            animation.CrossFade("Scratch");
            yield return new WaitForSeconds(animation["Scratch"].clip.length);

            animation.CrossFade("Idle");
            // Integer Random.Range excludes its maximum, so Idle lasts 1 to 6 of its clip lengths
            // before Scratch plays again.
            yield return new WaitForSeconds(animation["Idle"].clip.length * Random.Range(1, 7));
        }
    }
}
