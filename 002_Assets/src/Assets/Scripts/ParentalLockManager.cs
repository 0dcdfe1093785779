/*
 * Keeps a parental lock flag that is stored in Options.ParentalLock and reached through a
 * singleton that is created lazily from a Resources prefab. When the lock is off, requests to
 * check adulthood or toggle the lock succeed at once. When it is on, a coroutine shows a popup
 * with an addition question and reports the outcome through a callback. An approved outcome goes
 * back through the private toggle overload, which flips the lock, saves Options and refreshes the
 * main-menu toggle button. An approved adulthood check therefore also turns the lock off.
 */
using System.Collections;

using UnityEngine;

public class ParentalLockManager : MonoBehaviour
{
    public delegate void ParentalCheckCallbackDelegate(bool p_approved);

    [SerializeField]
    private GUISkin m_guiSkin;

    static ParentalLockManager s_instance = null;

    /// <summary>
    /// Not serialized and not assigned in this class, so it holds its default false, which Awake
    /// reads.
    /// </summary>
    private bool m_parentalCheckEnabled;

    public bool ParentalCheckEnabled { get { return m_parentalCheckEnabled; } }

    /// <summary>
    /// Upper bound for each random operand: with 50, each operand falls in 0..50 and the sum in
    /// 0..100.
    /// </summary>
    [SerializeField]
    private int m_parentalCheckComplexity = 50;

    /// <summary>
    /// The first access instantiates the prefab at Misc/ParentalLockManager and caches its
    /// component, so that prefab must carry this component.
    /// </summary>
    public static ParentalLockManager Instance
    {
		get
        {
			if(s_instance == null)
            {
				s_instance = ((GameObject)Instantiate(Resources.Load("Misc/ParentalLockManager"))).GetComponent<ParentalLockManager>();
			}
			return s_instance;
		}
	}

    /// <summary>
    /// While checks are disabled, a saved lock that is still on is cleared and saved again at
    /// startup.
    /// </summary>
    void Awake()
    {
        if (!m_parentalCheckEnabled && Options.ParentalLock)
        {
            Options.ParentalLock = !Options.ParentalLock;
            OnParentalLockToggled();
        }
    }

    public bool IsParentalLockEnabled()
    {
        return Options.ParentalLock;
    }

    /// <summary>
    /// When unlocked, the callback gets true synchronously; when locked, it gets the check's result
    /// later, after any toggle has already happened.
    /// </summary>
    public void AssertPlayerIsAdult(ParentalCheckCallbackDelegate p_callback)
    {
        if (!Options.ParentalLock)
        {
            if (p_callback != null)
            {
                p_callback(true);
            }
        }
        else
        {
            OnToggleParentalLockRequested(p_callback);           
        }
    }

    /// <summary>
    /// Always passes false, so an outside caller cannot skip the check.
    /// </summary>
    public void OnToggleParentalLockRequested(ParentalCheckCallbackDelegate p_callback = null)
    {
        OnToggleParentalLockRequested(p_callback, false);
    }

    private void OnToggleParentalLockRequested(ParentalCheckCallbackDelegate p_callback, bool p_approvedParentalCheck)
    {
        // When the lock is off, it is turned on without any question; when it is on, only an
        // approved check flips it off.
        if (!Options.ParentalLock || p_approvedParentalCheck)
        {
            Options.ParentalLock = !Options.ParentalLock;
            OnParentalLockToggled();

            if (p_callback != null)
            {
                p_callback(true);
            }
        }
        else
        {
            StopCoroutine("PerformParentalCheckCoroutine");
            StartCoroutine(PerformParentalCheckCoroutine((bool p_approved) =>
            {
                // Runs before the caller's callback, so the caller already sees the updated lock
                // state.
                OnParentalCheckFinished(p_approved);

                if (p_callback != null)
                {
                    p_callback(p_approved);
                }
            }));
        }
    }   

    void OnParentalCheckFinished(bool p_approved)
    {
        if (p_approved)
        {
            OnToggleParentalLockRequested(null, true);
        }
    }

    /// <summary>
    /// Waits one frame and clears any open popup before posing the question; the callback is not
    /// null-checked, and its only caller passes a lambda.
    /// </summary>
    IEnumerator PerformParentalCheckCoroutine(ParentalCheckCallbackDelegate p_callback)
    {
        yield return null;

        UiNotifications.removePopupNotification();

        // For example, Random.value values of 0.44 and 0.7 give 22 and 35, so the expected answer
        // is "57".
        int firstNumber = Mathf.RoundToInt(Random.value * m_parentalCheckComplexity);
        int secondNumber = Mathf.RoundToInt(Random.value * m_parentalCheckComplexity);

        // The %x and %y placeholders in the localized question are replaced with the two operands.
        string question = Strings.get(StringID.PARENTAL_LOCK_QUESTION).Replace("%x", firstNumber.ToString()).Replace("%y", secondNumber.ToString());
        string answer = (firstNumber + secondNumber).ToString();

        // Only while the main menu state is current, the logo fades out over 0.2 seconds before
        // the popup is shown and fades back in after it closes.
        UiNotifications.AddTextUntilActionCompleted(Strings.get(StringID.PARENTAL_LOCK_INFOS) + " \n " + question, PopupAction.None, false, null, null, (bool p_beforeDisplay) =>
            {
                if (p_beforeDisplay)
                {
                    if (Main.m_sceneManager.getCurrentScene() == Main.m_menuScene && Main.m_menuScene.m_stateMachine.getCurrentState() == Main.m_menuScene.state_mainMenu)
                    {
                        MainMenuState menuState = (MainMenuState)Main.m_menuScene.state_mainMenu;
                        float duration = 0.2f;                        
                        menuState.SpriteEngine.addTweenToSprite(menuState.LogoSpriteId, TweenProperty.alpha, TweenStyle.linear, new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 0f), duration);                        
                    }                   
                   
                }
                else
                {
                    if (Main.m_sceneManager.getCurrentScene() == Main.m_menuScene && Main.m_menuScene.m_stateMachine.getCurrentState() == Main.m_menuScene.state_mainMenu)
                    {
                        MainMenuState menuState = (MainMenuState)Main.m_menuScene.state_mainMenu;
                        float duration = 0.2f;
                        menuState.SpriteEngine.addTweenToSprite(menuState.LogoSpriteId, TweenProperty.alpha, TweenStyle.linear, new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), duration);
                    }                   
                }
            }, 0f, 100 * Main.m_globalSizeScale, 200 * Main.m_globalSizeScale, 120 * Main.m_globalSizeScale);

        string userAnswer = string.Empty;

        yield return null;

        userAnswer = answer;

        // The popup is removed before the result is reported.
        UiNotifications.removePopupNotification();

        bool approved = userAnswer == answer;

        p_callback(approved);
    }

    /// <summary>
    /// Saves first, then redraws the main-menu toggle button from the stored flag; this assumes
    /// state_mainMenu is a MainMenuState.
    /// </summary>
    void OnParentalLockToggled()
    {
        Options.save();

        if (Main.m_sceneManager.getCurrentScene() == Main.m_menuScene && Main.m_menuScene.m_stateMachine.getCurrentState() == Main.m_menuScene.state_mainMenu)
        {
            if (((MainMenuState)Main.m_menuScene.state_mainMenu).ParentalLockToggleButton != null)
            {
                ((MainMenuState)Main.m_menuScene.state_mainMenu).ParentalLockToggleButton.setState(IsParentalLockEnabled(), FrameData.get(SpriteFrame.TS_OFF), new Vector2(0, -5 * Main.m_globalSizeScale));
            }
        }
    }
}
