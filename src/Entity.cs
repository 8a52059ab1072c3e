/*
 * Defines base classes for game objects. Entity holds a World reference that can be assigned only
 * once. Entity2D keeps a screen-space rectangle in pixels, with y measured down from the top, plus
 * depth, scale, rotation in radians and colour, and builds a view matrix from them. Entity3D wraps
 * a Unity GameObject and maps game positions with Z up onto the transform's Y-up axes.
 */
using System;
using UnityEngine;

/// <summary>
/// Defines a basic abstract entity.
/// </summary>
public abstract class Entity
{
    // Backing variables.
    private World m_world;

    // Constructor
    public Entity() {}

    // Properties //////////////////////////////////////
    public World World
    {
        get { return m_world; }
        set
        {
            // Any assignment after a non-null one throws, even an assignment of null. Assigning
            // null first leaves the entity unset, so it can still be set later.
            if (m_world != null)
                throw new SystemException("World variable of entity should be set only once and by the world.");
            m_world = value;
        }
    }
};

public abstract class Entity2D : Entity
{
    // Attributes /////////////
    public const float DEFAULT_NO_SCALE = 1f;
    public const float DEFAULT_NO_ROTATION = 0f;
    public const float DEFAULT_FULLY_VISIBLE = 1f;

    // ---------------------------Variables-------------------------- //
    // Backing variables for entity property

    // Modified when scaling
    // These should be relative to center and original which means:
    // 1) Center pos always correct for current size
    // 2) Size doesn't depend on the current scale
    private Vector2 m_vCenterPos = new Vector2();    
    /// <summary>
    /// Width and height are the unscaled size. Scale is applied only when the matrix is built or
    /// during pixel alignment.
    /// </summary>
    private float m_nWidth;
    private float m_nHeight;

    // Modified when scaling or rotating
    private int m_eDepth;
    private float m_nScale = Entity2D.DEFAULT_NO_SCALE;
    private float m_nRotation = Entity2D.DEFAULT_NO_ROTATION;
    protected ScreenArea m_screenArea;

    // Modified when changing transparency
    protected Color m_colour = new Color(1f, 1f, 1f, 1f);

    // Properties //////////////////////////////////////
    public Vector2 CenterPos { get { return m_vCenterPos; } set { m_vCenterPos = value; } }
    public float Width { get { return m_nWidth; } set { m_nWidth = value; } }
    public float Height { get { return m_nHeight; } set { m_nHeight = value; } }

    public int Depth { get { return m_eDepth; } set { m_eDepth = value; } }
    public float Scale { get { return m_nScale; } set { m_nScale = value; } }
    public float Rotation { get { return m_nRotation; } set { m_nRotation = value; } }

    public Color Colour { get { return m_colour; } set { m_colour = value; } }
    public float Alpha
    {
        get
        {
            return m_colour.a;
        }
        set
        {
            m_colour.a = value;
        }
    }

    // Code //////////////////////////////////////////
    protected Entity2D() {}

    public void ResetScale()
    {
        m_nScale = Entity2D.DEFAULT_NO_SCALE;
    }
    
    public void ResetRotation()
    {
        m_nRotation = Entity2D.DEFAULT_NO_ROTATION;
    }
    
    /// <summary>
    /// Bounds are inclusive pixel coordinates, hence the +1. Left 0 and right 9 give a width of 10
    /// and a centre x of 5. Scale and rotation are reset so the rectangle matches the area exactly.
    /// </summary>
    public void ResizeToScreenPixelArea(float fLeft, float fTop, float fRight, float fBottom)
    {
        m_nWidth = fRight-fLeft+1f;
        m_nHeight = fBottom-fTop+1f;
        m_vCenterPos.x = fLeft + m_nWidth/2;
        m_vCenterPos.y = fTop + m_nHeight/2;
        
        ResetScale();
        ResetRotation();
    }

