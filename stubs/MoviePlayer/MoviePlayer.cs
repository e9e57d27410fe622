// Stand-in for the movie player plug-in (MoviePlayer): keeps its state, decodes nothing (a movie loads only when its file exists; it has no frames).
using System;
using UnityEngine;

public class MoviePlayerBase : MonoBehaviour {

    public event Action<MoviePlayerBase> OnComplete;

    public bool play;
    public bool loop;
    public int videoFrame;
    public float framerate = 25f;
    public AudioClip audioSource;
    public Texture2D framebuffer;

    /// <summary>Opens the movie file: a frame buffer is made when the file exists.</summary>
    public bool Load(string path) {

        if (string.IsNullOrEmpty(path) == true || System.IO.File.Exists(path) == false) return false;
        this.framebuffer = new Texture2D(1, 1);
        this.videoFrame = 0;
        return true;

    }

    public void Unload() {

        this.play = false;
        this.framebuffer = null;
        this.videoFrame = 0;

    }

    /// <summary>A playing movie has no frames headless: a single play ends on the next frame; a loop plays on.</summary>
    public void Update() {

        if (this.play == false || this.loop == true) return;
        this.play = false;
        if (this.OnComplete != null) this.OnComplete(this);

    }

}

public class MoviePlayer : MoviePlayerBase { }
