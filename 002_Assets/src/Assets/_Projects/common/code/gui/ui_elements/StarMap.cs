/*
 * Runs a sideways-scrolling carousel of 13 solar systems for the menu, with a row of page dots
 * under it. A full-screen touch entity turns finger drags into moves of the camera target and
 * turns releases into flings, while the d-pad steps one system at a time. Each update eases or
 * snaps the camera, passes it to every system through setPosition, re-picks the selected system,
 * stores it in Main.selectedSolarSystem and PlayerPrefs, and opens mission select when a system
 * reports a release. m_switchToSystem doubles as a flag: -1 means free touch scrolling, any other
 * value means a d-pad move is in progress.
 */
using UnityEngine;

public class StarMap : UiEntityBase {
	public bool m_hasBackButton;
	public MenuButton m_backButton;
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	
	public int m_selectedSystem;
	public int m_switchToSystem;
	
	/// <summary>
	/// Indexed 0 to 12; system 12 gets no lock sprite toggling, cannot be opened by a tap, and the
	/// d-pad stops before it.
	/// </summary>
	StarMapSystem[] m_systems;
	int[] m_pageMarkers;
	
	/// <summary>
	/// Finger currently dragging the map, or -1 when no drag is active.
	/// </summary>
	public int m_fingerId;
	public float m_fingerTravelledDist;
	
	Vector2 m_camPos;
	Vector2 m_camTargetPos;
	/// <summary>
	/// Only x is used: while coasting it is added to the target each frame, and it decays by a
	/// factor of 0.75 per frame.
	/// </summary>
	Vector2 m_camSpeed;
	
	bool m_adminMode;
	bool m_demoMode;
	/// <summary>
	/// Per-frame drag speed with a short memory; it is halved every update and becomes the fling
	/// impulse on release.
	/// </summary>
	float cumSpeed;
	
	public StarMap(FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) {
		
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		
		m_selectedSystem = Main.selectedSolarSystem;
		m_switchToSystem = -1;
		
		// This start position lasts only until the first update, where the free-scroll branch
		// jumps the camera straight to the target.
		m_camPos = new Vector2(1000, -3000)*Main.m_globalSizeScale;
		m_camTargetPos = Vector2.zero;
		m_fingerId = -1;
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, Vector2.zero);
		if (m_entityId >= 0) {
			m_entityEngine.initEntityLogic(m_entityId, this);
			
			m_entityEngine.setEntityTouchRect(m_entityId, new Vector2(Screen.width, Screen.height), false);
			m_entityEngine.setEntityOrder(m_entityId, -10);
		}
		
		m_systems = new StarMapSystem[13];
		m_pageMarkers = new int[13];
		for (int i=0;i<=12;i++) {
			// Systems are spaced 470 * global scale / 2 apart, e.g. 235 units at scale 1.
			m_systems[i] = new StarMapSystem(i, new Vector2(i*470,0) * Main.m_globalSizeScale/2, m_entityEngine, m_spriteEngine, Main.m_menuScene.m_planetSpriteEngine, m_fontEngine);
		}

