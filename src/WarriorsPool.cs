/*
 * Pools warriors of one type, with room for the per-type maximum. Allocation instantiates the
 * prefab, sets the type, side and a unit-radius collision circle, applies the default tint, scale
 * and animation speeds, and then hides the object. Activate shows the warrior, gives it a soul,
 * appends it to the world's warrior list and enables collision. Deactivate destroys the soul,
 * unlinks the warrior and hides it.
 */
using UnityEngine;



public class WarriorsPool : Pool< WarriorModel>
{
    //-----------------------------------------------------------------
    #region Fields

    protected World m_world;
    protected Gameplay m_gameplay;
    protected God m_god;
    protected SoulKeeper m_soulKeeper;

    protected GameObject m_prfbWarrior;
    /// <summary>
    /// Unknown until the constructor sets the pooled type.
    /// </summary>
    protected EWarrior m_eWarrior = EWarrior.Unknown;

    #endregion


    //-----------------------------------------------------------------
    #region Constructors

    public WarriorsPool( World world, Gameplay gameplay, God god, SoulKeeper soulKeeper, GameObject prfbWarrior, EWarrior eWarrior)
        : base( Global.Consts.Gameplay.Warriors.MaxCountPerType)
    {
        m_world = world;
        m_gameplay = gameplay;
        m_god = god;
        m_soulKeeper = soulKeeper;
        m_prfbWarrior = prfbWarrior;
        m_eWarrior = eWarrior;
    }

    #endregion


    //-----------------------------------------------------------------
    #region Methods

    public override WarriorModel AllocateNewDeactivated()
    {
        WarriorModel warriorModel = new WarriorModel();

        warriorModel.World = m_world;
        warriorModel.GameObject = (GameObject)Object.Instantiate( m_prfbWarrior);

        warriorModel.Warrior = m_eWarrior;
        warriorModel.Side = m_god.GetWarriorSide( m_eWarrior);
        warriorModel.BoundingShape = new BoundingCircle( new Vector2( warriorModel.Position.x, warriorModel.Position.y), 1.0f);

        SetWarriorResources( warriorModel);

        warriorModel.GameObject.SetActiveRecursively( false);

        return warriorModel;
    }

    protected void SetWarriorResources( WarriorModel warriorModel)
    {
        
        warriorModel.TintColor = Color.white;
        // The scale is set only here, at allocation. Activate resets the tint but keeps whatever
        // scale the model last had.
        warriorModel.Scale = m_god.GetWarriorDefaultScale( warriorModel.Warrior);

        m_god.ResetWarriorAnimationSpeeds( warriorModel);
    }

    public override void Activate( WarriorModel model)
    {
        model.GameObject.SetActiveRecursively( true);
        model.TintColor = Color.white;
        model.Soul = m_soulKeeper.CreateWarriorSoul( m_gameplay, model, m_god);
        // The node is kept so Deactivate can remove exactly this entry.
        model.WarriorNode = m_world.Warriors.List.AddLast( model);
        model.CollisionEnabled = true;
    }

    public override void Deactivate( WarriorModel model)
    {
        m_soulKeeper.DestroyWarriorSoul( model.Soul);
        model.Soul = null;

        m_world.Warriors.List.Remove( model.WarriorNode);
        model.WarriorNode = null;

        model.GameObject.SetActiveRecursively( false);
    }

    #endregion
}
