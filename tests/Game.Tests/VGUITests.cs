/*
 * Drives VGUI components with simulated pointer input on a 1280 x 720 screen seen by an
 * orthographic camera, and records the messages they send by method name in VGUIRecorder. One test
 * swipes a VGUIScrollingContainer one page left, then hides and removes pages and checks the step
 * and position. The other taps outside and inside a VGUIButton's collider and then locks the
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VGUIRecorder : MonoBehaviour
{
	/// <summary>
	/// OnPage and OnButton fill this list. The components call them through their invokeMethod
	/// strings, so the names must match.
	/// </summary>
	public List<string> m_received = new List<string>();

	void OnPage(int page)
	{
		m_received.Add("page " + page);
	}

	void OnButton()
	{
		m_received.Add("button");
	}
}

public class VGUITests : PlayerTest
{
	VGUIRecorder m_recorder;

	public VGUITests()
	{
		Screen.width = 1280;
		Screen.height = 720;
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		// Size 5 shows 10 world units over 720 pixels, which is 72 pixels a unit, with world (0,
		// 0) at screen (640, 360).
		camera.orthographicSize = 5f;
		cam.transform.position = new Vector3(0f, 0f, -10f);
		m_recorder = new GameObject("Recorder").AddComponent<VGUIRecorder>();
	}

	/// <summary>
	/// The component is added while its object is inactive, so the test can set its fields before
	/// Awake and Start run on SetActive(true).
	/// </summary>
	static T Inactive<T>(string name, Vector3 position) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	[Fact]
	public void ASwipeLeftPagesTheContainerOneStepAndTellsItsTarget()
	{
		VGUIScrollingContainer scroller = Inactive<VGUIScrollingContainer>("Container", Vector3.zero);
		scroller.oneStepLength = 10f;
		scroller.maxSteps = 2;
		scroller.stepSlideSpeed = 10f;
		scroller.invokeOnStart = false;
		scroller.invokeObject = m_recorder.gameObject;
		scroller.invokeMethod = "OnPage";
		scroller.pages = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			scroller.setPage(new GameObject("Page" + i), i);
		}
		scroller.gameObject.SetActive(true);
		RunFrames(1);

		// The drag goes 500 pixels to the left, about 7 units, and is expected to move the
		// container by only one step.
		Input.SimulateDown(900, 400);
		RunFrames(1);
		Input.SimulateMove(700, 400);
		RunFrames(1);
		Input.SimulateMove(500, 400);
		RunFrames(1);
		Input.SimulateUp(400, 400);
		RunFrames(60);

		Assert.Equal(1, scroller.getCurrentStep());
		Assert.Equal(new[] { "page 1" }, m_recorder.m_received);
		// Step 1 with a step length of 10 puts the container at x = -10.
		Assert.InRange(scroller.transform.position.x, -10.1f, -9.9f);
		Assert.False(scroller.pages[0].activeSelf);

		// the last page hidden: the first, hidden only for display, still counts
		scroller.setPageVisible(scroller.pages[2], false, true);
		// Two counted pages leave one step, and page 1 keeps its place one step of 10 along.
		Assert.Equal(1, scroller.maxSteps);
		Assert.Equal(10f, scroller.pages[1].transform.localPosition.x);

		// the page shown removed while it is the last: the container goes back to the one before
		scroller.removePage(scroller.pages[2]);
		scroller.removePage(scroller.pages[1]);
		Assert.Equal(0, scroller.getCurrentStep());
		RunFrames(60);
		Assert.InRange(scroller.transform.position.x, -0.1f, 0.1f);
	}

	[Fact]
	public void ATapOnAButtonSendsItsMessageAndALockedButtonStaysSilent()
	{
		// At y = -3 the button's centre is 360 - 3 * 72 = 144 pixels up. The 2 x 1 collider spans
		// x 568..712, so the tap at 1000 misses and the tap at 640 hits.
		VGUIButton button = Inactive<VGUIButton>("Button", new Vector3(0f, -3f, 0f));
		button.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
		button.invokeObject = m_recorder.gameObject;
		button.invokeMethod = "OnButton";
		button.gameObject.SetActive(true);

		Input.SimulateTap(1000, 144);
		RunFrames(2);
		Assert.Empty(m_recorder.m_received);

		Input.SimulateTap(640, 144);
		RunFrames(2);
		Assert.Equal(new[] { "button" }, m_recorder.m_received);

		button.setLocked();
		Input.SimulateTap(640, 144);
		RunFrames(2);
		// There is still only one entry, because the locked button sends nothing.
		Assert.Single(m_recorder.m_received);
	}
}
