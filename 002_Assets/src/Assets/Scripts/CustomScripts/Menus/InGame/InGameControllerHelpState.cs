/*
 * Shows a full-screen controller help image over a tiled background while the game is paused, and
 * returns to the pause state on back. enter hides the in-game HUD and popup, builds the header bar
 * and calls generateControllerHelp, which draws both images through short-lived sprite engines and
 * keeps only their cloned GameObjects in fields. execute polls for back input and keeps both
 * images in front of the camera each frame. exit destroys the clones and header bar and shows
 * again the popup hidden in enter.
 */
using UnityEngine;

public class InGameControllerHelpState : State
{
	
	private GameScene m_scene;
	private MenuHeaderBar m_headerBar;
	private GameObject m_controllerImage;
	private GameObject m_backgroundImage;

    public InGameControllerHelpState()
	{
	}

	public override void enter(IStatedObject _parent)
	{
		m_scene = Main.m_gameScene;
		Main.m_shortCutSpriteEngine.clear();

		m_scene.GameChrono.hide();
		m_scene.MissionDescriptionBig.animateOut(false);
		m_scene.MissionDescriptionSmall.animateOut(false);
		
		m_scene.m_gameCamera.OnGamePaused();
		// The header bar supplies the back button polled in execute and is destroyed in exit.
		m_headerBar = new MenuHeaderBar(null, true, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall );
		
		AudioStorage.playMusic( HSound.BIGBANG_MAIN_FULLMIX, 1.0f, "firstMusic",false);
		
		generateControllerHelp();

		UiNotifications.hideCurrentPopup();
	}

	private void generateControllerHelp()
	{
		// The help image material depends on the current language; see getHelpMaterial.
		FSpriteEngine helpControllerSpriteEngine = new FSpriteEngine(getHelpMaterial(), Main.m_mainCam, 0, 30, 1024, 1024, true, false, Shader.Find("Transparent"));
		FSpriteEngine backGroundSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuBackgroundSheetMaterial, Main.m_mainCam, 0, 30, 1024, 1024, true, false, Shader.Find("Transparent"));

		int numPieces = 7;
		int spriteId;
		// Integer division centres the strip: with 7 pieces, 7 / 2 = 3, so the tiles sit at x =
		// -3072, -2048 … 3072, three 1024-wide tiles on each side of the centre one.
		float spaceX = -1024 * (numPieces / 2);

		spaceX = -1024 * (numPieces / 2);
		for(int i = 0; i < numPieces; i++)
		{
			spriteId = backGroundSpriteEngine.addSprite(new Vector3(spaceX, 0.0f), new FFrame(0, 0, 1024, 1024));
			backGroundSpriteEngine.setSpriteDimensions(spriteId, 1024.0f, 1024.0f);
			backGroundSpriteEngine.setSpriteColor(spriteId, Color.white);
			
			spaceX += 1024.0f;
		}

		numPieces = 1;
		// With one piece, 1 / 2 = 0, so the single help sprite is centred at x = 0.
		spaceX = -1024 * (numPieces / 2);
		spriteId = helpControllerSpriteEngine.addSprite(new Vector3(spaceX, 0.0f), new FFrame(0, 0, 1024, 1024));
		helpControllerSpriteEngine.setSpriteDimensions(spriteId, 1024.0f, 1024.0f);
		helpControllerSpriteEngine.setSpriteColor(spriteId, Color.white);

		// The engines are needed only until cloned; the clones are kept so execute can move them
		// and exit can destroy them.
		m_backgroundImage = backGroundSpriteEngine.cloneAsGameObject();
		m_controllerImage = helpControllerSpriteEngine.cloneAsGameObject();

		m_backgroundImage.name = "BackgroundImage";
		m_controllerImage.name = "ControllerImage";

		helpControllerSpriteEngine.destroy();
		backGroundSpriteEngine.destroy();
	}

	private Material getHelpMaterial()
	{
		// Any language without its own case, En included, falls to the English material; the as
		// cast yields null if the asset is missing or is not a Material.
		switch(Strings.currentLanguage)
		{
			case Language.En:
			default:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_EN") as Material;
			case Language.Fr:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_FR") as Material;
			case Language.It:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_IT") as Material;
			case Language.Ge:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_GE") as Material;
			case Language.Sp:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_SP") as Material;
			case Language.Br:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_BR") as Material;
			case Language.CHI:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_CHI") as Material;
			case Language.JPN:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_JPN") as Material;
			case Language.KOR:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_KOR") as Material;
			case Language.RUS:
				return Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_RUS") as Material;
		}
	}
	
	public override void execute()
	{
		// The header back button, the global back flag or the controller back key each return to
		// the pause menu; the global flag is cleared so the same press is not handled again.
		if (m_headerBar.m_backButton.wasReleased || Main.BACK_KEY_PRESSED || ControllerMapping.isControllerBackKeyPressed)
		{
			Main.BACK_KEY_PRESSED = false;
			m_scene.m_stateMachine.changeState(m_scene.state_pause);
		}

		m_scene.m_gameCamera.GamePausedUpdate(false, true, false);

		// Both images are placed 900 units along z from the camera each frame, so they stay in
		// view while the paused camera moves.
		m_controllerImage.transform.position = Main.m_mainCamTransform.position + new Vector3(0.0f, 0.0f, 900.0f);
		m_backgroundImage.transform.position = Main.m_mainCamTransform.position + new Vector3(0.0f, 0.0f, 900.0f);
	}

	public override void exit()
	{
        Object.Destroy(m_controllerImage);
        Object.Destroy(m_backgroundImage);

		m_headerBar.destroy();

		// Pending touches are discarded before control passes to the next state, and the popup
		// hidden in enter is shown again.
		FTouchManager.flushTouches();
		UiNotifications.showCurrentPopup();
	}

}
