/*
 * Gold stat variant that, after the base hover behaviour, shows the gold info again at the
 * element's local position and hides the info on mouse out.
 */
using UnityEngine;

public class StatGoldElementGUI : StatElemetGUI
{
	public override void MouseOver()
	{
		base.MouseOver();

		Vector3 position = GetComponent<RectTransform>().localPosition;

		InfoWindow.instance.ShowStatInfo(position, new Vector2(0f, 1f), InfoWindowType.STAT_GOLD_INFO);
	}

	public override void MouseOut()
	{
		base.MouseOut();
		InfoWindow.instance.HideInfo();
	}
}
