/*
 * A MonoBehaviour that declares a static Action field and creates an empty lambda in Start.
 */
using UnityEngine;
using System;

public class TestLambda : MonoBehaviour
{

	private static Action forEvent;

	public void Start()
	{

		Action a = () => { };

	}

}