		createPageIndicator(new Vector2(0, -Screen.height*0.5f + 15*Main.m_globalSizeScale));
		focusOnSystem(m_selectedSystem, false);
		updatePageIndicator();
		m_adminMode = ((Main)Object.FindObjectOfType(typeof(Main))).AdminMode;
		m_demoMode = Main.IsDemoModeEnabled();
		m_systems[m_selectedSystem].setHighlightedWorld(true);

	}
	
	public StarMapSystem[] systems {
		get { return m_systems; }
	}
	
	/// <summary>
	/// Lock sprites are toggled only for locked systems 0 to 11; system 12 toggles its last-world
	/// text instead, which lives in the small font's sprite engine. Every page dot is toggled.
	/// </summary>
	public void showMapAndIndicator(bool show) {
		for (int i=0;i<=12;i++) {
			if (m_systems[i].IsLocked && i != 12)
			{
				m_spriteEngine.setSpriteVisibility(m_systems[i].m_lockFgSpriteId, show);
				m_spriteEngine.setSpriteVisibility(m_systems[i].m_lockBgSpriteId, show);
			}
			else if(i == 12)
			{
				Main.m_fontEngineSmall.m_spriteEngine.setSpriteVisibility(m_systems[i].m_textLastWorldSpriteId, show);
			}
			m_spriteEngine.setSpriteVisibility(m_pageMarkers[i], show);
		}
	}
	
	public void createPageIndicator (Vector2 pos) {
		float indicatorSpace = 18*Main.m_globalSizeScale;
		
		// Starting half of 12 gaps to the left centres the 13 dots on pos: at global scale 1 the
		// gap is 18, so the dots run from x-108 to x+108.
		Vector2 pos2 = new Vector2(-(indicatorSpace*12)/2, 0);
		
		for (int i=0;i<=12;i++) {
			m_pageMarkers[i] = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, pos + pos2, FrameData.get(SpriteFrame.PAGE_INDICATOR_2));
			m_spriteEngine.setSpriteScale(m_pageMarkers[i], Main.m_globalSizeScale*0.7f);
			pos = pos + new Vector2(indicatorSpace,0);
		}
		
	}
	
	public void updatePageIndicator () {
		for (int i=0;i<=12;i++) {
			if (i == m_selectedSystem) {
				m_spriteEngine.setSpriteFrame(m_pageMarkers[i], FrameData.get(SpriteFrame.PAGE_INDICATOR_1));
			} else {
				m_spriteEngine.setSpriteFrame(m_pageMarkers[i], FrameData.get(SpriteFrame.PAGE_INDICATOR_2));
			}
		}	
	}
	
	
	/// <summary>
	/// The order is: d-pad input, then drag or snap forces on the target, then clamping, camera
	/// movement and re-selection, then release handling and background parallax.
	/// </summary>
	public override void update() {
		
		if(m_systems[m_selectedSystem].canScroll)
		{
			handleController();	
		}

		//simple fling logic
		if (m_fingerId >= 0) {
			m_switchToSystem = -1;
			int touchId = FTouchManager.getTouchIdWithFingerId(m_fingerId);
			if (touchId >= 0) {
				// The touch delta is amplified 7 times. A fast drag (over 3 per frame) that has
				// travelled more than 20 cancels pending presses on every system, so a swipe does
				// not also open one.
				float speed = FTouchManager.m_touches[touchId].deltaPosition.x*7;
				m_camTargetPos.x += speed;
				
				cumSpeed += speed;
				m_fingerTravelledDist += speed;
				
				if (Mathf.Abs(speed) > 3 && Mathf.Abs(m_fingerTravelledDist) > 20) {
					for (int i=0;i<=12;i++) {
						m_systems[i].releaseTouch();
					}
				}		
			}
		} else {
			if (m_switchToSystem == -1) {
				m_camTargetPos.x += m_camSpeed.x;

				// Coasting snap: the system whose entity is nearest screen x 0 pulls the camera
				// speed by 2.5% of its offset each frame. For example, a system at x = 100 adds
				// -2.5, and with the 0.75 damping the map settles on it.
				float nearestDist = 99999;
				int nearestSystem = -1;
				for (int i=0;i<=12;i++) {
					Vector2 candidatePos = (Vector2)(m_systems[i].m_entityEngine.getEntityPosition(m_systems[i].m_entityId));
					float candidateDist = Mathf.Abs(candidatePos.x);
					
					if (candidateDist < nearestDist) {
						nearestSystem = i;
						nearestDist = candidateDist;
					}
				}
				
				Vector2 pos = (Vector2)(m_systems[nearestSystem].m_entityEngine.getEntityPosition(m_systems[nearestSystem].m_entityId));	
				float diffX = pos.x;
				m_camSpeed.x += -diffX * 0.025f;
			}
		}
		
		cumSpeed *= 0.5f;
		m_camSpeed *= 0.75f;
		
		if (m_switchToSystem != -1) {
			// The target may go 500 scaled units past the first and last system.
			m_camTargetPos.x = ToolBox.limitBetween(m_camTargetPos.x, -m_systems[12].m_offset.x-500*Main.m_globalSizeScale, 500*Main.m_globalSizeScale);

			if (m_camTargetPos != m_camPos) {
				Vector2 diff = m_camPos - m_camTargetPos;
				if (diff.sqrMagnitude > 1) {
					// D-pad moves ease in: each frame closes 10% of the gap, and once the gap is
					// within 1 unit squared the camera snaps exactly, so the equality test below
					// can end the move.
					m_camPos -= diff*0.1f;
				} else {
					m_camPos = m_camTargetPos;
				}
			
				for (int i=0;i<=12;i++) {
					m_systems[i].setPosition(m_camPos);
				}
			}
		
			// The selection is finalized only once the camera arrives. The highlight stays on only
			// when ControllerMapping.selectedButton equals the literal "m_selectedSystem".
			if (m_camTargetPos == m_camPos) {
				
				m_systems[m_selectedSystem].setHighlightedWorld(false);
				m_selectedSystem = findNearestSystem();
				m_systems[m_selectedSystem].setHighlightedWorld(ControllerMapping.selectedButton == "m_selectedSystem");
				Main.selectedSolarSystem = m_selectedSystem;
				m_switchToSystem = -1;
				PlayerPrefs.SetInt("selectedSolarSystem", Main.selectedSolarSystem);
				updatePageIndicator();
			}
		} else {
			m_camTargetPos.x = ToolBox.limitBetween(m_camTargetPos.x, -m_systems[12].m_offset.x-500*Main.m_globalSizeScale, 500*Main.m_globalSizeScale);
			
			if (m_camTargetPos != m_camPos) {
				Vector2 diff = m_camPos - m_camTargetPos;
				if (diff.sqrMagnitude > 1) {
					// In free scrolling the whole gap is removed at once, so the camera follows
					// the target in the same frame and the selection is re-picked whenever the
					// target changes.
					m_camPos -= diff;
				} else {
					m_camPos = m_camTargetPos;
				}
			
				for (int i=0;i<=12;i++) {
					m_systems[i].setPosition(m_camPos);
				}
			
			
				m_systems[m_selectedSystem].setHighlightedWorld(false);
				m_selectedSystem = findNearestSystem();
				m_systems[m_selectedSystem].setHighlightedWorld(ControllerMapping.selectedButton == "m_selectedSystem");
				Main.selectedSolarSystem = m_selectedSystem;
				m_switchToSystem = -1;
				PlayerPrefs.SetInt("selectedSolarSystem", Main.selectedSolarSystem);
				updatePageIndicator();
			}
		}
		
		// Only systems 0 to 11 are checked, so a release on system 12 does nothing here.
		for (int i=0;i<12;i++) {
			if (m_systems[i].wasReleased) {

				// Locked systems play the invalid sound, but admin mode still opens them; demo
				// mode treats every system as unlocked.
				if (m_systems[i].IsLocked && !m_demoMode) {
					Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);
					
					if(m_adminMode)
					{
						Main.selectedSolarSystem = i;
						Options.save();
						
						Main.m_menuScene.m_stateMachine.changeState(Main.m_menuScene.state_missionSelect);
					}
				} else {
					Main.selectedSolarSystem = i;
					Options.save();
					Main.m_soundEngine.playSound(AudioStorage.get(HSound.BUTTON_SELECT_GALAXY), 1.0f, false);
				
					Main.m_menuScene.m_stateMachine.changeState(Main.m_menuScene.state_missionSelect);
				}
			}
		}
		// The background scrolls at a fifth of the camera offset, for parallax.
		Main.m_menuScene.setMenuBgXOffset(m_camPos.x*0.2f);
		
	}
	
	
	
	
	public void focusOnSystem (int id, bool instant) {
		// The camera target is the negated offset (with a scaled 10-unit y adjustment), which is
		// why findNearestSystem computes -m_camTargetPos.x - m_offset.x as 0 for the focused
		// system.
		Vector2 target = m_systems[id].m_offset + new Vector2(0,-10)*Main.m_globalSizeScale;
		
		m_camTargetPos = -target;

		if (instant) {
			m_camPos = m_camTargetPos;
			for (int i=0;i<=12;i++) {
				m_systems[i].setPosition(m_camPos);
			}
		}
	}
	
	/// <summary>
	/// Uses the camera target rather than live entity positions, so it reports where the camera
	/// will settle. Ties go to the lower index.
	/// </summary>
	public int findNearestSystem () {
		int nearestSystem = -1;
		float nearestDist = 999999;
		for (int i=0;i<=12;i++) {
			float candidateDist = -m_camTargetPos.x - m_systems[i].m_offset.x;
			if (Mathf.Abs(candidateDist) < nearestDist) {
				nearestDist = Mathf.Abs(candidateDist);
				nearestSystem = i;
			}
		}
		return nearestSystem;
	}





	void scrollWorldController (int direction) {
		
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.PANEL_MOVE), 1.0f, false);
		
		// direction 1 (d-pad left) moves to the previous index and -1 to the next; the checks in
		// handleController keep the result within 0 to 11.
		m_switchToSystem = m_selectedSystem + (direction*-1);
		
		Vector2 target = m_systems[m_switchToSystem].m_offset + new Vector2(0,-10)*Main.m_globalSizeScale;
		m_camTargetPos = -target;
		
		// The selection changes at once, while update eases the camera toward the new target and
		// re-confirms the selection on arrival.
		m_systems[m_selectedSystem].setHighlightedWorld(false);
		m_selectedSystem = m_switchToSystem;
		m_systems[m_selectedSystem].setHighlightedWorld(true);
		Main.selectedSolarSystem = m_selectedSystem;
		
		PlayerPrefs.SetInt("selectedSolarSystem", Main.selectedSolarSystem);
		updatePageIndicator();		
	}

	void handleController () {
		// The early return when blocked at an edge also skips the right-press check for this
		// frame.
		if (ControllerMapping.isKeyDown("dpad_left", true)) {
			if (m_selectedSystem > 0) {
				scrollWorldController(1);
			} else {
				return;
			}
			
		}
		
		if (ControllerMapping.isKeyDown("dpad_right", true)) {
			// Right stops at 11, so system 12 cannot be reached with the d-pad.
			if (m_selectedSystem < 11) {
				scrollWorldController(-1);
			} else {
				return;
			}
			
			
		}
	}
	
	public override void destroy() {
		m_entityEngine.removeEntity(m_entityId);
		for (int i=0;i<=12;i++) {
			m_systems[i].destroy();
		}
	}
	
	public override void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId) {
		// While a popup is shown, every touch is ignored, so a drag in progress keeps its finger
		// id until a later event is handled.
		if (UiNotifications.popupOnScreen) {
			return;
		}
		
		if (touchStartedFromInside) {
			switch (eventType) {
				case TouchEventType.press: {

					// A press starts a drag; any other event ends it and turns the recent speed
					// into a fling.
					m_fingerId = FTouchManager.m_touches[touchId].fingerId;
					m_fingerTravelledDist = 0;
					} break;

				default: {

					m_fingerId = -1;
					m_fingerTravelledDist = 0;
		
					// For example, a release with cumSpeed 40 adds 60 to the camera speed.
					m_camSpeed.x += cumSpeed*1.5f;
					} break;
			}
		}
	}
}
