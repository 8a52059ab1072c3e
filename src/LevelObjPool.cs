/*
 * Pools level objects of one type, creating each scene object from the prefab once and reusing it.
 * AllocateNewDeactivated builds a hidden model with its shape and collision settings taken from
 * God. Activate shows the model, gives it a new soul and appends it to the world's level object
 * and selectable lists. Deactivate undoes those steps and hides it again.
 */
using UnityEngine;
using System.Collections.Generic;



public class LevelObjPool : Pool< LevelObjModel>
{
    protected World m_world;
    protected Gameplay m_gameplay;
    protected God m_god;
    protected SoulKeeper m_soulKeeper;

    protected GameObject m_prfbObj;
    protected ELevelObj m_eLevelObj;

    public LevelObjPool( World world, Gameplay gameplay, God god, SoulKeeper soulKeeper, GameObject prfbObj, ELevelObj eLevelObj, int nEstimatedMax)
        : base( nEstimatedMax)
    {
        m_world = world;
        m_gameplay = gameplay;
        m_god = god;
        m_soulKeeper = soulKeeper;

        m_prfbObj = prfbObj;
        m_eLevelObj = eLevelObj;
    }

    public override LevelObjModel AllocateNewDeactivated()
    {
        LevelObjModel model = new LevelObjModel();

        Quaternion quaternion = new Quaternion();
        // Houses and Chaos building places are created upright; every other type is rotated 270
        // degrees about X.
        if (m_eLevelObj == ELevelObj.House || m_eLevelObj == ELevelObj.BuildingPlaceChaos)
            quaternion.eulerAngles = new Vector3( 0.0f, 0.0f, 0.0f);
        else
            quaternion.eulerAngles = new Vector3( 270.0f, 0.0f, 0.0f);

        model.GameObject = (GameObject)Object.Instantiate( m_prfbObj, Vector3.zero, quaternion);
        model.GameObject.SetActiveRecursively( false);

        model.LevelObj = m_eLevelObj;
        model.Side = m_god.GetLevelObjSide( m_eLevelObj);
        model.Radius = m_god.GetLevelObjRadius( m_eLevelObj);
        model.Height = m_god.GetLevelObjHeight( m_eLevelObj);

        // Those two types get a flat circle and no collision. All other types get a sphere with a
        // third of their height and take part in collisions.
        if (m_eLevelObj == ELevelObj.House || m_eLevelObj == ELevelObj.BuildingPlaceChaos)
        {
            model.BoundingShape = new BoundingCircle( new Vector2( model.Position.x, model.Position.y), model.Radius);
            model.CollisionEnabled = false;
        }
        else
        {
            model.BoundingShape = new BoundingSphere( new Vector2( model.Position.x, model.Position.y), model.Height * 0.333f, model.Radius);
            model.CollisionEnabled = true;
        }

        return model;
    }

    public override void Activate(LevelObjModel model)
    {
        model.GameObject.SetActiveRecursively( true);
        model.Scale = 1.0f;
        model.TintColor = Color.white;
        model.Soul = m_soulKeeper.CreateLevelObjSoul( m_gameplay, model, m_god);
        // The returned nodes are kept so Deactivate can remove exactly these entries.
        model.LevelObjNode = m_world.LevelObjs.List.AddLast( model);
        model.SelectableNode = m_world.AllSelectablesList.AddLast( model);
    }

    public override void Deactivate(LevelObjModel model)
    {
        m_soulKeeper.DestroyLevelObjSoul( model.Soul);
        model.Soul = null;

        model.GameObject.SetActiveRecursively( false);

        m_world.LevelObjs.List.Remove( model.LevelObjNode);
        model.LevelObjNode = null;

        // Removed only when the model is still registered as selectable.
        if (model.SelectableNode != null)
        {
            m_world.AllSelectablesList.Remove( model.SelectableNode);
            model.SelectableNode = null;
        }
    }
}
