/*
 * Reads controller input by string key names and loads per-screen focus-navigation maps from XML
 * resources. loadControllerMappings parses a resource into a ControllerState holding each button's
 * left/right/up/down neighbour names and caches it in gameStates, which getDefaultButton and getID
 * then query to move focus between buttons. isKeyPressed, isKeyDown and isKeyUp report whether a
 * named button or direction is active. When MogaControllerManager reports a connected controller,
 * they test bits of the stored Moga key-code fields through processMogaKeys; otherwise they
 * compare Unity axes against a 0.95 threshold and fall back to mapped joystick buttons. The shared
 * bDpad flags turn held axes into one-shot presses for isKeyDown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class ControllerMapping{


	/// <summary>
	/// Latches for isKeyDown: a flag is set when its axis first passes 0.95, so later calls with
	/// the axis still held report no new press. It is cleared only when the axis returns inside the
	/// ±0.1 dead zone. All keys share these four flags across calls.
	/// </summary>
	private static bool bDpadLeft = false;
	private static bool bDpadRight = false;
	private static bool bDpadUp = false;
	private static bool bDpadDown = false;

	public static bool m_isMogaConnected = false;
	/// <summary>
	/// Bit masks tested against MogaKeyCode flags in processMogaKeys: isKeyPressed reads the
	/// pressed mask, while isKeyDown and isKeyUp read the down mask.
	/// </summary>
	public static int m_MoagakeyDownKeycode=0;
	public static int m_MoagakeyPressedKeycode=0;
	public static float m_MogaXaxis=0.0f;
	public static float m_MogaYaxis=0.0f;

	
	public const string DPAD_LEFT = "dpad_left";
	public const string DPAD_RIGHT = "dpad_right";
	public const string DPAD_UP = "dpad_up";
	public const string DPAD_DOWN = "dpad_down";
	public const string BUTTON_A = "buttonA";
	public const string BUTTON_B = "buttonB";
	public const string BUTTON_X = "buttonX";
	public const string BUTTON_Y = "buttonY";
	public const string BUTTON_PAUSE = "buttonPause";
	public const string BUTTON_R1 = "buttonR1";
	public const string BUTTON_L1 = "buttonL1";

	
	private static List<string> controllerButtonList = new List<string>();

	//Back Controller buttons
	public static bool backControllReleased = false;
	public static bool coinsControllReleased = false;
	public static bool isControllerBackKeyPressed = false;


	/// <summary>
	/// When true, isKeyPressed and isKeyDown return false and getKeyCode returns KeyCode.None.
	/// </summary>
	public static bool resetInput = false;

	/// <summary>
	/// When true, all three key queries return false, including the Moga path of isKeyUp, which
	/// ignores resetInput.
	/// </summary>
	public static bool blockInputs = false;

	//mogaState map which stores all supported moga states
	public static Dictionary<string, ControllerState> gameStates = new Dictionary<string, ControllerState>();

	private static int m_mogaKeyCodes;

	//Variable holding the Last Selected Menu States
	public static string selectedButton;

	static Dictionary<string,int> au;

	#region XMLParsing
	/// <summary>
	/// Builds the navigation map for one screen state from an XML TextAsset and stores it in
	/// gameStates. Calling again for a state already stored does nothing.
	/// </summary>
	public static void loadControllerMappings(string _state)
	{

		
		// The check uses _state, but the result is stored under the XML's own name attribute, so
		// it only skips reloading when the two agree.
		if (gameStates.Count > 0 &&  gameStates.ContainsKey(_state)){
			Debug.Log("Kellan state alread added....");
			return;
		}

		TextAsset controllerXmlAsset;
		string controllerXmlData=null;
		// For example, _state "Menu" gives "Controller/AmazonSetTopBox/Controller_Menu" when
		// Main.isAmazonSetTopBox is set, else "Controller/Amazon/Controller_Menu".
		string filePath = "Controller/";

		if(Main.isAmazonSetTopBox)
		{
			filePath += "AmazonSetTopBox/";
		}
		else
		{
			filePath += "Amazon/";
		}

		filePath += "Controller_";
		filePath += _state;

		controllerXmlAsset = (TextAsset)Resources.Load(filePath);
		controllerXmlData = controllerXmlAsset.text;

		if(controllerXmlData != null)
		{
			XmlReader controllerXmlReader = new XmlTextReader(new StringReader(controllerXmlData));
			string stateString = string.Empty;
			string buttonString = string.Empty;
			string leftString = string.Empty;
			string rightString = string.Empty;
			string upString = string.Empty;
			string downString = string.Empty;
			
			ControllerState temporaryState = new ControllerState();
			ButtonMapping buttonTemporary;
			
			buttonTemporary = new ButtonMapping();


			while (controllerXmlReader.Read())
			{
				// A state element supplies the map's key and the button that gets focus first.
				// Missing attributes leave the earlier values in place.
				if(controllerXmlReader.Name.Equals("state"))
				{
					string tempState = controllerXmlReader.GetAttribute("name");
					
					if(tempState != null){
						stateString = tempState;
					}
					string tempdBtn = controllerXmlReader.GetAttribute("defaultButton");
					
					if(tempdBtn != null){
						temporaryState.defaultButton = tempdBtn;
					}
				}
				
				// A button element with no name (or an empty one) reuses the previous button's
				// name. Each neighbour attribute is copied only when present.
				if(controllerXmlReader.Name.Equals("button")){
					string tempButtonString = controllerXmlReader.GetAttribute("name");
					
					if(tempButtonString != null && tempButtonString != string.Empty){
						buttonString = tempButtonString;
					}
					
					if(buttonString != null){
						leftString = controllerXmlReader.GetAttribute("left");
						if(leftString != null){
							buttonTemporary.left = leftString;
						}
						
						rightString = controllerXmlReader.GetAttribute("right");
						if(rightString != null){
							buttonTemporary.right = rightString;
						}
						
						upString = controllerXmlReader.GetAttribute("up");
						if(upString != null){
							buttonTemporary.up = upString;
						}
						
						downString = controllerXmlReader.GetAttribute("down");
						if(downString != null){
							buttonTemporary.down = downString;
						}
						
						// Dictionary.Add throws if the same button name is added twice to one
						// state.
						temporaryState.button.Add(buttonString, buttonTemporary);
					}
				}
			}
			// If no state element set a name, the map is stored under the empty string. Add throws
			// if that key is already present.
			gameStates.Add(stateString, temporaryState);
			controllerXmlReader.Close();
		}
	}
	
	#endregion XMLParsing
	

	#region Supporting Functions
	public static string getDefaultButton(string state) {
		// The Dictionary indexer throws KeyNotFoundException if the state was never loaded.
		return gameStates[state].defaultButton;
	}
	
	/// <summary>
	/// Returns the name of the button reached from id in the given direction. The direction may be
	/// the plain word ("left") or the DPAD constant ("dpad_left"); any other value yields
	/// string.Empty.
	/// </summary>
	public static string getID(string state, string id, string direction){
		if(direction == "left" || direction == DPAD_LEFT){
			return gameStates[state].button[id].left;
		}
		else if (direction == "right" || direction == DPAD_RIGHT){
			return gameStates[state].button[id].right;
		}
		if(direction == "up" || direction == DPAD_UP){
			return gameStates[state].button[id].up;
		}
		else if (direction == "down" || direction == DPAD_DOWN){
			return gameStates[state].button[id].down;
		}
		else{
			return string.Empty;
		}
	}
	#endregion Supporting Functions
	
	#region ControllerMethods
	/// <summary>
	/// Returns zero while any d-pad direction is held, because considerLeftStick is false there so
	/// only the pad counts. The Moga Y axis is negated to match Unity's Vertical sign.
	/// </summary>
	public static Vector2 getLeftStick(){
		if (!isControllerConnected() || isKeyPressed("dpad_down", false) || isKeyPressed("dpad_left", false) || isKeyPressed("dpad_up", false) || isKeyPressed("dpad_right", false) ){
			return Vector2.zero;
		}
		else
		{ 
			if(MogaControllerManager.Instance.m_isMogaControllerConnected)
			{
				m_MogaXaxis=getMogaXaxis();
				m_MogaYaxis=getMogaYaxis();
			   return new Vector2(m_MogaXaxis,-m_MogaYaxis);
			}
			else 
			{
				return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			}
		}
	}
	/// <summary>
	/// Level check: true for every frame the key stays held. With considerLeftStick, the analog
	/// stick also counts as the d-pad.
	/// </summary>
	public static bool isKeyPressed(string key, bool considerLeftStick = true) {
		if(resetInput || blockInputs)
		{
			return false;
		}
		if(MogaControllerManager.Instance.m_isMogaControllerConnected)
		{
			return processMogaKeys(key, m_MoagakeyPressedKeycode,considerLeftStick);
		}
		float dpadX = Input.GetAxis("DPadHorizontal");
		float dpadY = Input.GetAxis("DPadVertical");
		if(considerLeftStick)
		{
			var joyX = Input.GetAxis("Horizontal");
			var joyY = Input.GetAxis("Vertical");

			float mogaVerticalAxis=Input.GetAxis("MogaVertical");
			
			// Stick up is +Y and down is −Y, while MogaVertical runs the other way. For example,
			// joyY = 0.97 with key DPAD_UP returns true.
			if (joyX <= -0.95 && key.Equals(DPAD_LEFT)) {
				return true;
			} else if (joyX >= 0.95 && key == DPAD_RIGHT) {
				return true;
			} else if ((joyY >= 0.95 || mogaVerticalAxis<=-0.95) && key == DPAD_UP) {
				return true;
			} else if ((joyY <= -0.95 || mogaVerticalAxis>=0.95) && key == DPAD_DOWN) {
				return true;
			}
		}
		// The d-pad axes use the opposite vertical sign from the stick: dpadY ≤ −0.95 means up.
		if (dpadX <= -0.95 && key.Equals(DPAD_LEFT)) {
			return true;
		} else if (dpadX >= 0.95 && key == DPAD_RIGHT) {
			return true;
		} else if (dpadY <= -0.95 && key == DPAD_UP) {
			return true;
		} else if (dpadY >= 0.95 && key == DPAD_DOWN) {
			return true;
		}
		// Falls through to the mapped joystick button when no axis matched.
		KeyCode keycode = getKeyCode(key);
		if(keycode != KeyCode.None){
			return Input.GetKey(keycode);
		}
		
		return false;
	}
	
	/// <summary>
	/// Edge check: true once per push of an axis past 0.95. For example, joyX −1.0 returns true and
	/// sets bDpadLeft; the next call at −1.0 returns false until joyX and dpadX are both back
	/// inside ±0.1.
	/// </summary>
	public static bool isKeyDown(string key, bool considerLeftStick = true) {
		if(resetInput || blockInputs)
		{
			return false;
		}
		if(MogaControllerManager.Instance.m_isMogaControllerConnected)
		{
			return processMogaKeys(key, m_MoagakeyDownKeycode,considerLeftStick);
		}

		float dpadX = Input.GetAxis("DPadHorizontal");
		float dpadY = Input.GetAxis("DPadVertical");
		
		if(considerLeftStick)
		{
			var joyX = Input.GetAxis("Horizontal");
			var joyY = Input.GetAxis("Vertical");
			float mogaVerticalAxis=Input.GetAxis("MogaVertical");

			//Joystick
			if(joyX < 0.1f && joyX > -0.1f && dpadX < 0.1f && dpadX > -0.1f)
			{
				bDpadLeft = false;
				bDpadRight = false;
			}
			
			if(joyY <0.1f && joyY > -0.1f && dpadY < 0.1f && dpadY > -0.1f)
			{
				bDpadUp = false;
				bDpadDown = false;
			}
				
			
			if (joyX <= -0.95 && key.Equals(DPAD_LEFT)) {
				if(!bDpadLeft)
				{
					bDpadLeft = true;
					return true;
				}
			} else if (joyX >= 0.95 && key == DPAD_RIGHT) {				
				if(!bDpadRight)
				{
					bDpadRight = true;
					return true;
				}
			} else if ((joyY >= 0.95 || mogaVerticalAxis<=-0.95) && key == DPAD_UP) {				
						
					if(!bDpadUp)
					{
						bDpadUp = true;
						return true;
					}
			}
			else if((joyY <= -0.95  || mogaVerticalAxis>=0.95) && key == DPAD_DOWN)				
				 {	
				
					if(!bDpadDown)
					{
						bDpadDown = true;
						return true;
					}
				}
			
		}
		else
		{
			// Without the stick, only the pad's rest position clears the latches.
			if(dpadX < 0.1f && dpadX > -0.1f)
			{
				bDpadLeft = false;
				bDpadRight = false;
			}
			if(dpadY < 0.1f && dpadY > -0.1f)
			{
				bDpadUp = false;
				bDpadDown = false;
			}
		}


		//D-Pad
		if (dpadX <= -0.95 && key.Equals(DPAD_LEFT)) {
			if(!bDpadLeft)
			{
				bDpadLeft = true;
				return true;
			}
		} else if (dpadX >= 0.95 && key == DPAD_RIGHT) {				
			if(!bDpadRight)
			{
				bDpadRight = true;
				return true;
			}
		} else if (dpadY <= -0.95 && key == DPAD_UP) {				
			if(!bDpadUp){
				bDpadUp = true;
				return true;
			}
		} else if (dpadY >= 0.95 && key == DPAD_DOWN) {				
			if(!bDpadDown)
			{
				bDpadDown = true;
				return true;
			}
		}
		
		// Buttons and any direction whose latch was already set end here, where Unity's own
		// GetKeyDown supplies the edge.
		KeyCode keycode = getKeyCode(key);
		if(keycode != KeyCode.None){
			return Input.GetKeyDown(keycode);
		}
		return false;
	}
	
	/// <summary>
	/// On the non-Moga path, resetInput still applies because getKeyCode returns KeyCode.None while
	/// it is set.
	/// </summary>
	public static bool isKeyUp(string key, bool considerLeftStick = true) {
  
		if(blockInputs)
		{
			return false;
		}
		if(MogaControllerManager.Instance.m_isMogaControllerConnected)
		{
			return processMogaKeys(key, m_MoagakeyDownKeycode, considerLeftStick);
		}

		KeyCode keycode = getKeyCode(key);
		if(keycode != KeyCode.None){
			return Input.GetKeyUp(keycode);
		}
		return false;
	}
	#endregion ControllerMethods






	#region ReadKeyCodes
	
	/// <summary>
	/// Maps key names to fixed joystick button numbers; unknown names give KeyCode.None.
	/// </summary>
	private static KeyCode getKeyCode(string key){
		if(resetInput || blockInputs || !isControllerConnected()){
			return KeyCode.None;
		}
		else {
				if(key == DPAD_UP){
					return KeyCode.JoystickButton13;
				}
				else if (key == DPAD_RIGHT){
					return KeyCode.JoystickButton16;
				}
				else if (key == DPAD_DOWN){
					return KeyCode.JoystickButton14;
				}
				else if (key == DPAD_LEFT){
					return KeyCode.JoystickButton15;
				}
				else if (key == BUTTON_A){
					return KeyCode.JoystickButton0;
				}
				else if (key == BUTTON_B){
					return KeyCode.JoystickButton1;
				}
				else if (key == BUTTON_X){
					return KeyCode.JoystickButton2;
				}
				else if (key == BUTTON_Y){
					return KeyCode.JoystickButton3;
				}
				else if (key == BUTTON_PAUSE){
					return KeyCode.JoystickButton10;
				}
				else if (key == BUTTON_R1){
					return KeyCode.JoystickButton5;
				}
				else if (key == BUTTON_L1){
					return KeyCode.JoystickButton4;
				}
				return KeyCode.None;
			
		}
	}
	
	public static bool isControllerConnected() {
		return false;		 
	}
	
	
	#endregion ReadKeyCodes

	#region MogaKeyCodes

	public static int getMogaKeyPressed()
	{
		return 0;

	}

	public static int getMogaKeyDown()
	{
		return 0;

	}

	public static float getMogaXaxis()
	{

		return 0.0f;
	}

	public static float getMogaYaxis()
	{
		return 0.0f;
	}

	/// <summary>
	/// Returns true when the bit for the requested key is set in keyCode. For example, a mask
	/// containing KEYCODE_A with key BUTTON_A returns true, and the same mask with BUTTON_B returns
	/// false unless KEYCODE_B is also set.
	/// </summary>
	public static bool processMogaKeys(string key, int keyCode,bool considerLeftStick)
	{
      
		
		if( (keyCode & MogaKeyCode.KEYCODE_A)== MogaKeyCode.KEYCODE_A &&  key.Equals(BUTTON_A))
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_B)== MogaKeyCode.KEYCODE_B &&  key.Equals(BUTTON_B))
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_X)== MogaKeyCode.KEYCODE_X && key==BUTTON_X)
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_Y)== MogaKeyCode.KEYCODE_Y && key==BUTTON_Y)
			return true;
		
		// Up, down and the JOYSTICK left/right bits count only when the stick is considered.
		if(considerLeftStick)
		{
			if((keyCode & MogaKeyCode.KEYCODE_UP)== MogaKeyCode.KEYCODE_UP && key==DPAD_UP)
				return true;
			
			if((keyCode & MogaKeyCode.KEYCODE_DOWN)== MogaKeyCode.KEYCODE_DOWN && key==DPAD_DOWN)
				return true;
			
			if((keyCode & MogaKeyCode.JOYSTICK_LEFT)== MogaKeyCode.JOYSTICK_LEFT && key==DPAD_LEFT)
				return true;
			
			if((keyCode & MogaKeyCode.JOYSTICK_RIGHT)== MogaKeyCode.JOYSTICK_RIGHT && key==DPAD_RIGHT)
				return true;
		}

		// The d-pad left/right bits count regardless of considerLeftStick.
		if( (keyCode & MogaKeyCode.KEYCODE_LEFT)== MogaKeyCode.KEYCODE_LEFT &&  key==DPAD_LEFT)
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_RIGHT)== MogaKeyCode.KEYCODE_RIGHT && key==DPAD_RIGHT)
			return true;

		if( (keyCode & MogaKeyCode.KEYCODE_R1)== MogaKeyCode.KEYCODE_R1 && key==BUTTON_R1)
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_L1)== MogaKeyCode.KEYCODE_L1 && key==BUTTON_L1)
			return true;
		
		if( (keyCode & MogaKeyCode.KEYCODE_PAUSE)== MogaKeyCode.KEYCODE_PAUSE && key==BUTTON_PAUSE)
			return true;
		
		return false;
		
	}

	#endregion

	
}
