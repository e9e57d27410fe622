/*
 * In Awake it reports its GameObject to TestObjectLoad.OnAwake, which marks when an instance of
 * the loaded scene has come up.
 */
using UnityEngine;

public class TestLoadSceneCallback : MonoBehaviour
{

	public void Awake()
	{

		TestObjectLoad.OnAwake(this.gameObject);

	}

}
