/// <summary>
/// Player input actions for the camera, building rotation and GUI visibility.
/// </summary>
public enum InputAction {
	CAMERA_FORWARD,
	CAMERA_BACKWARD,
	CAMERA_RIGHT,
	CAMERA_LEFT,
	
	ROTATE_BUILDING_R,
	ROTATE_BUILDING_L,
	
	CAMERA_ROTATE_L,
	CAMERA_ROTATE_R,

    SHOW_HIDE_INGAME_GUI,

}
