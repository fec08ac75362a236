using UnityEngine;

/// <summary>
/// For an effect that screens lend to their slots by parenting it there: Init hides it and hands it
/// back to the parent it started under, so that it outlives the slots.
/// </summary>
public class DisableParent : MonoBehaviour
{
	private Transform startParent;
	private bool hasStartParent;

	void Awake()
	{
		startParent = transform.parent;
		hasStartParent = true;
	}

	public void Init()
	{
		gameObject.SetActive(false);
		if(hasStartParent)
			transform.parent = startParent;
	}
}
