/*
 * Runs a top-down camera rig: the object carrying this script pans across the map and follows the
 * ground height, while the child camera m_cam zooms, pulls back as it rises and looks at m_target
 * every frame. Update drives everything in a fixed order: zoom, then an eased GoTo glide or key
 * and screen-edge panning, rotation input, a raycast floor for the zoom target, smoothed yaw and
 * pitch, and finally area clamping and height following. Other code reads instance, calls GoTo to
 * glide to a point and calls Load to restore a position and heading.
 */
using UnityEngine;

/// <summary>
/// Camera Controll
/// </summary>
public class CameraHolder : CachedMonoBehaviour
{
    public bool m_inDrag;
    /// <summary>
    /// Width in pixels of the band along each screen edge where the mouse pans the camera.
    /// </summary>
    public float m_cameraMovingBorderSize = 10f;
    public float m_moveSpeed = 50;
    public float m_scrollSpeed = 0.05f;
    /// <summary>
    /// Local height change per mouse-wheel notch; Update multiplies the wheel delta by it.
    /// </summary>
    public float m_zScrollStep = 0.1f;
    public float m_zScrollSpeed = 40;
    /// <summary>
    /// Clearance added above the ground hit when CheckCollisions raises m_targetY.
    /// </summary>
    public float m_minYOffset = 3;
    public float m_rotationSpeed = 120;
    /// <summary>
    /// The camera's local z becomes -y times this, so 0.75 at height 20 gives -15, used only when
    /// that is further back than m_camBaseZ.
    /// </summary>
    [Range(0, 2)]
    public float m_camZMul = 0.75f;
    [SerializeField] Transform m_target;
    [SerializeField]
    private Transform m_cam;
    [SerializeField] Terrain m_terrain;
    [SerializeField] Terrain m_waterTerrain;
    [SerializeField]
    private float m_heightSpeed = 1;
    [SerializeField]
    private bool m_limitedPosition = true;
    /// <summary>
    /// Pan rectangle for LimitPosition: the vector's x bounds world x and its y bounds world z.
    /// </summary>
    [SerializeField]
    private Vector2 m_limitedPositionMin = new Vector2(0, 0);
    [SerializeField]
    private Vector2 m_limitedPositionMax = new Vector2(240, 240);
    [SerializeField]
    private float m_goToSpeed = 5f;
    //data
    Vector3 m_oldPos;
    float m_yOffset = 0;
    /// <summary>
    /// Local camera height that the zoom step eases toward; the wheel sets it within 10..30 and
    /// CheckCollisions can raise it.
    /// </summary>
    float m_targetY = 0;
    /// <summary>
    /// Camera local z captured in Start, kept as the nearest z the pull-back may use.
    /// </summary>
    public float m_camBaseZ;
    /// <summary>
    /// Target yaw in degrees; input adds to it without wrapping and the holder turns toward it over
    /// several frames.
    /// </summary>
    float m_targetRotation = 0;
    bool m_inRotation;
    bool m_inGoToMovement;
    Vector3 m_goToPositionA;
    Vector3 m_goToPositionB;
    /// <summary>
    /// Total glide duration in seconds and time elapsed so far, both set by GoTo.
    /// </summary>
    float m_goToTime;
    float m_goToCurrTime;

    Vector3 m_lastMousePosition = Vector3.zero;

    /// <summary>
    /// Assigned in Start, so instance is null for any caller that runs before this object starts.
    /// </summary>
    static CameraHolder m_instance;
    public static CameraHolder instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Index order matters: 0 left, 1 forward, 2 right, 3 back, used by both key and edge panning.
    /// </summary>
    Vector3[] m_directions = new Vector3[]{ Vector3.left //left
                                          , Vector3.forward, Vector3.right, Vector3.back};

    void Start()
    {
        m_instance = this;
        // Seeds zoom target, base z and yaw target from the scene so the first frame does not
        // jump.
        m_targetY = m_cam.localPosition.y;
        m_camBaseZ = m_cam.localPosition.z;
        m_targetRotation = transform.localEulerAngles.y;
    }

    float m_targetHeight = 6f;

    /// <summary>
    /// Divides vertical middle-drag pixels before they change the pitch target; 2 halves the pitch
    /// speed.
    /// </summary>
    public float sens = 1f;

