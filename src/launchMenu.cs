/*
 * Splash screen that fades its CanvasGroup in from fully transparent over about one second, since
 * alpha rises by the elapsed time and is clamped at 1. After time seconds, 3 by default, it loads
 * mainScene through UIScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CyveTix.Game.UI;

public class launchMenu : MonoBehaviour
{
	public float time = 3f;
	public string mainScene = "mainScene";
	private bool sceneChanging;
	private CanvasGroup canvasGroup;
	private float alpha;

	void Start ()
	{

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = alpha;
		Invoke ("LoadScene", time);
	}
	
	void LoadScene()
	{
		UIScene.LoadScene( mainScene);
	}
	
	void Update()
	{
		alpha = Mathf.Clamp01(alpha + Time.deltaTime);
		canvasGroup.alpha = alpha;
	}
}
