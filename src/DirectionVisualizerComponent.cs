using System;
using System.Collections.Generic;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

/// <summary>
/// The arrow a player drags from points to a target, with an optional dotted path along the
/// route between them. Instances come from the pool of the battle's source arrow; hiding one
/// gives it back.
/// </summary>
public class DirectionVisualizerComponent : WindowComponent {

    [Flags]
    public enum ArrowMode {

        None = 0,
        ShowArrow = 1 << 0,
        ShowPath = 1 << 1

    }

    /// <summary>
    /// Source of the path dots, pooled and shared by all arrows of the source.
    /// </summary>
    public WindowComponent pathPoint;

    [NonSerialized] public Player owner;
    [NonSerialized] public Point pointFrom;
    [NonSerialized] public Point pointTo;

    private readonly List<WindowComponent> pathPoints = new List<WindowComponent>();

    public ArrowMode mode { get; private set; }
    public Vector2 from { get; private set; }
    public Vector2 to { get; private set; }

    public void InitFromSource(DirectionVisualizerComponent source) {

        this.pathPoint = source.pathPoint;

    }

    public void ShowArrow(Player actor, Point from, Point to, bool immediately, ArrowMode arrowMode) {

        this.ShowArrow(actor, from, to, to.GetPosition(), immediately, arrowMode);

    }

    /// <summary>
    /// The arrow runs from the source point to arrowTargetPosition; the path follows the route
    /// between the two points.
    /// </summary>
    public void ShowArrow(Player actor, Point from, Point to, Vector2 arrowTargetPosition, bool immediately, ArrowMode arrowMode) {

        this.pointFrom = from;
        this.pointTo = to;
        this.Show(actor, from.GetPosition(), arrowTargetPosition, arrowMode);

    }

    /// <summary>
    /// A free arrow between two places; its path is a straight line.
    /// </summary>
    public void ShowArrow(Player actor, Vector2 from, Vector2 to, bool immediately, ArrowMode arrowMode) {

        this.pointFrom = null;
        this.pointTo = null;
        this.Show(actor, from, to, arrowMode);

    }

    /// <summary>
    /// Shows the arrow and path once and hides them after the path fade time; callback runs
    /// then.
    /// </summary>
    public void ShowArrowAnimated(Player actor, Point from, Point to, Action callback) {

        this.ShowArrow(actor, from, to, true, ArrowMode.ShowArrow | ArrowMode.ShowPath);

        var duration = Battle.current == null ? 0f : Battle.current.parameters.routeVisualizer.pathFadeDuration;
        TweenerGlobal.instance.removeTweens(this);
        TweenerGlobal.instance.addTween(this, duration, 0f, 1f).tag(this, Battle.current).onComplete(delegate () {

            this.HideArrow(true);
            if (callback != null) callback();

        });

    }

    /// <summary>
    /// Hides the arrow; without immediately it goes back to the pool after the path fade time.
    /// </summary>
    public void HideArrow(bool immediately) {

        this.mode = ArrowMode.None;
        this.owner = null;
        this.pointFrom = null;
        this.pointTo = null;
        this.ClearPath();
        TweenerGlobal.instance.removeTweens(this);

        var duration = immediately == true || Battle.current == null ? 0f : Battle.current.parameters.routeVisualizer.pathFadeDuration;
        if (duration <= 0f) {

            this.Release();
            return;

        }

        TweenerGlobal.instance.addTween(this, duration, 0f, 1f).tag(this, Battle.current).onComplete(delegate () {

            this.Release();

        });

    }

    public void Unload() {

        TweenerGlobal.instance.removeTweens(this);
        this.ClearPath();

    }

    private void Show(Player actor, Vector2 from, Vector2 to, ArrowMode arrowMode) {

        TweenerGlobal.instance.removeTweens(this);

        this.owner = actor;
        this.from = from;
        this.to = to;
        this.mode = arrowMode;
        this.gameObject.SetActive(true);

        this.ClearPath();
        if ((arrowMode & ArrowMode.ShowPath) != 0) this.BuildPath();

    }

    /// <summary>
    /// Dots every path point distance along the route when the arrow joins two points, or along
    /// the straight line otherwise.
    /// </summary>
    private void BuildPath() {

        var battle = Battle.current;
        if (this.pathPoint == null || battle == null) return;

        var step = battle.parameters.routeVisualizer.pathPointDistance;
        if (step <= 0f) return;

        var fromInfo = this.pointFrom == null ? null : this.pointFrom.info as PointInfo;
        var toInfo = this.pointTo == null ? null : this.pointTo.info as PointInfo;
        var direction = true;
        var route = fromInfo == null || toInfo == null ? null : battle.routes.Find(fromInfo, toInfo, out direction);
        if (route != null) {

            var spline = route.spline;
            for (var distance = step; distance < spline.length; distance += step) {

                this.AddPathPoint(spline.InterpolateByDistance(distance, distance / spline.length, 0, direction));

            }

            return;

        }

        var length = Vector2.Distance(this.from, this.to);
        for (var distance = step; distance < length; distance += step) {

            this.AddPathPoint(Vector2.Lerp(this.from, this.to, distance / length));

        }

    }

    private void AddPathPoint(Vector2 position) {

        var point = this.pathPoint.Spawn();
        point.SetParent(this, false);
        point.GetRectTransform().anchoredPosition = position;
        this.pathPoints.Add(point);

    }

    private void ClearPath() {

        for (int i = 0; i < this.pathPoints.Count; ++i) {

            if (this.pathPoints[i] != null) this.pathPoints[i].Recycle();

        }

        this.pathPoints.Clear();

    }

    private void Release() {

        this.gameObject.SetActive(false);
        this.Recycle();

    }

}
