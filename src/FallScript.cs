/*
 * Drops the object under gravity: Fall stores the motion settings, then Update moves it each frame
 * until its local Y goes below the fall limit.
 */
using UnityEngine;

public class FallScript : MonoBehaviour
{

	private Vector3 _velocityVector = Vector3.zero;
	private float _fallLimit = 0;
	private float _rotateSpeed = 0;
	private float _g = 0;
	private Vector3 _fallVector = Vector3.zero;


	/// <summary>
	/// Static, so one flag is shared by every FallScript instance.
	/// </summary>
	public static bool IsFalling { get; set; }
	public bool IsFallingWithResurrection { get; set; }

	public void Fall(Vector3 velocityVector, float g, float fallLimit)
	{
		IsFalling = true;
		_velocityVector = velocityVector;
		_g = g;
		_fallLimit = fallLimit;
		_fallVector = Vector3.zero;

	}

	public void FallWithResurrection(Vector3 velocityVector, float g, float fallLimit)
	{
		IsFallingWithResurrection = true;
		_velocityVector = velocityVector;
		_g = -g;
		_fallLimit = fallLimit;
		_fallVector = Vector3.zero;
	}

	void Update()
	{
		if (!IsFalling && !IsFallingWithResurrection)
			return;

		// Movement pauses while Time.timeScale is below 0.9.
		if (Time.timeScale < 0.9) return;

		if (IsFalling)
		{
			if (transform.localPosition.y < _fallLimit)
			{
				IsFalling = false;
				return;
			}

			// _fallVector accumulates g times elapsed time and is added to position each frame;
			// for example, g of 20 after 0.5 s gives 10 units downward per frame, plus the side
			// velocity scaled by deltaTime.
			_fallVector += Vector3.down * _g*Time.deltaTime;

			Vector3 vector = _fallVector + _velocityVector*Time.deltaTime;

			transform.localPosition = new Vector3(
				transform.localPosition.x + vector.x,
				transform.localPosition.y + vector.y,
				transform.localPosition.z + vector.z);
		}
	}

}
