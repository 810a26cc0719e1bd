// Stand-in for Unity's MobileBloom image effect (outside asset): draws nothing; holds its intensity and whether it is on.
using UnityEngine;

public class MobileBloom : MonoBehaviour
{
	public float intensity = 0.5f;

	public void SetActive(bool active)
	{
		enabled = active;
	}
}
