using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's popups, one at a time from a queue: alerts, the exit confirmation, and tutorial texts that stay until
/// the player does what they ask. Main runs update() each frame; each scene hands over its UI entity engine.
/// </summary>
public static class UiNotifications
{
	private const float BUTTON_SCALE = 0.5f;
	private const float TEXT_SIZE = 1f;

	private class Popup
	{
		public PopupType type;
		public string title;
		public string text;
		public string button1Text;
		public string button2Text;
		public PopupAction action;
		public Action onButton1;
		public Action onButton2;
		public Action<bool> onDisplayChange;
		public Rect rect;
	}

	public static bool popupOnScreen = false;
	public static PopupType popupType = PopupType.Alert;
	// Ticks to wait before the next queued popup shows.
	public static int nextPopupTimer = 0;
	// Set by controller input: the second button (OK, stay) or the first button (cancel, leave) as if tapped.
	public static bool isOkPRessed = false;
	public static bool isCancelPRessed = false;
	public static bool isActiveTween = false;
	public static bool hideHand = false;
	public static MenuButton button1;
	public static MenuButton button2;

	// What the popup on screen (or hidden) waits for.
	public static PopupAction CurrentAction
	{
		get { return s_current != null ? s_current.action : PopupAction.None; }
	}

	// A popup is on screen, hidden, or waiting to show.
	public static bool IsPopupPending
	{
		get { return s_current != null || s_queue.Count > 0; }
	}

	private static FEntityEngine s_entityEngine;
	private static FSpriteEngine s_spriteEngine;
	private static List<Popup> s_queue = new List<Popup>();
	private static Popup s_current;
	private static bool s_hidden = false;
	private static string s_selectionBeforePopup;
	private static int s_backgroundSpriteId = -1;
	private static int s_textId = -1;
	private static int s_titleId = -1;
	private static int s_startBoughtBoosts;
	private static int s_startPowerLevel;
	private static int s_startRefills;

	/// <summary>
	/// A new scene's UI: popups of the last one are dropped.
	/// </summary>
	public static void setEntityEngine(FEntityEngine p_entityEngine)
	{
		s_queue.Clear();
		s_current = null;
		s_hidden = false;
		popupOnScreen = false;
		button1 = null;
		button2 = null;
		s_backgroundSpriteId = -1;
		s_textId = -1;
		s_titleId = -1;
		s_entityEngine = p_entityEngine;
	}

	public static void addPopupNotification(PopupType p_type, string p_title, string p_text, string p_button1Text, string p_button2Text, PopupAction p_action, bool p_showHand, Action p_onButton1 = null, Action p_onButton2 = null)
	{
		float width = 300f * Main.m_globalSizeScale;
		float height = 160f * Main.m_globalSizeScale;
		s_queue.Add(new Popup { type = p_type, title = p_title, text = p_text, button1Text = p_button1Text, button2Text = p_button2Text, action = p_action, onButton1 = p_onButton1, onButton2 = p_onButton2, rect = new Rect(-width * 0.5f, -height * 0.5f, width, height) });
	}

	/// <summary>
	/// A text in the given rectangle (its centre x, y from the screen's centre) that stays until the action is done.
	/// </summary>
	public static void AddTextUntilActionCompleted(string p_text, PopupAction p_action, bool p_showHand, string p_title, string p_buttonText, Action<bool> p_onDisplayChange, float p_x, float p_y, float p_width, float p_height)
	{
		s_queue.Add(new Popup { type = PopupType.TextWhileActionNotCompleted, title = p_title, text = p_text, button1Text = p_buttonText, action = p_action, onDisplayChange = p_onDisplayChange, rect = new Rect(p_x - p_width * 0.5f, p_y - p_height * 0.5f, p_width, p_height) });
	}

