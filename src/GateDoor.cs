/*
 * A door with a small open/close state machine. OpenDoor and CloseDoor only set flags and reset
 * m_time. Update calls the virtual UpdateOpen and UpdateClose hooks every frame, and these are
 * empty here, so a subclass must animate the door. The subclass then calls OnOpened or OnClosed to
 * settle the state.
 */
using UnityEngine;

public class GateDoor : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_door;

    [SerializeField]
    protected Easings.Functions m_funcIn = Easings.Functions.QuarticEaseOut;

    /// <summary>
    /// The door starts fully open.
    /// </summary>
    protected bool m_opened = true;
    protected bool m_closed = false;

    protected bool m_opening = false;
    protected bool m_closing = false;

    protected float m_time = 0;

    public bool opened
    {
        // A door that is still opening already counts as open; one that is closing counts as
        // closed.
        get { return m_opening || m_opened; }
    }

    public virtual void OpenDoor()
    {
        // m_opened is left unchanged here; it becomes true only when OnOpened runs.
        m_closing = false;
        m_closed = false;

        m_opening = true;
        m_time = 0;
    }

    public virtual void CloseDoor()
    {
        m_closing = true;
        // m_closed is left unchanged here; it becomes true only when OnClosed runs.
        m_opened = false;

        m_opening = false;
        m_time = 0;
    }

    void Update()
    {
        // Both hooks run every frame; each subclass hook decides from the flags whether it has
        // work to do.
        UpdateOpen();
        UpdateClose();
    }

    protected void OnOpened()
    {
        m_closing = false;
        m_opening = false;

        m_opened = true;
        m_closed = false;
    }

    protected void OnClosed()
    {
        m_closing = false;
        m_opening = false;

        m_opened = false;
        m_closed = true;
    }

    protected virtual void UpdateOpen() { }

    protected virtual void UpdateClose() { }

}
