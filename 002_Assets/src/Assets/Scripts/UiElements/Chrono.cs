/*
 * Draws the mission chrono: a gradient bar over a grey backdrop, a timer background and border,
 * and three star icons. Awake sets up every sprite on four engines borrowed from the game scene,
 * using the first mission's objectives. Reset reloads the objectives for the selected mission and
 * restores the green bar and all stars. Each frame, Update shortens the bar from Timer.TimerValue
 * and steps from three to two to one star as two time objectives pass. hide and show switch the
 * whole widget off and on without losing the star state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chrono : MonoBehaviour
{
	private GameScene m_scene;
	private ChronoState m_chronoState;

	private FSpriteEngine m_gradientSpriteEngine;
	private FSpriteEngine m_gradientBackgroundSpriteEngine;
	private FSpriteEngine m_chronoSpriteEngine;
	private FSpriteEngine m_rabbidsHeadSpriteEngine;

	private int m_gradientSpriteId;
	private int m_backgroundGradientSpriteId;
	private int m_timerBgSpritieId;
	private int m_timerBorderSpritieId;

	private Vector2 m_pos;

	/// <summary>
	/// Timer value at which the bar turns orange and the first star is lost; taken from
	/// TimeObjectives[0].
	/// </summary>
	private float m_changeColorDelay;
	/// <summary>
	/// Timer value at which the bar reaches its limit, turns red and a second star is lost; taken
	/// from TimeObjectives[1].
	/// </summary>
	private float m_fullChronoDelay;

	private Vector2[] m_starPosition  = new Vector2[3];
	private int[] m_starSpriteIdsOn = new int[3];
	private int[] m_starSpriteIdsOff = new int[3];

	private List<GameDataBank.MissionTimeConfigurationClass> m_timeObjectives = new List<GameDataBank.MissionTimeConfigurationClass>();

	private Color m_green = ToolBox.getDoubleColor(83, 209, 1, 255);
	private Color m_orange = ToolBox.getDoubleColor(255, 209, 39, 255);
	private Color m_red = ToolBox.getDoubleColor(217, 14, 0, 255);

	private Color m_grey = ToolBox.getDoubleColor(128, 128, 128, 255);

	private void Awake()
	{
		m_scene = Main.m_gameScene;
		m_chronoSpriteEngine = m_scene.m_UIBackgroundSpriteEngine;
		m_gradientSpriteEngine = m_scene.m_gradientSpriteEngine;
		m_gradientBackgroundSpriteEngine = m_scene.m_gradientBackgroundSpriteEngine;
		m_rabbidsHeadSpriteEngine = m_scene.m_uiSpriteEngine;

		// Objectives of the first mission are used until Reset loads the selected one; the list
		// must hold at least two entries.
		m_timeObjectives = GameDataBank.Instance.MissionsConfiguration.SolarSystems[0].Missions[0].TimeObjectives;

		m_changeColorDelay = m_timeObjectives[0].TimeObjective;
		m_fullChronoDelay = m_timeObjectives[1].TimeObjective;

		float globalScale = Main.m_globalSizeScale * 0.5f;

		// Centred horizontally, 60 scaled units below the top of the screen, which puts the origin
		// at screen centre.
		m_pos = new Vector2(0, Screen.height * 0.5F - 60f * globalScale);

		m_starPosition[0] = new Vector2(-40, 30);
		m_starPosition[1] = new Vector2(0, 35);
		m_starPosition[2] = new Vector2(40, 30);

		for (int star = 0; star < 3; star++)
		{
			FFrame rabbidsHeadOn = FrameData.get(SpriteFrame.MENU1_MISSION_COMPLETE_RABBID_STAR_ON);
			FFrame rabbidsHeadOff = FrameData.get(SpriteFrame.MENU1_MISSION_COMPLETE_RABBID_STAR_OFF);

			// Each star has an "on" and an "off" sprite at the same spot; a lost star is shown by
			// making its "off" sprite visible over the "on" one.
			m_starSpriteIdsOn[star] = m_rabbidsHeadSpriteEngine.addSprite (m_pos + m_starPosition[star] * globalScale, rabbidsHeadOn);
			m_starSpriteIdsOff[star] = m_rabbidsHeadSpriteEngine.addSprite(m_pos + m_starPosition[star] * globalScale, rabbidsHeadOff);

			m_rabbidsHeadSpriteEngine.setSpriteScale(m_starSpriteIdsOn[star], 0.4f * globalScale);
			m_rabbidsHeadSpriteEngine.setSpriteScale(m_starSpriteIdsOff[star], 0.4f * globalScale);
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOff[star], false);

			// Given draw order 10 so it layers over the "on" sprite once made visible.
			m_rabbidsHeadSpriteEngine.setSpriteOrder(m_starSpriteIdsOff[star], 10);
		}
	

	    FFrame gradient = FrameData.get(SpriteFrame.CHRONO_GRADIENT);
		FFrame gradientBackground = FrameData.get(SpriteFrame.UIB_CHRONO_BG);


		m_gradientSpriteId = m_gradientSpriteEngine.addSprite(m_pos + new Vector2(0,-8) * globalScale, gradient);
		m_gradientSpriteEngine.setSpriteScale(m_gradientSpriteId, 1f * globalScale);
		m_gradientSpriteEngine.m_material.SetColor("_Emission", m_green);
		m_gradientSpriteEngine.m_material.SetColor("_Color", m_green);

		// The grey copy of the gradient stays behind the coloured one and marks how far the bar
		// can go.
		m_backgroundGradientSpriteId = m_gradientBackgroundSpriteEngine.addSprite(m_pos + new Vector2(0, -8) * globalScale, gradient);
		m_gradientBackgroundSpriteEngine.setSpriteScale(m_backgroundGradientSpriteId, 1f * globalScale);
		m_gradientBackgroundSpriteEngine.m_material.SetColor("_Emission", m_grey);
		m_gradientBackgroundSpriteEngine.m_material.SetColor("_Color", m_grey);

		m_timerBgSpritieId = m_chronoSpriteEngine.addSprite(m_pos, gradientBackground);
		m_chronoSpriteEngine.setSpriteScale(m_timerBgSpritieId, 1f * globalScale);

		FFrame timerBorder = FrameData.get(SpriteFrame.UIB_CHRONO_BORDER);
		m_timerBorderSpritieId = m_rabbidsHeadSpriteEngine.addSprite(m_pos, timerBorder);
		m_rabbidsHeadSpriteEngine.setSpriteScale(m_timerBorderSpritieId, 1f * globalScale);
	}

	public void Reset()
	{
		//remove stars
		for (int star = 0; star < 3; star++)
		{
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOff[star], false);
		}

		m_timeObjectives = GameDataBank.Instance.MissionsConfiguration.SolarSystems[Main.selectedSolarSystem].Missions[Main.selectedMission].TimeObjectives;

		m_changeColorDelay = m_timeObjectives[0].TimeObjective;
		m_fullChronoDelay = m_timeObjectives[1].TimeObjective;

		m_chronoState = ChronoState.ThreeStars;
		
		//reset chrono shader
		m_gradientSpriteEngine.m_material.SetColor("_Emission", m_green);
		m_gradientSpriteEngine.m_material.SetColor("_Color", m_green);
		// Example: change at 30 and full at 60 gives cutoff 1 - 0.5 = 0.5.
		m_gradientSpriteEngine.m_material.SetFloat("_Cutoff", 1 - Mathf.Lerp(0, 1.0f, m_changeColorDelay / m_fullChronoDelay));

		m_gradientBackgroundSpriteEngine.m_material.SetColor("_Emission", m_grey);
		m_gradientBackgroundSpriteEngine.m_material.SetColor("_Color", m_grey);
		// Same example gives 1 - 27/60 = 0.55.
		m_gradientBackgroundSpriteEngine.m_material.SetFloat("_Cutoff", 1 - m_changeColorDelay * 0.9f/ m_fullChronoDelay);
	}

	private void Update()
	{		
		// Timer progress scaled to at most 0.9. Example: full 60, timer 30 gives 0.45 and cutoff
		// 0.55; timer 60 or more is held at 0.9, cutoff 0.1.
		float value = Mathf.Lerp(0, 1.0f, Mathf.Min(0.9f, Timer.TimerValue * 0.9f / m_fullChronoDelay));		

		m_gradientSpriteEngine.m_material.SetFloat("_Cutoff", 1 - value);

		// Checking the state first makes this step run only once per reset.
		if (m_chronoState == ChronoState.ThreeStars && Timer.TimerValue >= m_changeColorDelay)
		{
			m_gradientSpriteEngine.m_material.SetColor("_Emission", m_orange);
			m_gradientSpriteEngine.m_material.SetColor("_Color", m_orange);
			m_chronoState = ChronoState.TwoStars;

			//remove 1 stars
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOff[2], true);
		}

		// An exact float compare works here because Mathf.Min returns 0.9f itself once the cap is
		// hit, and Lerp from 0 to 1 passes it through unchanged.
		if (m_chronoState == ChronoState.TwoStars  && value == 0.9f)
		{
			m_gradientSpriteEngine.m_material.SetColor("_Emission", m_red);
			m_gradientSpriteEngine.m_material.SetColor("_Color", m_red);

		
			m_chronoState = ChronoState.OneStar;
			
			//remove 1 stars
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOff[1], true);
		} 
	}

	public void hide()
	{
		m_chronoSpriteEngine.setSpriteVisibility(m_timerBgSpritieId,false, true);
		m_gradientSpriteEngine.setSpriteVisibility(m_gradientSpriteId, false, true);
		m_gradientBackgroundSpriteEngine.setSpriteVisibility(m_backgroundGradientSpriteId, false, true);


		m_chronoSpriteEngine.setSpriteVisibility(m_timerBgSpritieId, false, true);
		m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_timerBorderSpritieId, false, true);

		for (int star = 0; star < 3; star++)
		{
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOn[star], false, true);
			// Scale 0 rather than visibility hides "off" sprites, so their visibility, which
			// records which stars were lost, survives until show.
			m_rabbidsHeadSpriteEngine.setSpriteScale(m_starSpriteIdsOff[star], 0.0f);
		}
	}

	public void show()
	{
		m_chronoSpriteEngine.setSpriteVisibility(m_timerBgSpritieId, true, true);
		m_gradientSpriteEngine.setSpriteVisibility(m_gradientSpriteId, true, true);
		m_gradientBackgroundSpriteEngine.setSpriteVisibility(m_backgroundGradientSpriteId, true, true);

		m_chronoSpriteEngine.setSpriteVisibility(m_timerBgSpritieId, true, true);
		m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_timerBorderSpritieId, true, true);

		for (int star = 0; star < 3; star++)
		{
			m_rabbidsHeadSpriteEngine.setSpriteVisibility(m_starSpriteIdsOn[star], true, true);
			// Same value as 0.4 times the globalScale used in Awake.
			m_rabbidsHeadSpriteEngine.setSpriteScale(m_starSpriteIdsOff[star],0.4f * Main.m_globalSizeScale / 2f);
		}
	}	
}