	public static void removePopupNotification()
	{
		if (s_current == null)
		{
			return;
		}
		Popup closed = s_current;
		if (ControllerMapping.selectedButton == "button1" || ControllerMapping.selectedButton == "button2")
		{
			// the keys' highlight goes back to where it was before the popup's buttons
			ControllerMapping.selectedButton = s_selectionBeforePopup;
		}
		hideVisuals();
		s_current = null;
		popupOnScreen = false;
		FDebug.Log("Popup closed: " + closed.text);
		if (closed.onDisplayChange != null)
		{
			closed.onDisplayChange(false);
		}
	}

	/// <summary>
	/// Drops the tutorial texts (the one on screen, and those waiting): the throw they were for is over.
	/// </summary>
	public static void removeTextsUntilActionCompleted()
	{
		s_queue.RemoveAll(p => p.type == PopupType.TextWhileActionNotCompleted);
		if (s_current != null && s_current.type == PopupType.TextWhileActionNotCompleted)
		{
			// hidden (under the pause) or not: its visuals go, and its owner hears it is gone
			s_hidden = false;
			removePopupNotification();
		}
	}

	public static void hideCurrentPopup()
	{
		if (s_current != null && !s_hidden)
		{
			s_hidden = true;
			hideVisuals();
		}
	}

	public static void showCurrentPopup()
	{
		if (s_current != null && s_hidden)
		{
			s_hidden = false;
			showVisuals();
		}
	}

	public static void update()
	{
		if (s_entityEngine == null)
		{
			return;
		}
		if (s_current == null)
		{
			if (nextPopupTimer > 0)
			{
				nextPopupTimer--;
			}
			else if (s_queue.Count > 0)
			{
				show(s_queue[0]);
				s_queue.RemoveAt(0);
			}
			return;
		}
		if (s_hidden)
		{
			return;
		}
		if (s_current.type == PopupType.TextWhileActionNotCompleted)
		{
			if (isActionCompleted(s_current.action))
			{
				removePopupNotification();
			}
			return;
		}
		bool first = isCancelPRessed || (button1 != null && button1.wasReleased);
		bool second = !first && (isOkPRessed || (button2 != null && button2.wasReleased));
		isOkPRessed = false;
		isCancelPRessed = false;
		if (!first && !second)
		{
			return;
		}
		Popup pressed = s_current;
		removePopupNotification();
		if (first && pressed.type == PopupType.ExitConfirmation)
		{
			Application.Quit();
		}
		else if (first && pressed.onButton1 != null)
		{
			pressed.onButton1();
		}
		else if (second && pressed.onButton2 != null)
		{
			pressed.onButton2();
		}
	}

	private static void show(Popup p_popup)
	{
		s_current = p_popup;
		s_selectionBeforePopup = ControllerMapping.selectedButton;
		s_hidden = false;
		popupOnScreen = true;
		popupType = p_popup.type;
		isOkPRessed = false;
		isCancelPRessed = false;
		s_startBoughtBoosts = Options.tracking_shop_boughtBoostCount;
		s_startPowerLevel = Options.stat_powerLevel;
		s_startRefills = Main.m_gameScene.NbOfRefill;
		if (p_popup.onDisplayChange != null)
		{
			p_popup.onDisplayChange(true);
		}
		showVisuals();
		FDebug.Log("Popup " + p_popup.type + ": " + p_popup.text);
	}

	private static FSpriteEngine currentSpriteEngine()
	{
		return Main.m_sceneManager.getCurrentScene() == Main.m_gameScene ? Main.m_gameScene.m_uiSpriteEngine3 : Main.m_menuScene.m_uiSpriteEngine3;
	}