    public void ResizeToFullScreen()
    {
        // Inclusive bounds of 0 to width-1 give exactly Screen.width by Screen.height, centred on
        // the screen.
        ResizeToScreenPixelArea(0f, 0f, Screen.width - 1, Screen.height - 1);
    }
    /// <summary>
    /// Puts the edges on whole pixels. An odd scaled size needs a half-pixel centre, and an even
    /// size needs an integer centre. For example, width 5 with centre 10 moves to 10.5, giving
    /// edges at 8 and 13. Width 4 with centre 10.5 moves to 10, giving edges at 8 and 12. Other
    /// fractional centres, such as 10.25 with an odd width, are left unchanged.
    /// </summary>
    public void AllignPositionToPixels()
    {
        bool bHasOddWidth = Mathf.FloorToInt(Width * Scale) % 2 == 1;
        bool bHasOddHeight = Mathf.FloorToInt(Height * Scale) % 2 == 1;
        bool bHasIntX = CenterPos.x == Mathf.Floor(CenterPos.x);
        bool bHasIntY = CenterPos.y == Mathf.Floor(CenterPos.y);
        bool bXOddAndInt = bHasOddWidth && bHasIntX;
        bool bXEvenAndNotInt = !bHasOddWidth && !bHasIntX;
        bool bYOddAndInt = bHasOddHeight && bHasIntY;
        bool bYEvenAndNotInt = !bHasOddHeight && !bHasIntY;

        if (bXOddAndInt)
        {
            CenterPos = new Vector2(CenterPos.x + 0.5f, CenterPos.y);
        }
        else if (bXEvenAndNotInt)
        {
            CenterPos = new Vector2(Mathf.Floor(CenterPos.x), CenterPos.y);
        }

        if (bYOddAndInt)
        {
            CenterPos = new Vector2(CenterPos.x, CenterPos.y + 0.5f);
        }
        else if (bYEvenAndNotInt)
        {
            CenterPos = new Vector2(CenterPos.x, Mathf.Floor(CenterPos.y));
        }
    }

    public Matrix4x4 GetMatrixObjectToView()
    {
        Quaternion rot = new Quaternion();
	    // Rotation is stored in radians and negated, and Quaternion.eulerAngles takes degrees.
	    rot.eulerAngles = new Vector3(0.0f, 0.0f, -m_nRotation * Mathf.Rad2Deg);
        // Screen y grows downward, so the centre is flipped against Screen.height. A centre y of 0
        // maps to the top, Screen.height. Scale is uniform in x and y, with z kept at 1.
        Matrix4x4 transform = Matrix4x4.TRS(new Vector3(m_vCenterPos.x, Screen.height - m_vCenterPos.y), rot, new Vector3(m_nScale, m_nScale, 1.0f));
        return transform;
    }

    public ScreenArea ScreenArea { get { return m_screenArea; } set { m_screenArea = value; } }
};

public abstract class Entity3D : Entity
{
    protected GameObject m_gameObject;
    /// <summary>
    /// Cached from m_gameObject, and kept in step with it by the GameObject setter.
    /// </summary>
    protected Transform m_transform;

    // Modified when rotating
    protected float m_fRotation = 0f;
    /// <summary>
    /// Kept in game coordinates with Z as height, separately from the transform's swapped axes.
    /// </summary>
    protected Vector3 m_vPosition = Vector3.zero;

    // Properties //////////////////////////////////////
    public GameObject GameObject
    {
        get { return m_gameObject; }
        set
        {
            // The entity owns its GameObject, so the previous one is destroyed before a new one is
            // stored, and the cached transform follows it.
            if (m_gameObject) GameObject.Destroy(m_gameObject);
            m_gameObject = value;
            m_transform = (m_gameObject ? m_gameObject.transform : null);
        }
    }
    public Vector3 Position
    {
        get { return m_vPosition; }
        set
        {
            m_vPosition = value;
            // Game Y and Z are swapped when written to the Unity transform.
            m_transform.localPosition = new Vector3(value.x,value.z,value.y);
        }
    }

    public float Scale
    {
        // Averages the three local scale axes. ScaleUp reads and writes only the transform's z
        // scale, and ScaleSides only its x and y.
        get { return (m_transform.localScale.x + m_transform.localScale.y + m_transform.localScale.z) / 3f; }
        set { m_transform.localScale = new Vector3(value, value, value); }
    }
    public float ScaleUp
    {
        get { return m_transform.localScale.z; }
        set { m_transform.localScale = new Vector3(m_transform.localScale.x, m_transform.localScale.y, value); }
    }
    public float ScaleSides
    {
        get { return (m_transform.localScale.x + m_transform.localScale.y) / 2f; }
        set { m_transform.localScale = new Vector3(value, value, m_transform.localScale.z); }
    }

    public float Rotation
    {
        get
        {
            return m_fRotation;
        }
        set
        {
            // Rotation is in degrees about the transform's Y axis, with the existing x and z Euler
            // angles kept. Writing the same value again skips touching the transform.
            if (m_fRotation != value)
            {
                Quaternion rotation = m_transform.localRotation;
                Vector3 eulerRot = rotation.eulerAngles;
                rotation.eulerAngles = new Vector3(eulerRot.x, value, eulerRot.z);
                m_transform.localRotation = rotation;

                m_fRotation = value;
            }
        }
    }

    // Code //////////////////////////////////////////
    
    // Constructors
    public Entity3D()
    {
        // A placeholder GameObject keeps m_transform non-null from construction on. Assigning
        // GameObject later destroys this placeholder.
        m_gameObject = new GameObject();
        m_gameObject.name = "Dummy Entity3D() gameObject";
        m_transform = m_gameObject.transform;
    }
}
