using UnityEngine;

/// <summary>
/// The player's key for each InputAction, kept in PlayerPrefs by action name. The arrow keys move
/// the camera too, whatever is bound (CameraHolder). KeyCode.None means unbound: the HUD toggle
/// starts unbound.
/// </summary>
public static class KeyBindings
{
    private const string SAVE_PREFIX = "KEY_BINDING_";

    public static KeyCode GetKeyCode(InputAction action)
    {
        return (KeyCode)PlayerPrefs.GetInt(SAVE_PREFIX + action.ToString(), (int)DefaultKeyCode(action));
    }

    public static void SetKeyCode(InputAction action, KeyCode key)
    {
        PlayerPrefs.SetInt(SAVE_PREFIX + action.ToString(), (int)key);
    }

    private static KeyCode DefaultKeyCode(InputAction action)
    {
        switch (action)
        {
            case InputAction.CAMERA_FORWARD: return KeyCode.W;
            case InputAction.CAMERA_BACKWARD: return KeyCode.S;
            case InputAction.CAMERA_RIGHT: return KeyCode.D;
            case InputAction.CAMERA_LEFT: return KeyCode.A;
            case InputAction.ROTATE_BUILDING_R: return KeyCode.X;
            case InputAction.ROTATE_BUILDING_L: return KeyCode.Z;
            case InputAction.CAMERA_ROTATE_L: return KeyCode.Q;
            case InputAction.CAMERA_ROTATE_R: return KeyCode.E;
            default: return KeyCode.None;
        }
    }
}
