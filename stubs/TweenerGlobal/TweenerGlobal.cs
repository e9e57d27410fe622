// Stand-in for the ME tweener's global access point: two tweeners on a hidden object, one on unscaled and one on scaled (game) time.
using UnityEngine;

public class TweenerGlobal : ME.Tweener {

    private static TweenerGlobal unscaled;
    private static TweenerGlobal scaled;

    /// <summary>Advances with unscaled frame time.</summary>
    public static TweenerGlobal instance {
        get {
            Create();
            return unscaled;
        }
    }

    /// <summary>Advances with Time.deltaTime (scaled by Time.timeScale).</summary>
    public static TweenerGlobal gameTimeInstance {
        get {
            Create();
            return scaled;
        }
    }

    /// <summary>Tweens running on both.</summary>
    public static int Count() => (unscaled == null ? 0 : unscaled.count) + (scaled == null ? 0 : scaled.count);

    private static void Create() {
        if (unscaled != null && scaled != null) return;
        var go = new GameObject("TweenerGlobal");
        Object.DontDestroyOnLoad(go);
        unscaled = go.AddComponent<TweenerGlobal>();
        scaled = go.AddComponent<TweenerGlobal>();
        scaled.useGameTime = true;
    }

}

/// <summary>onComplete/onCancel with the tweened object; extensions so that a parameterless delegate { } picks the Action forms.</summary>
public static class TweenerGlobalExtensions {

    public static ME.Tweener.Tween<T> onComplete<T>(this ME.Tweener.Tween<T> tween, System.Action<T> callback) => tween.onCompleteWith(callback);

    public static ME.Tweener.Tween<T> onCancel<T>(this ME.Tweener.Tween<T> tween, System.Action<T> callback) => tween.onCancelWith(callback);

}
