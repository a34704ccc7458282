/*
 * Fills the top bar with gold, food, stone, wood, mood, day and population texts from the game
 * managers. UpdateStats only asks the attached DelayUpdateCallback to start unless instant is
 * true; then it rebuilds those texts and resizes each text's parent to fit. The singleton is set
 * in Start, so it is null before then. Army counts are refreshed separately through
 * UpdateArmyStats.
 */
using UnityEngine;
using TMPro;

public class StatsGUI : MonoBehaviour
{
	static StatsGUI 	 m_instance;

	public static StatsGUI instance
	{
		get
		{
			return m_instance;
		}
	}

	public TextMeshProUGUI m_goldText;
	public TextMeshProUGUI m_moodText;
	public TextMeshProUGUI m_foodText;
	public TextMeshProUGUI m_peopleText;
	public TextMeshProUGUI m_armyText;
	public TMP_Text m_dayText;

	[Space(10.0f)]
	public TextMeshProUGUI m_stoneText;
	public TextMeshProUGUI m_woodText;


	Color m_redColor   = new Color(1.0f, 0.0f, 0.000f);
	Color m_foodColor  = new Color(0.768f,1.0f, 0.000f);
	Color m_goldColor  = new Color(1.0f, 0.9f, 0.000f);

	DelayUpdateCallback m_delayUpdateCallback;	

	void Start()
	{
		m_instance = this;

		m_delayUpdateCallback = GetComponent<DelayUpdateCallback>();
		m_delayUpdateCallback.updateOnce = true;
	}

	public void InitStats()
	{
		m_goldText.text   	= "-";
		m_moodText.text   	= "-";
		m_foodText.text   	= "-";
		m_peopleText.text 	= "-";
		m_armyText.text 	= "-";

		m_stoneText.text  = "-";
		m_woodText.text   = "-";
	}

	public void UpdateStats(bool instant = false)
	{
		if(!instant)
		{
			// The null-conditional skips the request if Start has not yet found the component.
			m_delayUpdateCallback?.StartUpdate();
			return;
		}

		// Zero or negative gold shows red; amounts are truncated toward zero, e.g. 12.9 shows 12.
		m_goldText.color = ResourceManager.instance.gold <= 0f ? m_redColor : m_goldColor;
		m_goldText.text = "<sprite name=ic_gold> " + ((int)ResourceManager.instance.gold).ToString();

		m_foodText.color = ResourceManager.instance.food <= 0f ? m_redColor : m_foodColor ;
		m_foodText.text = "<sprite name=ic_food> " + ((int)ResourceManager.instance.food).ToString();

		m_stoneText.text = "<sprite name=ic_stone> " + ((int)ResourceManager.instance.stone).ToString();
		m_woodText.text = "<sprite name=ic_wood> " + ((int)ResourceManager.instance.wood).ToString();

		// Mood is rounded, then classed: above 0 green with a plus sign and mood_ok, exactly 0
		// yellow with mood_bad, below 0 red with mood_bad, and -10 or lower red with mood_angry.
		// E.g. -10.4 rounds to -10 and shows angry.
		float mood = Mathf.RoundToInt(ResourceManager.instance.mood);
		string moodCol = "#00ff00";
		string moodSprite = "mood_ok";

		if (mood == 0)
		{
			moodCol = "#ffff00";
			moodSprite = "mood_bad";
		}
		else if (mood < 0)
		{
			moodCol = "#ff0000";
		}
		if (mood <= 0)
		{
			moodSprite = "mood_bad";
		}
		if (mood <= -10)
		{
			moodSprite = "mood_angry";
		}

		// At night the number is replaced by a sleep icon.
		if (SunAndMoon.instance.isDay == true)
		{
			if (mood > 0)
				m_moodText.text = "<sprite name=" + moodSprite + "> <color=" + moodCol + ">+" + mood.ToString() + "</color>";
			else
				m_moodText.text = "<sprite name=" + moodSprite + "> <color=" + moodCol + ">" + mood.ToString() + "</color>";
		}
		else
			m_moodText.text = "<sprite name=mood_sleep>";



		m_dayText.text = Localization.GetText("day") + " " + EnemyManager.instance.wave.ToString();
		
		// Limited games show wave over maxWave, e.g. 3/20; unlimited games show only the wave.
		if ( NewGameSettings.s_currentGameSettings.duration != GameDurationSetting.GD_UNLIMITED_DAYS )
			m_dayText.text += "/"  + EnemyManager.instance.maxWave.ToString();


		if ((WorkerManager.instance != null)&&(ResourceManager.instance != null))
		{
			m_peopleText.text = "<sprite name=ic_man> " + WorkerManager.instance.workerCount.ToString() + "/" + ResourceManager.instance.workerPlaces.ToString();
		}

		UpdateStatsSize();
	}

	private void UpdateStatsSize()
	{
		SetSize(m_goldText);
		SetSize(m_foodText);
		SetSize(m_stoneText);
		SetSize(m_woodText);
		SetSize(m_armyText);
		SetSize(m_peopleText);
		SetSize(m_moodText);
	}

	void SetSize(TextMeshProUGUI text)
	{
		// Resizes the text's parent, keeping its height, so each stat box widens or narrows to the
		// text's preferred width.
		RectTransform rect = text.transform.parent.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;
		rect.sizeDelta = new Vector2(text.preferredWidth, size.y);
	}

	public void UpdateArmyStats()
	{
		// Living warriors first, then the dead count in its own colour.
		m_armyText.text = "<sprite name=ic_units>" + Game.instance.AlivePlayerWarriors() + " /<color=#ffcc00>" + Game.instance.deadPlayerWariors.Count + "</color>";
	}
}
