/*
 * Builds and draws a camera-facing ribbon behind every live projectile, one mesh per projectile
 * type. The constructor creates a TailRenderer for each EProjectile value. Each Render call
 * rebuilds that type's mesh from the projectiles' ballistic paths and draws it at once with
 * Graphics.DrawMeshNow. So Render has to run where immediate drawing is allowed.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProjectilesTailRenderer
{
  /// <summary>
  /// Pairs the reusable mesh with its material. The mesh keeps its buffers between frames, so they
  /// can be reused when the projectile count does not change.
  /// </summary>
  protected class TailRenderer
  {
		public Mesh m_mesh;
		public Material m_material;

    public TailRenderer(Texture2D texture)
    {
      m_mesh = new Mesh();

      // The texture may be null when the constructor's array has no entry for this type.
      m_material = new Material(Shader.Find("Mobile/Particles/Additive"));
      m_material.mainTexture = texture;
      m_material.color = Color.white;
    }
  }


  /// <summary>
  /// The constructor fills one entry per enum value. Render indexes it directly, so every
  /// EProjectile value needs an entry.
  /// </summary>
  protected Dictionary<EProjectile, TailRenderer> m_renderersDict = new Dictionary<EProjectile, TailRenderer>();


  public ProjectilesTailRenderer(Texture2D[] texProjectileTails)
  {
		foreach (EProjectile projectileType in System.Enum.GetValues(typeof(EProjectile)))
    {
			int nIndex = (int) projectileType;

      Texture2D texture = null;
      // The texture array is indexed by the enum's integer value. A shorter array leaves later
      // types untextured instead of throwing.
      if (nIndex < texProjectileTails.Length)
      {
        texture = texProjectileTails[nIndex];
      }

      TailRenderer renderer = new TailRenderer(texture);
      m_renderersDict.Add(projectileType, renderer);
    }
  }

  public void Render(ProjectilesManager projectilesManager, Vector3 vCameraPos)
  {
		foreach (EProjectile projectileType in System.Enum.GetValues(typeof(EProjectile)))
    {
      // Indexed for every enum value, so the manager's dictionary must hold a list for each type,
      // or this throws KeyNotFoundException.
      List<Projectile> projectilesList = projectilesManager.ProjectilesDict[projectileType];
      int nProjectilesCount = projectilesList.Count;

      if (nProjectilesCount == 0)
      {
        continue;
      }
      

      TailRenderer renderer = m_renderersDict[projectileType];

      Vector3[] vertices = null;
      Vector2[] uvs = null;
      int[] triangles = null;
      Color[] colors = null;


      // Buffers are reallocated only when the projectile count changes. Clear is needed first
      // because assigning a smaller vertex array while old triangles still reference higher
      // indices is rejected by Unity.
      if (renderer.m_mesh.vertices.Length != nProjectilesCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices)
      {
        renderer.m_mesh.Clear();

        vertices = new Vector3[nProjectilesCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
        uvs = new Vector2[nProjectilesCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
        triangles = new int[nProjectilesCount * Global.Consts.Battle.Particles.ProjectilesTail.TrianglePoints];
        colors = new Color[nProjectilesCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
      }
      else
      {
        vertices = renderer.m_mesh.vertices;
        uvs = renderer.m_mesh.uv;
        triangles = renderer.m_mesh.triangles;
        colors = renderer.m_mesh.colors;
      }


      // nPos1 and nPos2 are the left and right vertex slots of the current path position. They
      // advance by 2 across all projectiles, and the triangle indexing below assumes Vertices
      // equals 2 * PathPositions.
      int nProjectileIndex = 0;
      int nPos1 = 0;
      int nPos2 = 1;
      int nTriangleIndex = 0;

      foreach (Projectile projectile in projectilesList)
      {
        // The cross product of the horizontal flight direction and the camera-to-projectile vector
        // is perpendicular to both, so the ribbon's width faces the camera.
        Vector3 vNormalToCamera = Vector3.Cross(projectile.Balistics.HorizontalVector, (projectile.Balistics.Position - vCameraPos));
        Vector3 vN = vNormalToCamera.normalized;
        // Gameplay space uses z as height, so y and z are swapped into Unity space here and for
        // each path point.
        vN = new Vector3(vN.x, vN.z, vN.y);

        float fT = projectile.Balistics.Time / projectile.Balistics.ProjectileFlyTime;

        for (int i = 0; i < Global.Consts.Battle.Particles.ProjectilesTail.PathPositions; ++i)
        {
          float fT1 = fT;

          // Trailing distances are turned into a fraction of flight time. For example, a distance
          // of 2 at speed 10 with a fly time of 1 subtracts 0.2 from fT.
          if (i == 0)
          {
            fT1 -= Global.Consts.Battle.Particles.ProjectilesTail.TailStartDist / projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;
          }
          else
          {
            fT1 -= (Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist + Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * (i - 1)) / projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;
          }
          // Clamping pins tail points to the launch point early in flight and to the end point
          // once Time passes the fly time.
          fT1 = Mathf.Clamp01(fT1);


          Vector3 vBalPos = projectile.Balistics.GetPositionAtValue(fT1);
          vBalPos = new Vector3(vBalPos.x, vBalPos.z, vBalPos.y);

          // Half-width grows linearly with i. With 6 positions, i=0 gives 0.1 and i=5 gives about
          // 0.77.
          float size = 0.1f + 0.8f * i / Global.Consts.Battle.Particles.ProjectilesTail.PathPositions;

          vertices[nPos1] = vBalPos + vN * size;
          vertices[nPos2] = vBalPos - vN * size;

          // The table has six entries, so PathPositions above 6 throws. The pair nearest the
          // projectile is fully transparent, alpha peaks at the second pair, and it fades toward
          // the back.
          float fAlpha = new float[6] { 0f, 1f, 0.9f, 0.5f, 0.2f, 0.0f }[i];
          // Stays 1 until Time reaches the fly time, then falls linearly to 0 at TotalTime. For
          // example, fly 2, total 3, time 2.5 gives 0.5.
          float fInOutAlpha = 1 - (Mathf.Max(projectile.Balistics.Time, projectile.Balistics.ProjectileFlyTime) - projectile.Balistics.ProjectileFlyTime) / (projectile.Balistics.TotalTime - projectile.Balistics.ProjectileFlyTime);
          
          

          Color c = new Color(Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha, Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha, Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha, fAlpha * fInOutAlpha);
          colors[nPos1] = c;
          colors[nPos2] = c;


          // U is the horizontal distance covered at that point, so the texture is laid along the
          // path in world units. V spans the ribbon's width.
          float dist = fT1 * projectile.Balistics.ProjectileFlyTime * projectile.Balistics.HorizontalSpeed;
          uvs[nPos1] = new Vector2(dist, 0);
          uvs[nPos2] = new Vector2(dist, 1);


          nPos1+= 2;
          nPos2+= 2;
        }


        // Each quad joins pair i (nIndex, nIndex+1) to pair i+1 (nIndex+2, nIndex+3). Quads must
        // not exceed PathPositions - 1, or indices reach the next projectile's vertices.
        for (int i = 0; i < Global.Consts.Battle.Particles.ProjectilesTail.Quads; ++i)
        {
          int nIndex = nProjectileIndex * Global.Consts.Battle.Particles.ProjectilesTail.Vertices + i * 2;

          triangles[nTriangleIndex++] = nIndex;
          triangles[nTriangleIndex++] = nIndex + 1;
          triangles[nTriangleIndex++] = nIndex + 2;

          triangles[nTriangleIndex++] = nIndex + 2;
          triangles[nTriangleIndex++] = nIndex + 1;
          triangles[nTriangleIndex++] = nIndex + 3;
        }


        nProjectileIndex++;
      }


      // Vertices are assigned before triangles so the new indices are checked against the new
      // vertex count.
      renderer.m_mesh.vertices = vertices;
      renderer.m_mesh.uv = uvs;
      renderer.m_mesh.triangles = triangles;
      renderer.m_mesh.colors = colors;


      // Binds the material's first pass before the immediate draw. Vertices are already in world
      // space, so the mesh is drawn at the origin with no rotation.
      renderer.m_material.SetPass(0);
      Graphics.DrawMeshNow(renderer.m_mesh, Vector3.zero, Quaternion.identity);
    }
  }
}
