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
		// it is within sqrt(0.5) of the target. A step never goes past the target, so it stops
		// there.
		Vector3 dir = (targetPosition - transform.position).normalized;
		float dis = (targetPosition - transform.position).sqrMagnitude;
		while(dis>=0.5f)
		{
			transform.position = transform.position + dir * Mathf.Min(movingSpeed * Time.deltaTime, Mathf.Sqrt(dis));
			dis = (targetPosition - transform.position).sqrMagnitude;
			yield return null;
		}
		Destroy(this.gameObject);
	}
}
