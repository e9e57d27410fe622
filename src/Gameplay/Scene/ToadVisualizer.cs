/*
 * Presents a Toad in the scene: attack and idle animations, a line-renderer tongue, a size that
 * grows with the kill count, and an explosion effect. Toad calls Init when the visualizer is
 * attached. Init hashes the animator parameter names and stores the toad that Explode uses, so it
 * must run before the animation and explode methods.
 */
using ME;
using MW2;
using MW2.Database;
using MW2.Database.Skills;
using MW2.Gameplay.Modules.Environment;
using System;
using UnityEngine;

namespace MW2.Gameplay.Scene
{
  public class ToadVisualizer : SceneObject
  {
    public Animator animator;
    public string attachTriggerName = "Attack";
    public string idleStateName = "Idle";
    public LineRenderer tongue;
    public ME.Ease.Type easeType = ME.Ease.Type.OutBounce;
    public float tongueMinLenght = 1.5f;
    /// <summary>
    /// Toad uses this as the lowest tongue speed when it starts an attack.
    /// </summary>
    public float tongueVelocity = 500f;
    public float minScale = 30f;
    public float maxScale = 60f;
    public SkillVisualEffect explodeEffect;
    private int attackId;
    private int idleId;
    private Toad toad;
    /// <summary>
    /// Negative until the first SetScaleProgress, which then sets the scale directly instead of
    /// tweening.
    /// </summary>
    private float lastScale = -1f;
    private float targetScale;

    public void Init(Toad toad)
    {
      this.attackId = Animator.StringToHash(this.attachTriggerName);
      this.idleId = Animator.StringToHash(this.idleStateName);
      this.toad = toad;
    }

    public void ShowAttack()
    {
      if (this.animator == null)
        return;
      this.animator.ResetTrigger(this.attackId);
      this.animator.SetTrigger(this.attackId);
    }

    public void ChangeIdle()
    {
      if (this.animator == null)
        return;
      int idleIndex = Battle.current.random.GetInt(0, 7);
      this.animator.SetInteger(this.idleId, idleIndex);
    }

    public void SetScaleProgress(float progress, float duration)
    {
      // Progress 0.5 with the default 30 and 60 gives 45.
      this.targetScale = Mathf.Lerp(this.minScale, this.maxScale, progress);
      if (this.lastScale <= 0f)
      {
        this.transform.localScale = new Vector3(this.targetScale, this.targetScale, 1f);
        this.lastScale = this.targetScale;
      }
      else
      {
        float from = this.lastScale;
        // Earlier scale tweens on this object are removed first, so only one runs. Each tween
        // starts from the last applied scale and lasts 0.3 seconds.
        global::TweenerGlobal.instance.removeTweens((object) this);
        global::TweenerGlobal.instance.addTween<ToadVisualizer>(this, 0.3f, from, this.targetScale).tag((object) this, (object) Battle.current).ease(ME.Ease.GetByType(this.easeType)).onUpdate((Action<ToadVisualizer, float>) ((obj, value) =>
        {
          // The tween can outlive the battle or this object, so updates stop once either is gone.
          if (Battle.current == null || this == null)
            return;
          this.lastScale = value;
          this.transform.localScale = new Vector3(value, value, 1f);
        }));
      }
    }

    public void SetTongueProgress(Vector2 targetPosition, float progress)
    {
      if (this.tongue == null)
        return;
      Vector2 vector2 = targetPosition - this.tongue.transform.position.XY();
      float magnitude = vector2.magnitude;
      // The length is the target distance times progress, at least tongueMinLenght, divided by
      // this object's x scale. With distance 300, progress 0.5 and scale 45, that is max(1.5, 150)
      // / 45 ≈ 3.33.
      float tongueLength = Mathf.Max(this.tongueMinLenght, magnitude * progress) / this.transform.localScale.x;
      // This sets the line's third point, so the tongue LineRenderer needs at least three
      // positions. The rotation then turns its local up axis toward the target.
      this.tongue.SetPosition(2, new Vector3(0.0f, tongueLength, 0.0f));
      this.tongue.transform.rotation = Quaternion.FromToRotation(Vector3.up, vector2);
    }

    public void Explode()
    {
      if ((DatabaseMonoItemBase) this.explodeEffect == (DatabaseMonoItemBase) null)
        return;
      this.toad.module.ShowVisualEffect(this.explodeEffect, false);
    }
  }
}
