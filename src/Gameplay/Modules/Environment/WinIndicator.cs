/*
 * Mirrors the battle wind's visual direction into an integer Animator parameter. Awake hashes the
 * parameter name and writes the starting -1. Each Update fetches the wind from Battle.current once
 * a battle exists, and sets the parameter again only when the index has changed.
 */
using MW2;
using UnityEngine;

namespace MW2.Gameplay.Modules.Environment
{
  public class WinIndicator : MonoBehaviour
  {
    private static readonly string windDirectionParameterName = "Direction";
    private int windDirectionParameterHash;
    public Animator animator;
    /// <summary>
    /// -1 matches the index Wind sets while idle, so nothing is written until a blow starts.
    /// </summary>
    private int currentState = -1;
    private Wind wind;

    private void Awake()
    {
      this.windDirectionParameterHash = Animator.StringToHash(WinIndicator.windDirectionParameterName);
      this.SetupAnimation();
    }

    private void Update()
    {
      if (!this.InitWindModule())
        return;
      this.UpdateWindState();
    }

    private void SetupAnimation() => this.animator.SetInteger(this.windDirectionParameterHash, this.currentState);

    private void UpdateWindState()
    {
      if (this.wind == null || this.currentState == this.wind.visualDirectionIndex)
        return;
      this.currentState = this.wind.visualDirectionIndex;
      this.SetupAnimation();
    }

    private bool InitWindModule()
    {
      if (Battle.current == null)
        return false;
      if (this.wind != null)
        return true;
      this.wind = Battle.current.environment.wind;
      return true;
    }
  }
}
