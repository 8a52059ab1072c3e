using UnityEngine;

/// <summary>
/// Component whose Start and Update are empty, so it changes nothing.
/// </summary>
public class UpdateFPS : MonoBehaviour
{
	// Use this for initialization
	void Start()
			{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
} 