    public Vector3 m_mousePosMiddleButtonDown = Vector3.zero;
    public bool m_middleMouseDown;
    protected void Update()
    {
        // While the in-game menu is open no camera input or smoothing runs.
        if (MainGUI.instance.ingameMenuShowing)
            return;



        float yAdd = 0;
        m_yOffset = Input.mouseScrollDelta.y * m_zScrollStep;
        if (Mathf.Abs(m_yOffset) > 0)
        {
            // The wheel moves the target from the current height; with step 0.1, one notch at
            // height 20 gives 19.9, then it is clamped to 10..30.
            m_targetY = m_cam.transform.localPosition.y - m_yOffset;
            if (m_targetY < 10)
            {
                m_targetY = 10;
            }
            if (m_targetY > 30)
            {
                m_targetY = 30;
            }
        }

        yAdd = m_targetY - m_cam.transform.localPosition.y;
        // Closes a fraction of the gap each frame: gap -0.1, dt 0.02 and speed 40 move the camera
        // by -0.008.
        m_cam.position += new Vector3(0, yAdd * Time.deltaTime * m_zScrollSpeed / 10f, 0);

        {
            float camZ = -m_cam.transform.localPosition.y * m_camZMul;
            // Mathf.Min keeps the more negative z: height 20 and base -10 give -15, so the view
            // pulls back as it climbs.
            m_cam.localPosition = new Vector3(m_cam.localPosition.x, m_cam.localPosition.y, Mathf.Min(m_camBaseZ, camZ));
        }


        if (m_inGoToMovement)
        {
            m_goToCurrTime += Time.deltaTime;
            // A zero duration from GoTo gives t = 1 at once, ending the glide in one frame.
            float t = m_goToTime > 0 ? m_goToCurrTime / m_goToTime : 1;
            if (t >= 1)
            {
                t = 1 ;
                m_inGoToMovement = false;
            }
            // Quadratic ease-out makes the glide start fast and slow down near the destination.
            t = Easings.Interpolate(t, Easings.Functions.QuadraticEaseOut);
            this.position = Vector3.Lerp(m_goToPositionA, m_goToPositionB, t);
        }
        else
        {
            // Manual panning and key rotation are ignored while a GoTo glide runs.
            UpdateMoving();

            if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_ROTATE_R)))
            {
                m_targetRotation += m_rotationSpeed * Time.deltaTime;
                m_inRotation = true;
                if (Map.instance)
                    Map.instance.ResetPrevMousePosition();
            }
            if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_ROTATE_L)))
            {
                m_targetRotation -= m_rotationSpeed * Time.deltaTime;
                m_inRotation = true;
                if (Map.instance)
                    Map.instance.ResetPrevMousePosition();
            }
        }

        // Runs after this frame's height step, so a raised m_targetY takes effect from the next
        // frame.
        CheckCollisions();


        if (Input.GetMouseButtonDown(2))
        {
            CursorManager.instance.SetCursor(CursorManager.CursorType.ROTATION);
            m_middleMouseDown = true;
            m_mousePosMiddleButtonDown = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(2))
        {
            CursorManager.instance.ResetCursor();
            m_middleMouseDown = false;

            // A middle click moving under one pixel counts as a click rather than a drag and
            // resets the pitch target to 8.5.
            if (Vector3.Distance(Input.mousePosition, m_mousePosMiddleButtonDown) < 1)
                m_newX = 8.5f;
        }

        if (Input.GetMouseButtonDown(2))
        {
            // Seeding the last position on the press frame makes the first drag delta zero.
            m_lastMousePosition = Input.mousePosition;
        }

        if (Input.GetMouseButton(2))
        {
            float difference = Input.mousePosition.x - m_lastMousePosition.x;
            // Every 5 pixels of horizontal drag add one degree of target yaw, so 50 pixels turn 10
            // degrees.
            m_targetRotation += difference / 5f;
            m_inRotation = true;

            if (m_middleMouseDown)
            {
                float difference2 = (Input.mousePosition.y - m_lastMousePosition.y) / sens;
                if (difference2 != 0f)
                {
                    // Dragging up lowers the pitch target; the result is clamped to -35..30.
                    m_newX -= difference2;

                    if (m_newX <= -35f)
                        m_newX = -35f;

                    if (m_newX >= 30f)
                        m_newX = 30f;

                    m_prevX = m_newX;
                    m_inVRotation = true;
                }
            }


            m_lastMousePosition = Input.mousePosition;
        }

        if (m_inRotation)
        {
            // Comparing direction vectors instead of raw angles makes the gap independent of how
            // many full turns m_targetRotation has built up.
            Vector2 currV = new Vector2(HandyFunctions.Cos(transform.localEulerAngles.y), HandyFunctions.Sin(transform.localEulerAngles.y));
            Vector2 targetV = new Vector2(HandyFunctions.Cos(m_targetRotation), HandyFunctions.Sin(m_targetRotation));

            float aBetween = HandyFunctions.AngleBetweenVector(currV, targetV);

            // Within 0.2 the yaw snaps to the target and smoothing stops; otherwise it moves by
            // the gap times 10 per second.
            if (Mathf.Abs(aBetween) < 0.2f)
            {
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, m_targetRotation, transform.localEulerAngles.z);
                m_inRotation = false;
            }
            else
            {
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + aBetween * Time.deltaTime * 10f, transform.localEulerAngles.z);
            }
        }

        if (m_inVRotation)
        {
            float diff = HandyFunctions.SetAngleTo360(m_newX - transform.localEulerAngles.x);
            // diff2 is the same gap measured the other way round the circle, so a diff of 330
            // gives -30 and the shorter -30 is used.
            float diff2 = -(360f - diff);
            float multi = 0f;
            if (Mathf.Abs(diff) < Mathf.Abs(diff2))
                multi = diff;
            else
                multi = diff2;

            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x + multi * Time.deltaTime * 5f, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }

        // Aiming after all position and rotation changes keeps the camera on m_target this frame.
        m_cam.LookAt(m_target);

        LimitPosition();

        UpdateHeight();
    }

    void UpdateHeight()
    {
        // Follows whichever surface is higher, so over water the rig rides at the water level.
        m_targetHeight = Mathf.Max(m_terrain.SampleHeight(this.position), m_waterTerrain.SampleHeight(this.position));
        // Moves a fraction of the gap per frame: gap 2, dt 0.02 and speed 1 lift it by 0.04.
        float yAdd = (m_targetHeight - this.position.y) * Time.deltaTime * m_heightSpeed;
        this.position = new Vector3(this.position.x, this.position.y + yAdd, this.position.z);
    }

    void LimitPosition()
    {
        // With m_limitedPosition off the rig can pan anywhere.
        if (!m_limitedPosition)
            return;
        Vector3 pos = this.position;
        if (pos.x < m_limitedPositionMin.x)
            pos.x = m_limitedPositionMin.x;
        if (pos.x > m_limitedPositionMax.x)
            pos.x = m_limitedPositionMax.x;
        if (pos.z < m_limitedPositionMin.y)
            pos.z = m_limitedPositionMin.y;
        if (pos.z > m_limitedPositionMax.y)
            pos.z = m_limitedPositionMax.y;
        this.position = pos;
    }
    void UpdateMoving()
    {
        // Key and edge directions add, so holding left while the mouse sits on the left edge still
        // gives one unit after Normalize.
        Vector3 dir = DirectionFromKey() + DirectionFromBorder();
        // Normalize keeps diagonals as fast as straight moves and leaves a zero vector at zero.
        dir.Normalize();


        // Rotating by the target yaw rather than the current yaw makes forward match where the
        // view is heading.
        dir = Quaternion.AngleAxis(m_targetRotation, Vector3.up) * dir;


        // With m_moveSpeed 50 this is 0.5 per 1/60 s, about 30 units per second regardless of
        // frame rate.
        this.position = this.position + dir * m_moveSpeed/100f * Time.deltaTime * 60f;
    }

    Vector3 DirectionFromKey()
    {
        Vector3 dir = Vector3.zero;
        // Each direction accepts its key binding or the matching arrow key; opposite keys cancel
        // out.
        if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_LEFT)) || Input.GetKey(KeyCode.LeftArrow))
        {
            dir += m_directions[0]; //left
        }
        if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_FORWARD)) || Input.GetKey(KeyCode.UpArrow))
        {
            dir += m_directions[1];
        }
        if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_RIGHT)) || Input.GetKey(KeyCode.RightArrow))
        {
            dir += m_directions[2]; //right
        }
        if (Input.GetKey(KeyBindings.GetKeyCode(InputAction.CAMERA_BACKWARD)) || Input.GetKey(KeyCode.DownArrow))
        {
            dir += m_directions[3]; //back/-forward
        }
        if (!dir.Equals(Vector3.zero))
        {
            if (Map.instance)
                Map.instance.ResetPrevMousePosition();
        }
        return dir;
    }

    public void GoTo(Vector3 _position, float customSpeed = 0f)
    {
        m_inGoToMovement = true;
        m_goToPositionA = this.position;
        m_goToPositionB = _position;
        // The destination keeps the rig's current height, so only x and z glide while UpdateHeight
        // still adjusts y.
        m_goToPositionB.y = this.position.y;
        float speed = m_goToSpeed;
        if(customSpeed > 0)
        {
            speed = customSpeed;
        }
        // Duration is distance over speed: 20 units at speed 5 take 4 seconds; customSpeed
        // replaces m_goToSpeed only when positive.
        m_goToTime = (m_goToPositionB - m_goToPositionA).magnitude / speed;
        m_goToCurrTime = 0;
    }

    Vector3 DirectionFromBorder()
    {
        // No edge panning while the pointer is over the interface.
        if (MainGUI.instance.IsOverGUI())
            return Vector3.zero;

        Rect screenBorder = new Rect(0, 0, Screen.width, Screen.height);
        Rect innerBorder = new Rect(m_cameraMovingBorderSize, m_cameraMovingBorderSize, Screen.width - m_cameraMovingBorderSize * 2, Screen.height - m_cameraMovingBorderSize * 2);

        innerBorder.Contains(Input.mousePosition);
        screenBorder.Contains(Input.mousePosition);

        // Panning needs the mouse inside the screen but outside the inner rectangle, that is, in
        // the edge band.
        if (!innerBorder.Contains(Input.mousePosition) && screenBorder.Contains(Input.mousePosition))
        {
            Vector3 dir = Vector3.zero;
            if (Input.mousePosition.x <= m_cameraMovingBorderSize && Input.mousePosition.x >= -m_cameraMovingBorderSize)
            {
                dir += m_directions[0];
            }
            // Mouse y counts from the bottom, so the top band is measured as Screen.height minus
            // y; a corner adds two directions.
            if (Screen.height - Input.mousePosition.y <= m_cameraMovingBorderSize && Screen.height - Input.mousePosition.y >= -m_cameraMovingBorderSize)
            {
                dir += m_directions[1];//forward
            }
            if (Screen.width - Input.mousePosition.x <= m_cameraMovingBorderSize && Screen.width - Input.mousePosition.x >= -m_cameraMovingBorderSize)
            {
                dir += m_directions[2];//right
            }
            if (Input.mousePosition.y <= m_cameraMovingBorderSize && Input.mousePosition.y >= -m_cameraMovingBorderSize)
            {
                dir += m_directions[3];//back
            }
            return dir;
        }
        return Vector3.zero;
    }
    void CheckCollisions()
    {
        LayerMask floorMask = LayerMask.GetMask("floor", "graph_obstacle", "Default");

        RaycastHit hit;
        Vector3 rayPos = new Vector3(m_cam.transform.position.x, 100f, m_cam.transform.position.z);
        // Casts straight down from height 100 above the camera's x and z against floor, obstacle
        // and default layers.
        Physics.Raycast(rayPos, new Vector3(0, -1, 0), out hit, Mathf.Infinity, floorMask);
        // On a miss the hit has no collider and the target stays unchanged.
        if (hit.collider != null)
        {
            Debug.DrawRay(rayPos, new Vector3(0, -1, 0) * hit.distance);
            float minY = hit.point.y + m_minYOffset;
            // Only raises the zoom target, so the camera cannot zoom closer than m_minYOffset
            // above what lies below it.
            if (m_targetY < minY)
            {
                m_targetY = minY;
            }
        }
    }

    public void Load(Vector3 _position, float rotation)
    {
        position = _position;
        // Sets yaw only, zeroing pitch and roll; syncing m_targetRotation stops the smoothing from
        // turning it back.
        transform.localEulerAngles = new Vector3(0, rotation, 0);
        m_targetRotation = rotation;
    }

    public float targetRotation
    {
        get
        {
            return m_targetRotation;
        }
    }

    float m_prevX = 0f;
    /// <summary>
    /// Target pitch in degrees for the rig's x rotation, driven by vertical middle-drag and by a
    /// middle click.
    /// </summary>
    float m_newX = 0f;
    bool m_inVRotation = false;
}
