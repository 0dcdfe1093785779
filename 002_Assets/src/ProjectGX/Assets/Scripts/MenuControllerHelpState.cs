/*
 * Menu state that shows a full-screen controller help picture for the current language, with a
 * header bar for going back. enter starts the menu music and builds the picture once through a
 * temporary sprite engine, copies it to a GameObject and destroys the engine. execute keeps the
 * picture in front of the main camera and returns to the main menu on a back request; exit
 * destroys the picture and the header.
 */
using UnityEngine;

public class MenuControllerHelpState : State 
{
	private MenuScene m_scene;
	private MenuHeaderBar m_headerBar;
	private GameObject m_controllerImage;

	public MenuControllerHelpState()
	{
		
	}
	
	public override void enter(IStatedObject _parent)
	{
		m_scene = Main.m_menuScene;
		m_headerBar = new MenuHeaderBar(null, true, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall);
		AudioStorage.playMusic(HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false);

		generateControllerHelp();
	}

	private void generateControllerHelp()
	{
		FSpriteEngine spriteEngine = new FSpriteEngine(getHelpMaterial(), Main.m_mainCam, 0, 30, 1024, 1024, true, false, Shader.Find("Transparent"));
		
		// count / 2 is integer division, so with count 1 the single 1024 by 1024 sprite sits at x
		// = 0; an odd count such as 3 would give a centred row at -1024, 0 and 1024.
		int count = 1;
		float startX = -1024 * (count / 2);
		for (int i = 0; i < count; i++)
		{
			int spriteID = spriteEngine.addSprite(new Vector3(startX, 0f), new FFrame(0f,0f,1024f,1024f));
			spriteEngine.setSpriteDimensions(spriteID, 1024f, 1024f);
			spriteEngine.setSpriteColor(spriteID, Color.white);
			startX += 1024f;
		}
		
		// Only the cloned GameObject is kept; the temporary engine is destroyed once it has been
		// copied.
		m_controllerImage = spriteEngine.cloneAsGameObject();
		m_controllerImage.name = "ControllerImage";
		spriteEngine.destroy();
	}

	private Material getHelpMaterial()
	{
		// English and any language not listed below use the English material.
		switch (Strings.currentLanguage)
		{
		case Language.En: 
		default:
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_EN") as Material;
		case Language.Fr: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_FR") as Material;
		case Language.It: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_IT") as Material;
		case Language.Ge: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_GE") as Material;
		case Language.Sp: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_SP") as Material;
		case Language.Br: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_BR") as Material;
		case Language.CHI: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_CHI") as Material;
		case Language.JPN: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_JPN") as Material;
		case Language.KOR: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_KOR") as Material;
		case Language.RUS: 
			return Resources.Load ("Tutorial/ControllerHelp/ControllerHelpMaterial_RUS") as Material;
		}
	}
	
	public override void execute()
	{
		if (m_headerBar.m_backButton.wasReleased || Main.BACK_KEY_PRESSED || ControllerMapping.isControllerBackKeyPressed)
		{
			Main.BACK_KEY_PRESSED = false;
			m_scene.m_stateMachine.changeState(m_scene.state_mainMenu);	
		}

		// Moved every frame to 900 units along world z from the main camera, so it follows the
		// camera.
		m_controllerImage.transform.position = Main.m_mainCamTransform.position + new Vector3(0f, 0f, 900f);
	}
	
	public override void exit()
	{
		GameObject.Destroy(m_controllerImage);
		m_headerBar.destroy();
		ControllerMapping.resetInput = true;
		FTouchManager.flushTouches();
	}
}
