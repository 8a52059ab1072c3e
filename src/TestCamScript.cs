/*
 * Unity component with a mesh, a material, and empty Start and post-render callbacks.
 */
using UnityEngine;

public class TestCamScript : MonoBehaviour
{
	private Mesh mesh;
	public Material material;
	
	void Start()
	{
	}
	
	void OnPostRender()
	{
	}
}