	private static void showVisuals()
	{
		Popup p = s_current;
		s_spriteEngine = currentSpriteEngine();
		FFontEngine font = Main.m_fontEngineSmall;
		Vector2 centre = p.rect.center;
		s_backgroundSpriteId = s_spriteEngine.addSprite(centre, FrameData.get(SpriteFrame.MENU_PANEL_TILE));
		s_spriteEngine.setSpriteDimensions(s_backgroundSpriteId, p.rect.width, p.rect.height);
		s_spriteEngine.setSpriteOrder(s_backgroundSpriteId, 900, true);
		if (!string.IsNullOrEmpty(p.title))
		{
			s_titleId = font.createString(p.title, new Vector2(centre.x, p.rect.yMax - 20f * Main.m_globalSizeScale), TEXT_SIZE * Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER);
		}
		s_textId = font.createTextBox(p.text ?? string.Empty, new Vector2(centre.x, centre.y + (p.type == PopupType.TextWhileActionNotCompleted ? 0f : 25f * Main.m_globalSizeScale)), TEXT_SIZE * Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER, p.rect.width * 0.9f);
		if (p.type == PopupType.TextWhileActionNotCompleted)
		{
			return;
		}
		float buttonY = p.rect.yMin + 35f * Main.m_globalSizeScale;
		bool two = !string.IsNullOrEmpty(p.button2Text);
		button1 = createButton(p.button1Text, new Vector2(two ? centre.x - p.rect.width * 0.25f : centre.x, buttonY));
		if (two)
		{
			button2 = createButton(p.button2Text, new Vector2(centre.x + p.rect.width * 0.25f, buttonY));
		}
	}

	private static MenuButton createButton(string p_text, Vector2 p_position)
	{
		MenuButton button = new MenuButton(FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_BG), p_position, BUTTON_SCALE, s_entityEngine, s_spriteEngine, FAlign.CENTER, FAlign.CENTER);
		button.setOrder(1000);
		button.addText(p_text ?? string.Empty, Vector2.zero, TEXT_SIZE * Main.m_globalSizeScale, Main.m_fontEngineSmall);
		return button;
	}

	private static void hideVisuals()
	{
		if (s_backgroundSpriteId >= 0)
		{
			s_spriteEngine.removeSprite(s_backgroundSpriteId);
			s_backgroundSpriteId = -1;
		}
		if (s_textId >= 0)
		{
			Main.m_fontEngineSmall.removeStringWithAnchor(s_textId);
			s_textId = -1;
		}
		if (s_titleId >= 0)
		{
			Main.m_fontEngineSmall.removeStringWithAnchor(s_titleId);
			s_titleId = -1;
		}
		foreach (MenuButton button in new MenuButton[] { button1, button2 })
		{
			if (button != null)
			{
				button.removeText();
				button.destroy();
			}
		}
		button1 = null;
		button2 = null;
	}

	/// <summary>
	/// Whether the player has done what a tutorial text asks since it showed.
	/// </summary>
	private static bool isActionCompleted(PopupAction p_action)
	{
		switch (p_action)
		{
			case PopupAction.Touch:
				return FTouchManager.getFirstTouchId(TouchPhase.Began) >= 0;
			case PopupAction.RefillFuel:
				return Main.m_gameScene.NbOfRefill > s_startRefills;
			case PopupAction.BuyBoost:
				return Options.tracking_shop_boughtBoostCount > s_startBoughtBoosts;
			case PopupAction.LaunchFlyingRabbit:
				return Main.m_gameScene.m_flyingRabbid != null && Main.m_gameScene.m_flyingRabbid.m_hasBeenLaunched;
			case PopupAction.UpgradeBat:
				return Options.stat_powerLevel > s_startPowerLevel;
			case PopupAction.OpenShop:
				return GearShop.IsShopActive();
			case PopupAction.OpenInGameShop:
				// the in-game shop: the gear shop over the game, or the boost panel from a boost slot (what TUTO_SHOP asks)
				if (Main.m_gameScene.m_stateMachine == null)
				{
					return false;
				}
				GameState game = (GameState)Main.m_gameScene.state_game;
				return Main.m_gameScene.m_stateMachine.getCurrentState() == Main.m_gameScene.state_inGameGear
					|| (game.m_boostPanel != null && game.m_boostPanel.IsShown);
		}
		return false;
	}
}
