/*
 * SceneManager and StateMachine both defer a switch: a call only records the next scene or state,
 * and a later update applies it. SceneManager applies a queued scene on a last tick, destroying
 * the old one before loading the new one. StateMachine runs its global and current states each
 * update and applies a queued state once a delay countdown reaches zero on a draw tick. State is
 * an empty base whose enter, execute and exit do nothing until overridden. The previous state is
 * static, so every StateMachine shares it.
 */
using System;
using System.Linq;
using UnityEngine;

public class SceneManager
{
	/// <summary>
	/// Reset at the start of each updateLogic call, so it is true only for the call that performed
	/// the swap.
	/// </summary>
	public bool m_sceneJustChanged;
	
	public IScene m_currentScene;
	public IScene m_changeToScene;

	public AsyncOperation freeResources;

	int waitTicks;

	public SceneManager()
	{
			
	}
	
	/// <summary>
	/// Only queues the scene; the swap happens inside updateLogic(true).
	/// </summary>
	public void changeScene(IScene _scene)
	{
		Missions.ResetObjectIndicators ();
		m_changeToScene = _scene;
	}
	
	/// <summary>
	/// Destroys whatever scene is current and clears it; does nothing when no scene is loaded.
	/// </summary>
	public void destroyScene(IScene _scene)
	{
		if(m_currentScene != null)
		{
			m_currentScene.destroy();
			m_currentScene = null;
			Missions.ResetObjectIndicators ();
		}
	}
	
	public IScene getCurrentScene()
	{
		return m_currentScene;
	}
	
	
	public void updateLogic()
	{
		updateLogic(true);
	}
	
	/// <summary>
	/// Gating the swap on lastTick keeps a frame that runs several logic ticks from replacing the
	/// scene partway through them.
	/// </summary>
	public void updateLogic(bool lastTick)
	{
		m_sceneJustChanged = false;

		if(m_currentScene != null)
		{
			m_currentScene.updateLogic();
		}
		
		if(lastTick == true && m_changeToScene != null)
		{
			if(m_currentScene != null)
			{
				// The old scene is destroyed before the new one loads. Touches are then flushed so
				// input from the old scene never reaches the new one. One logic and visual pass
				// makes the new scene draw at once.
				m_currentScene.destroy ();
			}
			m_sceneJustChanged = true;
			m_currentScene = m_changeToScene;
			m_currentScene.load ();

			FTouchManager.flushTouches();

			m_currentScene.updateLogic ();
			m_currentScene.updateVisuals ();

			m_changeToScene = null;
		}

		// While the loading screen is on, progress rises as this counts down, e.g. 30 ticks left
		// shows 70.
		if (waitTicks > 0) 
		{
			if(LoadingScreen.is_ScreenOn)
			{
				LoadingScreen.Curr_Progress = 100 - waitTicks;
			}
			waitTicks--;
		}
	}
	
	public void updateVisuals()
	{
		if(m_currentScene != null)
		{
			m_currentScene.updateVisuals();
		}
	}
}



public class State: IState
{
	public StateMachine p_stateMachine;		
	
	public StateMachine stateMachine
	{
		get{ return p_stateMachine; }
		set { p_stateMachine = value; }
	}
	
	public virtual void enter(IStatedObject _parent)
	{
		
	}
	
	public virtual void execute()
	{
		
	}
	
	public virtual void exit()
	{
	
	}
}



/// <summary>
/// Runs the current and global states and handles changes between states.
/// </summary>
public class StateMachine
{
	public delegate void StateMachineEventHandler();
	
	public event StateMachineEventHandler event_StateChanged;
	public event StateMachineEventHandler event_ChangeStateCalled;

	private IStatedObject m_parent;
		
	private IState m_currentState;
	/// <summary>
	/// Static, so it is shared by every StateMachine instance, and getnextState returns the same
	/// value.
	/// </summary>
	private static IState m_previousState;
	private IState m_globalState;
	
	public IState m_changeToState;
	public int m_changeStateDelay;
	private int m_changeStateDefaultDelay;

	public StateMachine(IStatedObject _parent)
	{
		m_parent = _parent;
	}
	
	public StateMachine()
	{
		
	}

	public static IState getnextState()
	{
		return m_previousState;
	}
	
	public IState getCurrentState()
	{
		return m_currentState;
	}
	
	public IState getPreviousState()
	{
		return m_previousState;
	}
	
	public IState getGlobalState()
	{
		return m_globalState;
	}
	
	public void update()
	{
		update(true);
	}
	
