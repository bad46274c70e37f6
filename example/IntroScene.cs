using System;
using UnityEngine;

/// <summary>
/// Scene "Intro": the studio logo fades in and, when done, tells the IntroManager; the game's logo
/// tween (EasTween) covers the wait for the sign-in and tells it too.
/// </summary>
public static class IntroScene
{
	public static void Build()
	{
		Console.WriteLine("== scene Intro ==");
		GameObject root = SceneKit.Root("Intro");
		IntroManager intro = SceneKit.Add<IntroManager>(root);

		GameObject studio = SceneKit.Child(root, "StudioLogo");
		SceneKit.Add<UISprite>(studio);
		TweenAlpha studioFade = SceneKit.Tween<TweenAlpha>(studio, 2f, intro.OnIntroFinished);
		studioFade.from = 0f;
		studioFade.to = 1f;

		GameObject eas = SceneKit.Child(root, "EASLogo");
		SceneKit.Add<UISprite>(eas);
		intro.EasTween = SceneKit.Tween<TweenAlpha>(eas, 1f, intro.OnEASFinished);
		intro.EasTween.from = 0f;
		intro.EasTween.to = 1f;
		intro.EasTween.enabled = false;

		SceneKit.Activate(root);
	}
}
