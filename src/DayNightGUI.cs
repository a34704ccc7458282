/*
 * Day/night HUD: it moves the day icon with the sun/moon cycle and drives an animator state. It
 * also shows a countdown text and toggles the enemy direction helpers together with the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DayNightGUI : MonoBehaviour {
	public enum AnimState {
		DAY, PERMA_NIGHT, NIGHT
	}

	[SerializeField] private Image m_dayIcon;
	[SerializeField] private Image m_phasePrc;
	[SerializeField] private SunAndMoon m_sunAndMoon;

	[SerializeField] private GameObject m_timerGO;
	[SerializeField] private Animator m_anim;
	[SerializeField] private TextMeshProUGUI m_timer;

	private bool m_canUpdatePrc = true;
	private AnimState m_animState;

	private int t;
	private int minutes;
	private int seconds;
	private int lastSeconds;
	private string secondsZero;

	public AnimState animState => m_animState;

	private void Start() {
		m_timer.text = string.Empty;
		ShowTimer(false);
	}

	private void Update() {
		float t = m_sunAndMoon.isDay ? 1 : -1;
		
		// Slides the icon right during the day and left at night, by its width times lerp. Width
		// 40 with lerp 0.5 at night gives x = -20.
		m_dayIcon.rectTransform.localPosition = new Vector3(m_dayIcon.rectTransform.rect.width * t * m_sunAndMoon.lerp, 0, 0);
	}

	public void Day() {
		// Animator "state" is 0 for day, 1 for permanent night and 2 for night.
		m_anim.SetInteger("state", 0);
		// Fill updates stay off after Day until EnablePrcUpdate is called.
		m_canUpdatePrc = false;
		m_animState = AnimState.DAY;
	}

	public void PermaNight() {
		m_anim.SetInteger("state", 1);
		m_timer.text = "-:-";
		m_animState = AnimState.PERMA_NIGHT;
		// Resetting lastSeconds lets the next UpdateTime with nonzero seconds overwrite the
		// placeholder.
		lastSeconds = 0;
	}

	public void Night() {
		m_anim.SetInteger("state", 2);
		m_animState = AnimState.NIGHT;
	}

	public void UpdateTime(float val, float time) {
		if (m_canUpdatePrc) 
			m_phasePrc.fillAmount = val;
		// Floors the time and splits it, so 125.7 shows as 2:05. The text is only rewritten when
		// the seconds value changes.
		t = Mathf.FloorToInt(time);
		minutes = t / 60;
		seconds = t % 60;
		if (lastSeconds == seconds)
			return;

		secondsZero = seconds < 10 ? "0" : "";
		m_timer.text = minutes.ToString() + ":" + secondsZero + seconds.ToString();

		lastSeconds = seconds;
	}

	public void ShowTimer(bool flag) {
		m_timerGO.SetActive(flag);

		if (flag) {
			EnemyManager.instance.ShowEnemyDirrection();
			AttackArrow.instance.Show();
		} else {
			EnemyManager.instance.HideEnemyDirrection();
			AttackArrow.instance.Hide();
		}

	}

	public void GoToAttackCell() {
		if (EnemyManager.instance != null && EnemyManager.instance.startCell != null) {
			CameraHolder.instance.GoTo(EnemyManager.instance.startCell.position, 100f);
		}
	}

	public void EnablePrcUpdate() {
		m_canUpdatePrc = true;
	}
}
