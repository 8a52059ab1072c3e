/*
 * A central holder for one game world. It keeps the god, the active camera, the managers and the
 * entity pools, which the constructor leaves null and callers assign later through the setters.
 * The two entity lists are created up front and are shared by reference through read-only
 * properties, and callers change their contents. FindNearestModel picks the closest living model
 * from a given list.
 */
using UnityEngine;
using System.Collections.Generic;

public class World
{
    protected God						m_god;	
    protected SmartCamera				m_activeCamera;
    protected DeadWarriorSoulsManager	m_deadWarriorSoulsManager;
    protected SpellGlowManager   		m_spellGlowManager;

    // pools
    protected WorldRectangle2DManager	m_rectangles;
    protected WorldSprite2DManager		m_sprites;	
    protected WorldTextManager			m_texts;
    protected FlyingResourcesTexts	    m_flyingResourcesTexts;
    
    // lists
    private LinkedList<Model>	   		m_allSelectablesList	= new LinkedList<Model>();
    private List<Entity2D>		   		m_allRenderableEntities2DList = new List<Entity2D>();
    
    // new managers
    protected WorldModelManager 		m_models;
    protected WorldWarriorsManager 		m_warriors;
	protected WorldLevelObjManager      m_levelObjs;
	
	public World()
	{
	}
	
   	public God God
    {
        get { return m_god; }
        set { m_god = value; }
    }

    public LinkedList<Model> AllSelectablesList
    {
        get { return m_allSelectablesList; }
    }

    public List<Entity2D> AllRenderableEntities2DList
    {
        get { return m_allRenderableEntities2DList; }
    }
    
    public SmartCamera ActiveCamera
    {
        get { return m_activeCamera; }
        set { m_activeCamera = value; }
    }

    public DeadWarriorSoulsManager DeadWarriorSoulsManager
    {
        get { return m_deadWarriorSoulsManager; }
        set { m_deadWarriorSoulsManager = value; }
    }  
	
	public SpellGlowManager SpellGlowManager 
	{
		get{ return m_spellGlowManager; }
		set{ m_spellGlowManager = value; }
	}
	
	public WorldRectangle2DManager Rectangles 
	{
		get{ return m_rectangles; }
		set{ m_rectangles = value; }
	}	

	public WorldSprite2DManager Sprites 
	{
		get{ return m_sprites; }
		set{ m_sprites = value; }
	}	

	public WorldTextManager Texts 
	{
		get{ return m_texts; }
		set{ m_texts = value; }
	}
	
    public FlyingResourcesTexts FlyingResourcesTexts
    {
        get { return m_flyingResourcesTexts; }
        set { m_flyingResourcesTexts = value; }
    }
    
    public WorldModelManager Models
    {
        get { return m_models; }
        set { m_models = value; }
    }
    
    public WorldWarriorsManager Warriors
    {
        get { return m_warriors; }
        set { m_warriors = value; }
    }
    
    public WorldLevelObjManager LevelObjs
    {
        get { return m_levelObjs; }
        set { m_levelObjs = value; }
    }
    
	/// <summary>
	/// Compares squared distances in x and y only, so z is ignored and no square root is needed.
	/// Models with HealthNow at or below 0 are skipped, and on a tie the first model wins. It
	/// returns null for an empty list or one where every model is dead. For example, from (0,0), a
	/// model at (3,4) scores 25 and one at (1,1) scores 2, so the second is returned.
	/// </summary>
	public T FindNearestModel <T> (Vector2 vPosition, LinkedList<T> modelList)
		where T : Model
    {
        // Starting at float.MaxValue lets the first living model replace it on the first
        // comparison.
        float fShortestDistance = float.MaxValue; 
        T selectedModel = null;
        
        foreach (T model in modelList)
        {
        	if ( model.HealthNow <= 0) continue;
        	
        	Vector2 modelPos				= new Vector2(model.Position.x, model.Position.y);
        	Vector2 vDistanceFromModel 		= modelPos - vPosition;        	
        	
        	float fSquareDistanceFromModel	= vDistanceFromModel.sqrMagnitude;        // magnitude is sqrroot(x2+y2) sqrt is slow, but sqrmagnitude will do the compare just fine :)
			
        	if (fSquareDistanceFromModel < fShortestDistance)
			{
				fShortestDistance = fSquareDistanceFromModel;
				selectedModel = model;
			}
        }
        
        return selectedModel;
    }
    
}