	/// <summary>
	/// While a change is pending, neither state executes. With changeState(s, 2), the first update
	/// lowers the delay to 1 and the second to 0. The third switches if it is a draw tick.
	/// </summary>
	public void update(bool isDrawTick)
	{
		if(m_changeToState == null)
		{
			// execute the global machine
			if(m_globalState != null)
			{
				// execute the global state
				m_globalState.execute();
			}
			
			// execute the local system
			if( m_currentState != null )
			{
				// execute the state
				m_currentState.execute();
			}
		}
		
		// changing to new state
		if(m_changeToState != null && m_changeStateDelay <= 0 && isDrawTick == true)
		{
			// exit from the last local state
			if(m_currentState != null)
			{
				// Recorded before exit so that revertToPreviousState can return here.
				m_previousState = m_currentState;
				FDebug.Log("Exiting "+m_currentState.ToString()+" state...");

				// reset the back key press
				if(!m_currentState.ToString().Equals("SplashState") && !m_currentState.ToString().Equals("IntroState"))
				{					
					ControllerMapping.resetInput = true;					
				}                  


				m_currentState.exit();
			}
			
			// change the state of the state machine
			m_currentState = m_changeToState;

			// clear away an unhandled events
			FTouchManager.flushTouches();
			
			FDebug.Log("Entering "+m_currentState.ToString()+" state...");
            if (m_currentState.ToString().Equals("MenuMissionsSelectState"))
            {
                UiNotifications.isActiveTween = false;
                UiNotifications.hideHand = false;
                MissionDisplayBig.showHandReset = false;
            }
			// Assigned before enter so the new state can call changeState from enter.
			m_currentState.stateMachine = this;
			m_currentState.enter(m_parent);

			if(event_StateChanged != null)
			{
				event_StateChanged();
			}
			
			// Cleared before execute, so a changeState made during that first execute stays queued
			// for a later update.
			m_changeToState = null;
			
			// begin the new state
			m_currentState.execute();
		}
		
		// make sure we wait for a possible transition
		if(m_changeStateDelay > 0)
			m_changeStateDelay--;
	}
	
	public void changeState(IState newState)
	{		
		if (Main.BACK_KEY_PRESSED) 
			Main.BACK_KEY_PRESSED = false;
		ControllerMapping.isControllerBackKeyPressed = false;
		// Uses the default delay, which is zero unless setDefaultDelay was called.
		changeState(newState, m_changeStateDefaultDelay);
	}

	public void changeState(IState newState, int delay)
	{
		Input.ResetInputAxes ();

		MSDKTracking.previousPage = MSDKTracking.nextPage;
		MSDKTracking.nextPage = newState.ToString ();

		// Overwrites any pending change and restarts its countdown.
		m_changeToState = newState;
		
		m_changeStateDelay = delay;
		
		if(event_ChangeStateCalled != null)
		{
			event_ChangeStateCalled();
		}			
	}
	
	public void setDefaultDelay(int delay)
	{
		m_changeStateDefaultDelay = delay;
	}
	
	public int getCurrentDelayLeft()
	{
		return m_changeStateDelay;
	}
	
	public void changeGlobalState(IState newState)
	{
		// A null newState leaves the current global state running and does not exit it.
		if(m_globalState != null && newState != null)
		{
			// exit from the last global state
			m_globalState.exit();
			
			// change the state of the state machine
			m_globalState = newState;
			m_globalState.stateMachine = this;
			m_globalState.enter(m_parent);
		}
		else if(newState != null)
		{
			// change the state of the state machine
			m_globalState = newState;
			m_globalState.stateMachine = this;
			m_globalState.enter(m_parent);			
		}
	}
	
	public void revertToPreviousState()
	{
		if(m_previousState != null)
		{
			MSDKTracking.previousPage = MSDKTracking.nextPage;
			// Because the previous state is static, it may have been recorded by another
			// StateMachine.
			changeState(m_previousState);	
		}
	}
	
	public void destroy()
	{
		if(m_currentState != null)
		{
			m_currentState.exit();
			m_currentState = null;
		}
		
		if(m_globalState != null)
		{
			m_globalState.exit();
			m_globalState = null;
		}
	}

	public bool isWaitingForStateChange()
	{
		GameState gameState = Main.m_gameScene.state_game as GameState;
		
		// isPaused checks if there is a state running in pop mode.
		// for example one of the screens, or the "wasted" state
		if(gameState.checkPopStateIsPaused() == true)
		{
			return true;
		}
		
		if(m_changeToState == null)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
