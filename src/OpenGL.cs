/*
 * Unity component holding a material, with an empty post-render callback.
 */
using UnityEngine;

public class OpenGL : MonoBehaviour
{
	public Material mat;
	
	void OnPostRender()
	{
	}
}
