/*
 * Base class for skill elements. Setup stores the SkillItem and progress values; Activate then
 * calls one virtual hook chosen by that item's moving state. Subclasses override the hooks,
 * GetValue and GetObjects. Setup must come before Activate, GetProgress or owner, because each of
 * them dereferences the stored skill item.
 */
namespace MW2.Database.Skills {

	using System.Collections.Generic;
	using MW2.Gameplay.Scene;
	using UnityEngine;

	public class SkillInfoElementBase : DatabaseMonoItem<SkillInfoElementBase>, IDatabaseSkillItem {

		/// <summary>
		/// Always reads Battle.current; the battle passed to Setup and SetBattle is not stored.
		/// </summary>
		protected MW2.Gameplay.Battle battle { get { return MW2.Gameplay.Battle.current; } }
		protected SkillItem skillItem { get; private set; }
		protected MW2.Gameplay.Player owner { get { return this.skillItem.owner; } }
		private float progress = 1f;
		private float lastProgress = 1f;

		public void SetBattle(Gameplay.Battle battle) {
			
		}

		public MW2.Gameplay.Player GetOwner() {

			return this.owner;

		}

		public Gameplay.Battle GetBattle() {
			
			return this.battle;

		}
		
		/// <summary>
		/// The battle argument is unused. Progress defaults to 1, which is what Timeout.Call passes
		/// for begin and end elements.
		/// </summary>
		public virtual void Setup(Gameplay.Battle battle, SkillItem skillItem, float progress = 1f, float lastProgress = 1f) {
			
			this.progress = progress;
			this.lastProgress = lastProgress;
			this.skillItem = skillItem;

		}
		
    public virtual List<MW2.Gameplay.Scene.ISceneObject> GetObjects() {
      return null;
    }

      protected virtual void OnMoveBegin() {



      }
			
			protected virtual void OnMove() {



			}
			
			protected virtual void OnMoveEnd() {



			}

			protected virtual void OnActivate() {



			}

			protected virtual void OnDeactivate() {



			}
			
			/// <summary>
			/// Returns 0 unless a subclass overrides it; ValueValidator compares this value against
			/// its threshold.
			/// </summary>
			public virtual float GetValue() {
				
				return 0f;

			}

			/// <summary>
			/// Stored progress is reported only in the None state; every moving state reports 1,
			/// matching the 1 that Timeout.Update passes during Move.
			/// </summary>
			public virtual float GetProgress() {

				if (this.skillItem.GetMovingState() == SkillItem.MovingState.None) return this.progress;
				return 1f;
				
			}

			public virtual float GetLastProgress() {

				if (this.skillItem.GetMovingState() == SkillItem.MovingState.None) return this.lastProgress;
				return 1f;
				
			}
			
			public void Activate() {

				// Each moving state maps to exactly one hook, so a moving skill never reaches
				// OnActivate.
				switch (this.skillItem.GetMovingState()) {

					case SkillItem.MovingState.None:
						this.OnActivate();
						break;

					case SkillItem.MovingState.Begin:
						this.OnMoveBegin();
						break;

					case SkillItem.MovingState.Move:
						this.OnMove();
						break;

					case SkillItem.MovingState.End:
						this.OnMoveEnd();
						break;

				}

			}

			public void Deactivate() {

				this.OnDeactivate();

			}

		}

}
