/*
 * Spawns pooled text popups under this object and flings each one with an impulse. The impulse is
 * _throwForce plus a random offset inside a circle of radius randomFactor, with its y made
 * positive.
 */
using UnityEngine;

public class TextDooberManager : MonoBehaviour
{
	#region Data and Properties
	public static TextDooberManager Instance { get; protected set; }
	public GameObject _dooberPrefab;

	public Vector3 _throwForce = new Vector3(0, 10, 0);
	#endregion

	#region Startup
	protected void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}
	#endregion

	#region Functions
	public void ThrowDoober(string txt, Vector3 pos, Color c, float randomFactor = 0.5f, float stayTime = 0.5f)
	{
		TextDoober doober = EntityPool.Spawn(_dooberPrefab, pos, Quaternion.identity, transform) as TextDoober;
		doober.Display(txt, c, stayTime);
		Vector3 offsetForce = Random.insideUnitCircle * randomFactor;
		// Taking the absolute y keeps the offset from pulling downward, so (0.2, -0.3) becomes
		// (0.2, 0.3).
		offsetForce.y = Mathf.Abs(offsetForce.y);
		doober._rigidBody.AddForce(_throwForce + offsetForce, ForceMode2D.Impulse);
	}
	#endregion
}
