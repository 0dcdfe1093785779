/*
 * Runs the title-screen menu as a state. enter builds the top-level buttons, two pop-up submenus
 * stacked above their buttons, an animated logo, a background planet and the title character, and
 * starts the music. execute runs every frame: it moves a string selection key
 * (ControllerMapping.selectedButton) with the d-pad, turns A and back presses into the same
 * wasReleased flags the buttons expose, and then reacts to those flags by toggling submenus and
 * options or switching state. getMenuButton and getSubMenuButton turn keys into objects; the
 * "...Active" keys stand for the option and misc buttons while their submenu is open. While a
 * popup is on screen, the buttons and logo are hidden and the selection is folded back onto a
 * top-level button. exit destroys what enter built.
 */
using System;
using UnityEngine;

public class MainMenuState : State
{
	private string m_tvURL = "http://www.tv-channel.example";
	
	private MenuScene m_scene;

	private TitleScreenRabbid m_rabbid;
	private FEntityEngine m_entityEngine;
	private FSpriteEngine m_spriteEngine;
	private FSpriteEngine m_GoogleSpriteEngine;

	/// <summary>
	/// The parental lock and controller help buttons stay null when their feature is off at enter
	/// time, which is why execute null-checks them.
	/// </summary>
	TitleScreenSubmenu.TitleScreenSubmenuButton m_musicToggleButton;
	TitleScreenSubmenu.TitleScreenSubmenuButton m_sfxToggleButton;
	TitleScreenSubmenu.TitleScreenSubmenuButton m_parentalLockToggleButton;
	TitleScreenSubmenu.TitleScreenSubmenuButton m_controllerHelpButton;
	TitleScreenSubmenu.TitleScreenSubmenuButton m_infoButton;

	TitleScreenSubmenu.TitleScreenSubmenuButton m_achievementButton;
	TitleScreenSubmenu.TitleScreenSubmenuButton m_leaderboardButton;
	
	private MenuButton m_optionButton;
	private MenuButton m_tvButton;
	private MenuButton m_newsButton;
	private MenuButton m_playButton;
	private MenuButton m_miscButton;
	private MenuButton m_googleServices;
	
	int m_optionsEntityId;
	TitleScreenSubmenu m_optionsSubmenu;
	TitleScreenSubmenu m_miscSubmenu;
	
	/// <summary>
	/// Id of the logo sprite in m_spriteEngine; the submenu open and close tweens rotate the logo
	/// through this id.
	/// </summary>
	int m_logoSpriteId;

	private Planet m_planet;

	public FSpriteEngine SpriteEngine { get { return m_spriteEngine; } }
	public TitleScreenSubmenu.TitleScreenSubmenuButton ParentalLockToggleButton { get { return m_parentalLockToggleButton; } }
	public int LogoSpriteId { get { return m_logoSpriteId; } }

	public MainMenuState() {
	}
	
	/// <summary>
	/// Key under which ControllerMapping stores this screen's navigation table; getID looks up
	/// neighbours by it.
	/// </summary>
	private static string controllerStateName = "MainMenuState";

