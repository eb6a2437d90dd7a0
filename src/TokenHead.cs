using UnityEngine;
using System.Collections;

public class TokenHead : MonoBehaviour {

	private const int movingSpeed = 100;
	private Vector3 endPoint;

	public void Moveto(Vector3 position)
	{
		endPoint = position;
		StartCoroutine( Moving(endPoint));
	}

	private IEnumerator Moving(Vector3 targetPosition)
	{
		// The direction is fixed at the start, and the token moves at 100 units per second until
		// it is within sqrt(0.5) of the target. At that speed one frame can step past that radius;
		// it then moves away and never stops.
		Vector3 dir = (targetPosition - transform.position).normalized;
		float dis = (targetPosition - transform.position).sqrMagnitude;
		while(dis>=0.5f)
		{
			transform.position = transform.position + dir * movingSpeed * Time.deltaTime;
			dis = (targetPosition - transform.position).sqrMagnitude;
			yield return null;
		}
		Destroy(this.gameObject);
	}
}
