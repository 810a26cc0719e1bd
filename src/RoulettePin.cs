/*
 * Animates a pin that swings when struck, about a pivot CONSTANT_FORCE units above it. Setup fixes
 * the pivot and zeroes the motion. Crush adds angular speed, and Update integrates a spring
 * pulling the angle back, clamped to 0–30 degrees.
 */
using UnityEngine;

public class RoulettePin : MonoBehaviour
{
	//
	// async manipulation
	//

	public void Setup()
	{
		omega = 0.0f;
		theta = 0.0f;
		axisPoint = transform.TransformPoint( new Vector3( 0.0f, CONSTANT_FORCE ) );
	}

	private void Update()
	{
		// Each frame first undoes the previous rotation, so the transform carries only the current
		// theta.
		transform.RotateAround( axisPoint, Vector3.forward, -theta );

		// The restoring term is 20 * theta / 5 = 4 * theta, so at theta 10 omega drops by 40 this
		// frame.
		float theta_dot_dot		= CONSTANT_FORCE * theta / SELF_MASS;
		omega		-= theta_dot_dot;
		theta		+= (2.0f * omega + theta_dot_dot) * Time.deltaTime / 2.0f;

		if( theta <= 0.0f )
		{
			theta	= 0.0f;
			omega	= 0.0f;
		}
		else if( theta >= MAX_DRIFT_ANGLE )
		{
			theta	= MAX_DRIFT_ANGLE;
			omega	= 0.0f;
		}

		transform.RotateAround( axisPoint, Vector3.forward,  theta );
	}

	public void Crush( float omega )
	{
		SoundManager.Instance.PlaySE(SEIndex.PIN_BREAK);
		// The scale is 30 * 0.4 / 5 = 2.4, so an incoming speed of 1 adds 2.4 to omega.
		this.omega += MAX_DRIFT_ANGLE * omega * ROULETTE_RADIUS / SELF_MASS;
	}

	//
	// private
	//

	// kg
	private const int SELF_MASS			= 5;
	private const int SPIN_MASS			= 30;

	// meter
	private const float ROULETTE_RADIUS	= 0.4f;

	// newton
	private const int CONSTANT_FORCE	= 20;

	// sec
	private const float RECOVERY_TIME	= 0.5f;

	// degree
	private const float MAX_DRIFT_ANGLE	= 30.0f;

	private float alpha;
	private float omega;
	private float theta;
	private Vector3 axisPoint;
}
