/*
 * Adds plain gameplay state such as side, health and collision to a 3D entity, plus a tint colour
 * written through to the renderer's material. Only the tint setter has behaviour; every other
 * property just stores its value.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Model : Entity3D
{
	protected bool m_bTargeted = false;
	protected float m_fRadius;
	protected ESide m_eSide;
	protected float m_fHealthNow, m_fHealthMax;
	protected float m_fHeight;
	protected float m_fDamageMult;
	protected BoundingShape m_boundingShape;
	protected LinkedListNode<Model> m_selectableNode;
	protected int m_nWarriorsAttackingCount;
	
	protected Color m_tintColor = Color.white;
	protected bool m_bCollisionEnabled = true;
	
	
	
	public Model()
	{
		
	}
	
	/// <summary>
	/// Looks first for a skinned mesh renderer on the object or its children, then for a mesh
	/// renderer on the object itself, and returns null if neither exists.
	/// </summary>
	protected Material GetMaterial()
	{
		SkinnedMeshRenderer skinnedMeshRender = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skinnedMeshRender != null)
			return skinnedMeshRender.material;

		MeshRenderer meshRender = GameObject.GetComponent<MeshRenderer>();
		if(meshRender != null)
			return meshRender.material;
		
		return null;
	}
	
	public Color TintColor
	{
		get { return m_tintColor; }
		set
		{ 
			// Skips the material work when the colour is unchanged.
			if (m_tintColor.Equals(value))
				return;
			m_tintColor = value;
			Material mat = GetMaterial();
			mat.color = value;
			// Sets both the main colour and the _TintColor property, so shaders reading either one
			// show the tint.
			mat.SetColor("_TintColor", value);
		}
	}
	
	public bool Targeted
	{
		get { return m_bTargeted; }
		set { m_bTargeted = value; }
	}
	
	public bool CollisionEnabled
	{
		get { return m_bCollisionEnabled; }
		set { m_bCollisionEnabled = value; }
	}
	
	public float Radius
	{
		get {return m_fRadius;}
		set {m_fRadius = value;}
	}
	
	public ESide Side
	{
		get{return m_eSide;}
		set{m_eSide = value;}
	}
	
	public float HealthNow
	{
		get{return m_fHealthNow;}
		set{m_fHealthNow = value;}
	}
	
	public float HealthMax
	{
		get{return m_fHealthMax;}
		set{m_fHealthMax = value;}
	}
	
	public float Height
	{
		get{return m_fHeight;}
		set{m_fHeight = value;}
	}
	
	public float DamageMult
	{
		get{return m_fDamageMult;}
		set{m_fDamageMult = value;}
	}
	
	public BoundingShape BoundingShape
	{
		get{return m_boundingShape;}
		set{m_boundingShape = value;}
	}
	
	public LinkedListNode<Model> SelectableNode
	{
		get{return m_selectableNode;}
		set{m_selectableNode = value;}
	}
	
	public int WarriorsAttackingCount
	{
		get{return m_nWarriorsAttackingCount;}
		set{m_nWarriorsAttackingCount = value;}
	}
}
