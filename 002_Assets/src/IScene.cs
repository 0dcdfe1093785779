/*
 * Scene contract: loading screen control, load, separate logic and visual updates, and destroy.
 */
using UnityEngine;

public interface IScene{
	void showLoadingScreen();
	void hideLoadingScreen();
	void load();
	void updateLogic();
	void updateVisuals();
	void destroy();
}
