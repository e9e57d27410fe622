/*
 * An IMGUI benchmark that times prefab and scene loading with a Stopwatch. Prefab loads stop the
 * watch inline, after instantiation. Scene loads are additive, so the watch stops only in
 * LoadSceneCallback. A TestLoadSceneCallback object in the scene triggers that callback from its
 * Awake, through the static OnAwake. The make100 and make100Index fields let the callback wait for
 * all 100 scene loads of a batch before stopping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI.Windows;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class TestObjectLoad : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and read by OnAwake. A scene's callback object must not wake before this
    /// component, or instance is null.
    /// </summary>
    private static TestObjectLoad instance;

	public string prefab;
	public string scene;
    
    /// <summary>
    /// A new stopwatch is made for each run; the watch of the previous run is replaced.
    /// </summary>
    private Stopwatch stopwatch;

    public void Awake()
    {
        TestObjectLoad.instance = this;
    }

    public void OnGUI()
	{

        if (GUILayout.Button("Unload") == true)
        {
            Resources.UnloadUnusedAssets();
        }

        if (GUILayout.Button("Load Prefab (100)") == true)
        {
            this.LoadPrefab100();
        }

        if (GUILayout.Button("Load Scene (100)") == true)
        {
            this.LoadScene100();
        }

        if (GUILayout.Button("Load Prefab") == true)
        {
            this.LoadPrefab();
        }

		if (GUILayout.Button("Load Scene") == true)
		{
			this.LoadScene();
		}
        
		if (GUILayout.Button("Load Prefab Async") == true)
        {
            this.StartCoroutine(this.LoadPrefabAsync());
        }

		if (GUILayout.Button("Load Scene Async") == true)
		{
			this.StartCoroutine(this.LoadSceneAsync());
		}

	}

    /// <summary>
    /// make100 is true for 100-load batches; make100Index counts the scene callbacks seen so far in
    /// the batch.
    /// </summary>
    private bool make100;
    private int make100Index;

    /// <summary>
    /// The 100 loads and instantiations are synchronous, so the watch stops here. The make100 flags
    /// matter only to scene callbacks.
    /// </summary>
    private void LoadPrefab100()
    {
        this.make100 = true;
        this.make100Index = 0;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        for (int i = 0; i < 100; ++i)
        {
            var source = WindowSystemResources.Load<GameObject>(this.prefab);
            var copy = Instantiate(source);
        }
        this.stopwatch.Stop();
    }

    /// <summary>
    /// LoadScene queues the loads, and the scenes come in on a later frame. So the watch is stopped
    /// by the 100th callback, not here.
    /// </summary>
    private void LoadScene100()
    {
        this.make100 = true;
        this.make100Index = 0;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        for (int i = 0; i < 100; ++i)
        {
            SceneManager.LoadScene(this.scene, LoadSceneMode.Additive);
        }
    }

    private void LoadPrefab()
    {
        this.make100 = false;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        var source = WindowSystemResources.Load<GameObject>(this.prefab);
        var copy = Instantiate(source);
        this.stopwatch.Stop();
    }

    private void LoadScene()
    {
        this.make100 = false;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        // The watch keeps running until the loaded scene's callback object wakes and calls
        // LoadSceneCallback.
        SceneManager.LoadScene(this.scene, LoadSceneMode.Additive);
    }
    
    private IEnumerator<byte> LoadPrefabAsync()
    {
        this.make100 = false;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        var source = Resources.LoadAsync(this.prefab);
        // Polls once per frame until the async resource load is done, then instantiates and stops
        // the watch.
        while (source.isDone == false)
        {
            yield return 0;
        }
        var copy = Instantiate(source.asset as GameObject);
        this.stopwatch.Stop();
    }

    private IEnumerator<byte> LoadSceneAsync()
    {
        this.make100 = false;
        this.stopwatch = new Stopwatch();
        this.stopwatch.Start();
        // The loop only waits for the load to finish; stopping the watch is left to the scene's
        // Awake callback.
        var source = SceneManager.LoadSceneAsync(this.scene, LoadSceneMode.Additive);
        while (source.isDone == false)
        {
            yield return 0;
        }
        yield return 0;
    }

    /// <summary>
    /// In batch mode only the 100th call stops the watch. Calls 1 to 99 just count, so after
    /// LoadScene100 the time spans all 100 scenes. Otherwise the first call stops it.
    /// </summary>
    private void LoadSceneCallback(GameObject copy)
    {
        if (this.make100 == true)
        {
            ++this.make100Index;
            if (this.make100Index == 100)
            {
                this.stopwatch.Stop();
            }
        }
        else
        {
            this.stopwatch.Stop();
        }
    }

    /// <summary>
    /// The static entry point scene objects use to reach the live instance; it needs Awake to have
    /// set instance.
    /// </summary>
    public static void OnAwake(GameObject copy)
    {
        TestObjectLoad.instance.LoadSceneCallback(copy);
    }

}
