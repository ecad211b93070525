/*
 * Keeps one Meteor instance and throws it again each time its fall finishes. The first throw comes
 * half a second after Start.
 */
using System.Collections;
using UnityEngine;

public class MeteorSpawner : MonoBehaviour
{
    public Transform Center;
    public GameObject MeteorPrefab;

	private Meteor _meteor;

    private void Awake()
    {
        _meteor = ((GameObject)Instantiate(MeteorPrefab)).GetComponent<Meteor>();
        _meteor.FallFinished += () =>
        {
            StartCoroutine(ThrowMeteor());
        };
    }

	private IEnumerator Start()
    {
		yield return new WaitForSeconds(0.5f);

        StartCoroutine(ThrowMeteor());
	}
	
	private IEnumerator ThrowMeteor()
    {
        if (Center != null)
        {
            // With a Center, the meteor is thrown along Center's yaw at radius 300, from height
            // 200 down to -400; otherwise Throw's defaults are used around the origin.
            _meteor.Throw(Center.position, Center.rotation.eulerAngles.y, 300, 200, -400);
        }
        else
        {
            _meteor.Throw(Vector3.zero, 0);
        }

		yield return new WaitForSeconds(10);
	}
}
