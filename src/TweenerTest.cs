/*
 * An IMGUI Test button that restarts a tween on this component, tagged with a MultiTag made from
 * this component and "test".
 */
using UnityEngine;
using System;

public class TweenerTest : MonoBehaviour
{

	private static Action OnForwardDone;

	private static Action OnRewindDone;

	public void OnGUI()
	{
		if (GUILayout.Button("Test") == true)
		{

			var sequence = new ME.Tweener.MultiTag()
			{
				tag1 = this,
				tag2 = "test"
			};

			// Tweens carrying this tag are removed before the new tween is added with the same
			// tag, so clicks restart the tween instead of stacking new ones.
			TweenerGlobal.instance.removeTweens(sequence);
            
			TweenerGlobal.instance.addTween(this, 3f, 0f, 1f).tag(sequence).
				onComplete(() => { }).
				onCancel(() => { });
		}
	}

}
