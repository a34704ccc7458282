/*
 * Runs a serialized UnityEvent when the Tooltip on the same object reports a click. By default it
 * fires straight from the tooltip's onClickToolTip event. With clickActionOnUp set, it fires only
 * when StartClick was called earlier and DoClickAction then finds the tooltip clicked. Hovering
 * plays a sound, muted while the tooltip is clicked or disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Button : MonoBehaviour {

	[SerializeField]
	UnityEvent clickAction;

    [SerializeField]
    bool clickActionOnUp = false;

	public bool playSoundOnClick = true;
	public bool playSoundOnClickEnter = true;
	public bool playSoundOnClickNotised = true;
    public bool playSoundOnClickDisabled = true;
    private bool startedClick = false;

    private void Start()
    {
        // Needs a Tooltip on this object; unless clickActionOnUp is set, the click action fires
        // whenever the tooltip reports a click.
        if (clickAction != null && !clickActionOnUp)
            GetComponent<Tooltip>().onClickToolTip += clickAction.Invoke;
    }

    public void StartClick()
    {
        startedClick = true;
    }

	public void DoClickAction()
	{
		if(GetComponent<Tooltip>().isClicked && startedClick && clickActionOnUp)
			clickAction.Invoke();

        // Cleared on every call, so a release with no matching StartClick never fires the action.
        startedClick = false;
	}

    public void OnPointEnter()
    {
        if (GetComponent<Tooltip>().isClicked && playSoundOnClick || !GetComponent<Tooltip>().isClicked && playSoundOnClickEnter || !GetComponent<Tooltip>().enabled && playSoundOnClickNotised || !GetComponent<Button>().enabled && playSoundOnClickDisabled)
            SoundManager.Instance().PlaySoundWithReference("onMouseOverButton", transform.position, volumeMultiply: ((GetComponent<Tooltip>().isClicked || GetComponent<Tooltip>().enabled == false) ? 0 : 1));
        
    }


}