	public override void enter (IStatedObject _parent)
	{
		// Mappings are loaded before any button exists so the default selection key is known; the
		// matching MenuButton is only highlighted at the end of enter.
		Main.m_shortCutSpriteEngine.clear();

		ControllerMapping.loadControllerMappings (controllerStateName);
		ControllerMapping.selectedButton = ControllerMapping.getDefaultButton (controllerStateName);

		m_scene = Main.m_menuScene;
		
		m_spriteEngine = m_scene.m_titleScreenSpriteEngine;
		m_spriteEngine.clear();
		
		m_entityEngine = m_scene.m_uiEntityEngine;
		
		FFrame optionframe = FrameData.get(SpriteFrame.TS_OPTIONS);
		
		// Coordinates are relative to the screen centre. On a 1280x720 screen with scale 1, the
		// option button lands at (-640+40, -360+28) = (-600, -332), near the bottom-left corner.
		m_optionButton = new MenuButton(optionframe, new Vector2(((float)-Screen.width/2f) + 40f*Main.m_globalSizeScale, ((float)-Screen.height/2f) + 28f*Main.m_globalSizeScale), 0.50f, m_entityEngine, 
										m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
		m_optionButton.setOrder(200);
		m_optionButton.setPressedFrame(FrameData.get(SpriteFrame.OPTION_BUTTON_HIGHLIGHTED));
		
		FFrame playframe = FrameData.get(SpriteFrame.MENU1_PLAY_BUTTON);
		// On the set-top box the play button sits width/2 - 105*scale right of centre; otherwise
		// it sits 40*scale right of centre. Unlike the others, it draws on m_uiSpriteEngine.
		m_playButton = new MenuButton(playframe, new Vector2(Main.isAmazonSetTopBox?((float)Screen.width/2f) - 105f*Main.m_globalSizeScale:40f*Main.m_globalSizeScale, ((float)-Screen.height/2f) + 57f*Main.m_globalSizeScale), 0.50f, m_entityEngine, 
										m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
		m_playButton.setPressedFrame(FrameData.get(SpriteFrame.PLAY_BUTTON_HIGHLIGHTED));
		
		FFrame miscFrame = FrameData.get(SpriteFrame.EMPTY);
		m_miscButton = new MenuButton(miscFrame, new Vector2(Main.isAmazonSetTopBox?(-140f*Main.m_globalSizeScale):((float)Screen.width/2f) - 35f*Main.m_globalSizeScale, ((float)-Screen.height/2f) + 27f*Main.m_globalSizeScale), 0.50f, m_entityEngine, 
									  m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
		m_miscButton.setPressedFrame(FrameData.get(SpriteFrame.MISC_BUTTON_HIGHLIGHTED));
		// Starts inactive. updateButtonSelection only moves the selection onto buttons whose
		// active and isVisible flags are set.
		m_miscButton.setActive(false, false);
		


		/* --- Informations Submenu --- */
		FSpriteEngine UIBgSpriteEngine = Main.m_menuScene.m_UIBackgroundSpriteEngine;
		
		// The options submenu is anchored at the option button's finalPosition; the misc submenu
		// below uses originalPosition.
		m_optionsSubmenu = new TitleScreenSubmenu (m_entityEngine, m_spriteEngine, UIBgSpriteEngine, m_optionButton.finalPosition/*origin*/);
		FFrame optionBackground = FrameData.get(SpriteFrame.UIBG_OPTIONS_BACKGROUND);

		// SFX
		FFrame sfxButtonFrame = FrameData.get(SpriteFrame.TS_SFX);
		// First entry sits (frame height/2 - 5) * scale / 2 above the origin, for example (90/2 -
		// 5)/2 = 20 units at scale 1. Each later entry adds the previous entry's RealHeight, so
		// the entries stack upward.
		Vector2 localPos = (m_optionButton.activeFrame.height/2f - 5f) * Main.m_globalSizeScale/2f * Vector2.up;
		m_sfxToggleButton = m_optionsSubmenu.addButton(sfxButtonFrame, localPos);
		m_sfxToggleButton.addBackground (optionBackground, UIBgSpriteEngine, 20f, 0f);
		// setState shows the TS_OFF image, 5*scale lower, according to the saved preference. The
		// same call refreshes it after a toggle in execute.
		m_sfxToggleButton.setState (Options.pref_soundsOn, FrameData.get (SpriteFrame.TS_OFF), new Vector2 (0f, -5f*Main.m_globalSizeScale));
			// Music
		FFrame musicButtonFrame = FrameData.get(SpriteFrame.TS_SOUND);
		localPos += new Vector2(0, m_sfxToggleButton.RealHeight);
		m_musicToggleButton = m_optionsSubmenu.addButton(musicButtonFrame, localPos);
		m_musicToggleButton.addBackground (optionBackground, UIBgSpriteEngine, 0f, 0f);
		m_musicToggleButton.setState (Options.pref_musicOn, FrameData.get (SpriteFrame.TS_OFF), new Vector2 (0f, -5f*Main.m_globalSizeScale));

			// Parental Lock
		if(ParentalLockManager.Instance.ParentalCheckEnabled)
		{
			FFrame parentalLockToggleButtonFrame = FrameData.get(SpriteFrame.TS_LOCK_BUTTON);
			localPos += new Vector2(0, m_musicToggleButton.RealHeight);
			m_parentalLockToggleButton = m_optionsSubmenu.addButton(parentalLockToggleButtonFrame, localPos);
			m_parentalLockToggleButton.addBackground (optionBackground, UIBgSpriteEngine, 0f, 0f);
			m_parentalLockToggleButton.setState (Options.ParentalLock, FrameData.get (SpriteFrame.TS_OFF), new Vector2 (0f, -5f*Main.m_globalSizeScale));
		}

		// Information
		FFrame informationButtonFrame = FrameData.get(SpriteFrame.TS_INFO);
		localPos += new Vector2(0, ((ParentalLockManager.Instance.ParentalCheckEnabled) ? m_parentalLockToggleButton.RealHeight : m_musicToggleButton.RealHeight));
		m_infoButton = m_optionsSubmenu.addButton(informationButtonFrame, localPos);
		m_infoButton.addBackground (optionBackground, UIBgSpriteEngine, 0f, 10f);

	// Decided once per enter: a controller connected later gets no help entry until the state is
	// entered again. The Top placement below repeats this test to pick the last entry's height.
	if (ControllerMapping.isControllerConnected ()) {
			FFrame helpButtonFrame = FrameData.get (SpriteFrame.TS_CONTR_HELP);
			localPos += new Vector2 (0, m_infoButton.RealHeight);
			m_controllerHelpButton = m_optionsSubmenu.addButton (helpButtonFrame, localPos);
			m_controllerHelpButton.addBackground (optionBackground, UIBgSpriteEngine, 0f, 10f);
		}

			// Top
		FFrame informationOptionBackgroundTop = FrameData.get(SpriteFrame.UIBG_OPTIONS_TOP);
		localPos += new Vector2(0, ControllerMapping.isControllerConnected()?m_controllerHelpButton.RealHeight:m_infoButton.RealHeight);
		
		// Caps the stack just above the last entry. Both submenus start hidden and are toggled by
		// their buttons in execute.
		m_optionsSubmenu.addTop(informationOptionBackgroundTop, localPos);
		// Hidden at startup
		m_optionsSubmenu.setVisibility(false);
		
		/* --- Misc Submenu --- */
		m_miscSubmenu = new TitleScreenSubmenu (m_entityEngine, m_spriteEngine, UIBgSpriteEngine, m_miscButton.originalPosition/*origin*/);
		optionBackground = FrameData.get(SpriteFrame.UIBG_MISC_BACKGROUND);
		
		// Achievements
		FFrame achivementButtonFrame = FrameData.get(SpriteFrame.TS_ACHIEVEMENT);
		// localPos restarts from the misc button's frame, so this stack does not depend on how
		// many option entries were added.
		localPos = (m_miscButton.activeFrame.height/2f - 5f) * Main.m_globalSizeScale/2f * Vector2.up;
		m_achievementButton = m_miscSubmenu.addButton(achivementButtonFrame, localPos);
		m_achievementButton.addBackground (optionBackground, UIBgSpriteEngine, 20f, 0f);
		
		// Leaderboards
		FFrame leaderboardBackgroundFrame = FrameData.get(SpriteFrame.TS_LEADERBOARD);
		localPos += new Vector2(0, m_achievementButton.RealHeight);
		m_leaderboardButton = m_miscSubmenu.addButton(leaderboardBackgroundFrame, localPos);
		m_leaderboardButton.addBackground (optionBackground, UIBgSpriteEngine, 0f, 10f);
		
		// Top
		FFrame miscOptionBackgroundTop = FrameData.get(SpriteFrame.UIBG_MISC_TOP);
		localPos += new Vector2(0, m_leaderboardButton.RealHeight);
		m_miscSubmenu.addTop(miscOptionBackgroundTop, localPos);
		// Hidden at startup
		m_miscSubmenu.setVisibility(false);
		
		// Placed at a fixed offset from the main camera position; it is animated by update in
		// execute and removed in exit.
		m_rabbid = new TitleScreenRabbid(Main.m_mainCamTransform.position + new Vector3(180,150,375));
		m_rabbid.playAnimation();
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.PANEL_MOVE), 1f, false);

		FFrame logoFrame;
		
		// Logo frame picked by current language: French and Chinese have their own frames, and
		// every other language uses the default.
		if(Strings.currentLanguage == Language.Fr)
			logoFrame = FrameData.get(SpriteFrame.TS_LOGO_FR);
		else if(Strings.currentLanguage == Language.CHI)
			logoFrame = FrameData.get(SpriteFrame.TS_LOGO_CH);
		else
			logoFrame = FrameData.get(SpriteFrame.TS_LOGO);
		// Intro tweens: the logo starts at y = -Screen.height below view and moves to (-110,
		// 95)*0.5*scale = (-55, 47.5) at scale 1 in 0.125 s. It also scales from 0 to 0.233*scale
		// over 0.6 s with a bounce and rotates to 10 degrees on z.
		float logoFinalScale = 0.233f * Main.m_globalSizeScale;
		float logoScaleDeltaT = 0.6f;
		float logoTranslateDeltaT = 0.125f;
		float logoRotateDeltaT = logoTranslateDeltaT;
		Vector3 initialLogoPosition = new Vector3(0, -Screen.height, 0);
		Vector3 finalLogoPosition = new Vector2(-110f, 95f) * 0.5f * Main.m_globalSizeScale;
		m_logoSpriteId = m_spriteEngine.addSprite (initialLogoPosition, logoFrame);
		m_spriteEngine.setSpriteScale (m_logoSpriteId, logoFinalScale);
		m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), logoRotateDeltaT, 0f);
		m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.scale, TweenStyle.out_bounce, new Vector3(0f,0f,0f), new Vector3(logoFinalScale, logoFinalScale, logoFinalScale), logoScaleDeltaT, 0f);
		m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.position, TweenStyle.out_quad, initialLogoPosition, finalLogoPosition, logoTranslateDeltaT, 0f);

		
		m_spriteEngine.setSpriteOrder(m_logoSpriteId, -2, true);

		// Background planet built with empty names and zero values, then placed in the background
		// entity engine at z = -589 + 1178 = 589.
		m_planet = new Planet(string.Empty, string.Empty, Vector2.zero, string.Empty, m_scene.m_bgEntityEngine, 0.0f, 0.0f, 50.0f, false, false, 0, 0, 0, Vector2.zero, 0);
		m_scene.m_bgEntityEngine.setEntityPosition(m_planet.m_entityId, new Vector3(157, 539, -589+1178));

		// Music starts only on a fresh arrival, not when returning from the end of a game. The
		// first track plays once and the looping track is queued after it.
		if (!Main.CameFromGameEnd) {
			AudioStorage.playMusic(HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false);
			AudioStorage.enqueueMusic(HSound.CHILI_WITHOUTVOCALS_01, 0.2f, "loopMusic", true);
		}

		// The selected button is shown at 0.6 scale against the normal 0.5. This pairing is used
		// throughout the navigation code.
		if (ControllerMapping.isControllerConnected ()) {
			getMenuButton (ControllerMapping.selectedButton).setScale (0.6f);
			getMenuButton (ControllerMapping.selectedButton).setHighligtedBackground (true);
		}

		// Popup navigation table, used by handleExitConfirmation under the "UiNotifications" key.
		ControllerMapping.loadControllerMappings ("UiNotifications");
	}

	/// <summary>
	/// Maps a selection key to a top-level button. Both "...Active" variants map to the same button
	/// as the plain key, button1 and button2 come from the popup, and unknown keys give null. The
	/// m_googleServices key is honoured only when Main.isGoogleTv is false.
	/// </summary>
	private MenuButton getMenuButton(string button) {

		if (button == "m_playButton") {
			return m_playButton;
		} else if (button == "m_optionButton" || button == "m_optionButtonActive") {
			return m_optionButton;
		} else if (button == "m_miscButton" || button == "m_miscButtonActive") {
			return m_miscButton;
		} else if (button == "m_googleServices" && !Main.isGoogleTv) {
			return m_googleServices;
		} else if (button.Equals ("button1")) {
			return UiNotifications.button1;
		} else if (button.Equals ("button2")) {
			return UiNotifications.button2;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Removes the highlight from the previously selected button, then selects and highlights the
	/// new one. The new highlight is shown only with a controller connected. Shrinking back to 0.5
	/// and closing submenus are skipped on a frame with a key down, so a controller press does not
	/// undo itself.
	/// </summary>
	private void setSelectedButton(string selectedButton) {

		if (getMenuButton (ControllerMapping.selectedButton) != null) {
			getMenuButton (ControllerMapping.selectedButton).setHighligtedBackground (false);
			if (!Input.anyKeyDown) {
				getMenuButton (ControllerMapping.selectedButton).setScale (0.5f);
			}
		}
		ControllerMapping.selectedButton = selectedButton;
		getMenuButton (selectedButton).setHighligtedBackground (ControllerMapping.isControllerConnected ());
		// Removes any controller overlay left on a submenu entry.
		setOverlay (m_infoButton, false, FrameData.get (SpriteFrame.INFO_HIGHLIGHTED), Vector2.zero);
		if (!Input.anyKeyDown)
			setSubmenu ();
	}

	/// <summary>
	/// Closes each open submenu unless its own button was released this frame. This keeps it from
	/// fighting the toggle code at the end of execute, which handles that case.
	/// </summary>
	private void setSubmenu() {
		if (m_optionsSubmenu.IsVisible && !m_optionButton.wasReleased) {
			m_optionsSubmenu.setVisibility (false);
				m_optionButton.setHighligtedBackground (false);
			m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, -40f), new Vector3(0f, 0f, 10f), 0.2f, 0f);
		}
		if (m_miscSubmenu.IsVisible && !m_miscButton.wasReleased) {
			m_miscButton.setHighligtedBackground (false);
			m_miscSubmenu.setVisibility (false);
		}
	}

	/// <summary>
	/// Maps a key to a submenu entry. The parental lock entry has no key here, so controller
	/// overlays and A presses never reach it.
	/// </summary>
	private TitleScreenSubmenu.TitleScreenSubmenuButton getSubMenuButton(string button) {
	
		if (button == "m_sfxToggleButton") {
			return m_sfxToggleButton;
		} else if (button == "m_musicToggleButton") {
			return m_musicToggleButton;
		} else if (button == "m_infoButton") {
			return m_infoButton;
		} else if (button == "m_controllerHelpButton") {
			return m_controllerHelpButton;
		} else if (button == "m_achievementButton") {
			return m_achievementButton;
		} else if (button == "m_leaderboardButton") {
			return m_leaderboardButton;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Highlight image laid over a submenu entry while the controller rests on it; unknown keys get
	/// the empty frame.
	/// </summary>
	private FFrame getHightlightButtonFrame(string button) {
		
		if (button == "m_sfxToggleButton") {
			return FrameData.get (SpriteFrame.SFX_HIGHLIGHTED);
		} else if (button == "m_musicToggleButton") {
			return FrameData.get (SpriteFrame.MUSIC_HIGHLIGHTED);
		} else if (button == "m_infoButton") {
			return FrameData.get (SpriteFrame.INFO_HIGHLIGHTED);
		} else if (button == "m_controllerHelpButton") {
			return FrameData.get (SpriteFrame.CONTROLLER_HELP_HIGHLIGHTED);
		} else if (button == "m_achievementButton") {
			return FrameData.get (SpriteFrame.ACH_HIGHLIGHTED);
		} else if (button == "m_leaderboardButton") {
			return FrameData.get (SpriteFrame.LEADERBOARD_HIGHLIGHTED);
		} else {
			return FrameData.get(SpriteFrame.EMPTY);
		}
	}

	/// <summary>
	/// Static id of the single overlay sprite; hiding removes whichever id is stored here. A show
	/// must therefore be paired with a hide before the next show, and exit resets it because it
	/// outlives the state.
	/// </summary>
	private static int offImageId;
	private void setOverlay(TitleScreenSubmenu.TitleScreenSubmenuButton button, bool visible, FFrame offFrame, Vector2 offset) {

		// Overlays exist only for controller navigation; without a connected controller this does
		// nothing.
		if (!ControllerMapping.isControllerConnected ()) {
			return;
		}

		if (visible) {
			offImageId = button.m_button.addImage(offFrame, offset);
			// Order 50 draws the overlay above the button's own sprites.
			button.m_button.m_spriteEngine.setSpriteOrder(offImageId, 50, false);
		} else {
			button.m_button.m_spriteEngine.removeSprite(offImageId);
			offImageId = 0;
		}
	}

	/// <summary>
	/// Moves the highlight overlay one step in a direction. When the current key is a top-level
	/// "...Active" key it has no overlay to remove, so only the new one is added. A neighbour that
	/// is not a submenu entry leaves the overlay in place.
	/// </summary>
	void checkSubmenuOverlay(string dir) {

		string nextButton = ControllerMapping.getID (controllerStateName, ControllerMapping.selectedButton, dir);
		TitleScreenSubmenu.TitleScreenSubmenuButton nextSubMenuButton = getSubMenuButton (nextButton);
		Debug.Log ("Pim " + nextButton + " is null " + (nextSubMenuButton == null));
		if (nextSubMenuButton != null) {

			if (getSubMenuButton (ControllerMapping.selectedButton) != null) {
				setOverlay (getSubMenuButton (ControllerMapping.selectedButton), false, getHightlightButtonFrame (ControllerMapping.selectedButton), Vector2.zero);
			}

			setOverlay (nextSubMenuButton, true, getHightlightButtonFrame (nextButton), Vector2.zero);
		}
	}

	/// <summary>
	/// Handles one d-pad step. While a popup is up, only the exit confirmation reacts, through its
	/// own table. An empty neighbour from getID means there is no move in that direction.
	/// </summary>
	private void updateButtonSelection(string selectedButton, string direction) {

		if (UiNotifications.popupOnScreen) {
			if (UiNotifications.popupType == PopupType.ExitConfirmation) {
				handleExitConfirmation ("UiNotifications", direction);
			}
			return;
		}
		string nextButton = ControllerMapping.getID (controllerStateName, selectedButton, direction);

		if (nextButton != string.Empty) {

			Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1.0f, false);

			// Inside a submenu, or on an open submenu's button, the step moves the overlay.
			// Otherwise it moves the 0.6/0.5 scale and highlight between top-level buttons.
			if (selectedButton.Equals ("m_optionButtonActive") 
				|| selectedButton.Equals ("m_miscButtonActive")
				|| getSubMenuButton(selectedButton) != null) {


				checkSubmenuOverlay (direction);

			}  else {

				MenuButton nextMenuButton = getMenuButton (nextButton);

				if (nextMenuButton != null && nextMenuButton.active && nextMenuButton.isVisible) {

					getMenuButton (selectedButton).setScale (0.5f);
					getMenuButton (selectedButton).setHighligtedBackground (false);
					nextMenuButton.setScale (0.6f);
					nextMenuButton.setHighligtedBackground (true);
				}
				// Horizontal moves close open submenus; vertical ones may go into them.
				if (direction == "left" || direction == "right") {
					setSubmenu ();
				}
			}

			// The key changes only if the target is active and visible; otherwise the selection
			// stays where it was even though the sound played.
			if (
				(getSubMenuButton (nextButton) != null && getSubMenuButton (nextButton).m_button.active && getSubMenuButton (nextButton).m_button.isVisible)
			|| (getMenuButton (nextButton) != null && getMenuButton (nextButton).active && getMenuButton (nextButton).isVisible)
			)
				{
				ControllerMapping.selectedButton = nextButton;
			}
		}
	}


	/// <summary>
	/// The four directions are tested separately, so several can fire in one frame, each starting
	/// from the key the previous one left.
	/// </summary>
	private void handleController() {


		if (ControllerMapping.isKeyDown ("dpad_left", true)) {
			updateButtonSelection (ControllerMapping.selectedButton, "left");
		}
		if (ControllerMapping.isKeyDown ("dpad_right", true)) {
			updateButtonSelection (ControllerMapping.selectedButton, "right");
		}
		if (ControllerMapping.isKeyDown ("dpad_up", true)) {
			updateButtonSelection (ControllerMapping.selectedButton, "up");
		} 
		if (ControllerMapping.isKeyDown ("dpad_down", true)) {
			updateButtonSelection (ControllerMapping.selectedButton, "down");
		}

	


	}

	/// <summary>
	/// Moves the selection between the popup's button1 and button2, passing the 0.6 scale and
	/// highlight from the old button to the new one.
	/// </summary>
	private void handleExitConfirmation(string state, string key) {

		string selectedButton = ControllerMapping.selectedButton;
		string nextButton = ControllerMapping.getID (state, selectedButton, key);
		Debug.Log ("Uinotification controller  selectedButton " + selectedButton + " nextButton " + nextButton);


		if (nextButton != string.Empty) {
			MenuButton button = getMenuButton (selectedButton);
			button.setScale (0.5f);
			button.setHighligtedBackground (false);

			button = getMenuButton (nextButton);
			button.setScale (0.6f);
			button.setHighligtedBackground (true);
			ControllerMapping.selectedButton = nextButton;
		} 

	}

	public override void execute()
	{
		handleController ();

		// Drops the "...Active" key once its submenu is closed, so navigation uses the plain
		// button's entries again.
		if (!m_optionsSubmenu.IsVisible && ControllerMapping.selectedButton.Equals ("m_optionButtonActive")) {
			ControllerMapping.selectedButton = "m_optionButton";
		}

		if (!m_miscSubmenu.IsVisible && ControllerMapping.selectedButton.Equals ("m_miscButtonActive")) {

			ControllerMapping.selectedButton = "m_miscButton";
		}

		// A press: a submenu entry gets its wasReleased flag unless a popup is up. On top-level
		// keys during the exit popup, button2 means OK and button1 means cancel. The press sound
		// plays in both branches.
		if (ControllerMapping.isKeyDown ("buttonA", true)) {

			if (getSubMenuButton (ControllerMapping.selectedButton) != null && !UiNotifications.popupOnScreen) {
				getSubMenuButton (ControllerMapping.selectedButton).m_button.wasReleased = true;
				getSubMenuButton (ControllerMapping.selectedButton).m_button.playSound (true);

			} else if (getMenuButton (ControllerMapping.selectedButton) != null) {

				if (UiNotifications.popupOnScreen && UiNotifications.popupType == PopupType.ExitConfirmation) {

					if (ControllerMapping.selectedButton.Equals ("button2")) {
						UiNotifications.isOkPRessed = true;
					} else if (ControllerMapping.selectedButton.Equals ("button1")) {
						UiNotifications.isCancelPRessed = true;
					}
				} else if (!UiNotifications.popupOnScreen) {
					getMenuButton (ControllerMapping.selectedButton).wasReleased = true;
				}
				getMenuButton (ControllerMapping.selectedButton).playSound (true);
			}
		}

		// This runs before the toggle code below, so the "...Active" key takes over on the frame
		// after a submenu opens.
		if (m_optionsSubmenu.IsVisible && ControllerMapping.selectedButton.Equals ("m_optionButton")) {
			ControllerMapping.selectedButton = "m_optionButtonActive";
		} else if (m_miscSubmenu.IsVisible && ControllerMapping.selectedButton.Equals ("m_miscButton")) {
			ControllerMapping.selectedButton = "m_miscButtonActive";
		}

		// With a submenu open, back acts as a press on the owning button, and the toggle code
		// below then closes the submenu. If both submenus were open, the selection ends on the
		// misc button.
		if (m_optionsSubmenu.IsVisible || m_miscSubmenu.IsVisible) {
			// close sub menus
			if (Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown ("buttonB", true)) {
			
				if (m_optionsSubmenu.IsVisible) {
					ControllerMapping.selectedButton = "m_optionButton";

					m_optionButton.wasReleased = true;
				}

				if (m_miscSubmenu.IsVisible) {
					ControllerMapping.selectedButton = "m_miscButton";
					m_miscButton.wasReleased = true;
				}

				getMenuButton (ControllerMapping.selectedButton).setScale (0.6f);
				// Cleared so the same back press is not handled again next frame.
				Main.BACK_KEY_PRESSED = false;
				setOverlay (m_infoButton, false, FrameData.get (SpriteFrame.INFO_HIGHLIGHTED), Vector2.zero);
			}

		} else if (Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown("buttonB", true))  {
			 
			 // Without a submenu, back cancels an open exit popup. Otherwise it resets the
			 // selection to play and opens the exit confirmation.
			 if (UiNotifications.popupOnScreen) {
				if (UiNotifications.popupType == PopupType.ExitConfirmation) {
				 	UiNotifications.isCancelPRessed = true;
				 }
			 } else {
				Main.BACK_KEY_PRESSED = false;
				getMenuButton (ControllerMapping.selectedButton).setHighligtedBackground (false);
				setSelectedButton ("m_playButton");
		
				if(!UiNotifications.popupOnScreen)
				{
					UiNotifications.addPopupNotification(PopupType.ExitConfirmation, null, Strings.get (StringID.EXIT_CONFIRMATION_TEXT),
					                                     Strings.get (StringID.EXIT), Strings.get(StringID.RESUME), PopupAction.None, false, null, null);
				}
			}

		}

		// While a popup is up, selections inside a submenu fall back to the button that owns it.
		// The buttons and logo are hidden, and open submenus are closed with the logo rotated
		// back.
		if (UiNotifications.popupOnScreen) {
			// skip buttons
			if (ControllerMapping.selectedButton.Equals ("m_achievementButton")
				|| ControllerMapping.selectedButton.Equals ("m_leaderboardButton")
				|| ControllerMapping.selectedButton.Equals ("m_miscButton")) {
				ControllerMapping.selectedButton = "m_miscButton";
			}

			if (ControllerMapping.selectedButton.Equals ("m_sfxToggleButton")
			    || ControllerMapping.selectedButton.Equals ("m_musicToggleButton")
			    || ControllerMapping.selectedButton.Equals ("m_optionButton")
			    || ControllerMapping.selectedButton.Equals ("m_infoButton")
			    || ControllerMapping.selectedButton.Equals ("m_controllerHelpButton")) {
				ControllerMapping.selectedButton = "m_optionButton";
			}

			getMenuButton (ControllerMapping.selectedButton).setScale (0.6f);

			m_playButton.setVisibility(false);
			m_optionButton.setVisibility(false);
			m_miscButton.setVisibility(false);
			if (m_newsButton != null) {
				m_newsButton.setVisibility(false);
			}
			m_spriteEngine.setSpriteVisibility(m_logoSpriteId, false, false );

			if (m_optionsSubmenu.IsVisible) {
				m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3 (0f, 0f, (m_parentalLockToggleButton != null || m_controllerHelpButton != null) ? -60f : -42f), new Vector3 (0f, 0f, 10f), 0.2f, 0f);
				m_optionsSubmenu.setVisibility (false);
			}
			if (m_miscSubmenu.IsVisible) {
				m_miscSubmenu.setVisibility (false);
			}


		} else {
			// Visibility is restored every frame with no popup; this is what brings the menu back
			// after a popup closes.
			m_playButton.setVisibility(true);
			m_optionButton.setVisibility(true);
			m_miscButton.setVisibility(true);
			if (m_newsButton != null) {
				m_newsButton.setVisibility(true);
			}
			m_spriteEngine.setSpriteVisibility(m_logoSpriteId, true, false );
		}


		// The news button is created once news is available. On release it shows the news and
		// destroys itself, and it is recreated on a later frame if the manager still reports news.
		if (m_newsButton == null && WebNewsManager.getInstance() != null && WebNewsManager.getInstance().hasNews()) {
			m_newsButton = new MenuButton(FrameData.get(SpriteFrame.TS_INFO), new Vector2(((float)Screen.width/2f) - 35f*Main.m_globalSizeScale, ((float)Screen.height/2f) - 35f*Main.m_globalSizeScale), 0.50f, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER);
		} else if (m_newsButton != null && m_newsButton.wasReleased) {
			WebNewsManager.getInstance().showNews();
			m_newsButton.destroy();
			m_newsButton = null;
		}

		if (m_playButton.wasReleased) {
			m_scene.m_stateMachine.changeState(m_scene.state_solarSystemSelect);
		}

		// Toggles the options submenu and rotates the logo out of its way: 10 to -42 degrees on
		// opening and back on closing. rot is 42 in both branches of the condition.
		if (m_optionButton.wasReleased) {
			setSelectedButton ("m_optionButton");
			float rot = (m_parentalLockToggleButton != null || m_controllerHelpButton != null)?42f:42f;           
			
			if (m_optionsSubmenu.IsVisible) 
				{
					m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3 (0f, 0f, -rot), new Vector3 (0f, 0f, 10f), 0.2f, 0f);
					m_optionsSubmenu.setVisibility (false);
				} 
			else 
				{
					Debug.Log ("pim m_logoSpriteId " + m_logoSpriteId);
					m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3 (0f, 0f, 10f), new Vector3 (0f, 0f, -rot), 0.2f, 0f);
					m_optionsSubmenu.setVisibility (true);
				}

		}
		// On the set-top box the logo turns by 60 degrees when the options stack has an extra
		// entry, otherwise 42. Opening rotates it from 0 to -rot, and closing from -rot back to
		// 10.
		if (m_miscButton.wasReleased) {
			if (Main.isAmazonSetTopBox)
			{
				float rot = (m_parentalLockToggleButton != null || m_controllerHelpButton != null)?60f:42f;           
				
				m_spriteEngine.addTweenToSprite (m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3 (0f, 0f, m_miscSubmenu.IsVisible ? -rot : 0), new Vector3 (0f, 0f, m_miscSubmenu.IsVisible ? 10f : -rot), 0.2f, 0f);
			}
			setSelectedButton ("m_miscButton");

			if (m_miscSubmenu.IsVisible)
				m_miscSubmenu.setVisibility(false);
			else
				m_miscSubmenu.setVisibility(true);
		}
		
		// Toggles first, then rereads Options.pref_musicOn so the TS_OFF image matches the new
		// setting; the sound toggle below works the same way.
		if (m_musicToggleButton.m_button.wasReleased) {
			Main.toggleMusic (false);
			m_musicToggleButton.setState (Options.pref_musicOn, FrameData.get (SpriteFrame.TS_OFF),  new Vector2 (0f, -5f*Main.m_globalSizeScale));
		}
		
		if (m_parentalLockToggleButton != null && m_parentalLockToggleButton.m_button.wasReleased) {
			// The request goes to ParentalLockManager with a null argument; this state does not
			// refresh the button's image afterwards.
			ParentalLockManager.Instance.OnToggleParentalLockRequested(null);
		}
		
		if (m_sfxToggleButton.m_button.wasReleased) {
			Main.toggleSounds ();
			m_sfxToggleButton.setState (Options.pref_soundsOn, FrameData.get (SpriteFrame.TS_OFF), new Vector2 (0f, -5f*Main.m_globalSizeScale));
		}
		
		if (m_infoButton.m_button.wasReleased) {
			m_scene.m_stateMachine.changeState(m_scene.state_info);
		}

		if (m_controllerHelpButton != null && m_controllerHelpButton.m_button.wasReleased) {
			m_scene.m_stateMachine.changeState (m_scene.state_controllerHelp);
		}
		if (m_achievementButton.m_button.wasReleased) {
			AchievementManager.Instance.OpenAchievementsPanel();
		}
		if (m_leaderboardButton.m_button.wasReleased) {
			LeaderBoardManager.Instance.OpenLeaderBoardsPanel();
		}

		// Advances the title character's animation once per frame.
		m_rabbid.update();

	}
	
	/// <summary>
	/// Tears down what enter built, in reverse. offImageId is static and is reset so a stale id
	/// does not carry into the next visit. Input axes are reset so a press held while leaving does
	/// not reach the next state.
	/// </summary>
	public override void exit ()
	{
		offImageId = 0;
		m_optionButton.destroy();
		m_playButton.destroy();
		m_miscButton.destroy();
		if (m_newsButton != null) {
			m_newsButton.destroy();
			m_newsButton = null;
		}
		
		m_optionsSubmenu.destroy();
		m_miscSubmenu.destroy();
		
		m_musicToggleButton = null;
		m_sfxToggleButton = null;
		m_infoButton = null;
		m_controllerHelpButton = null;

		m_rabbid.destroy();
			
		Main.m_fontEngineSmall.clear();

		FTouchManager.flushTouches();
		m_spriteEngine.clear();
		m_planet.destroy();

		Input.ResetInputAxes ();
		
	}
}
