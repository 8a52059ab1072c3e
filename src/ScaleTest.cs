/*
 * Unity component whose Start and Update callbacks do nothing at all.
 */
using UnityEngine;

public class ScaleTest : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
}
