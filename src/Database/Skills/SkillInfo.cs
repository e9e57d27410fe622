/*
 * Defines a skill as a list of items: each has an element gated by a start condition and a timeout
 * that runs begin, per-frame and end elements. Activate sends the battle and skill item to every
 * item. Each item runs its timeout's onBegin element, then its main element if the start condition
 * passes. UpdateValues is then called repeatedly and reports completion only once every item has
 * run its onEnd step. Every element gets Setup with the same SkillItem before it is activated,
 * because element activation and progress read that item's moving state.
 */
using System;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Audio;
using UnityEngine.UI.Windows.Components;

namespace MW2.Database.Skills {
	public class SkillInfo : DatabaseServerMonoItemInfo<SkillInfo> {

		[Header("Cost")]
		public int requiredHeroLevel;
		/// <summary>
		/// Only read here by GetFullText, which formats it as time in minutes and seconds from a
		/// number of seconds.
		/// </summary>
		public float cooldown = 0f;
		public int cardCost;

		[Header("Activate Condition")]
		public ActivateCondition activateCondition = ActivateCondition.OnClick;

		[Header("Hero Visual Effect")]
		public SkillVisualEffect onUseHeroEffects;
		public ResourceAuto heroEffectResource;

		[Header("SFX")]
		public UnityEngine.UI.Windows.Audio.Component sfxOnUse = new UnityEngine.UI.Windows.Audio.Component();

		[Header("Elements")]
		public Item[] items;

		public enum ActivateCondition : byte {
			OnClick,
			OnClickWithWorldPoint,
			Always,
		}
		
		[Serializable]
		public class Condition {
			
			[Serializable]
			public class BaseValidator {
				
				[Header("Base")]
				public bool active = false;

				/// <summary>
				/// Checks validation condition on element. 
				/// </summary>
				/// <param name="element">Element in current moment</param>
				/// <param name="skillItem">SkillItem data</param>
				/// <returns>Returns true if success</returns>
				public virtual bool IsValid(SkillInfoElementBase element, SkillItem skillItem) {

					// An inactive validator never blocks, so both overloads return true without
					// running the subclass check.
					if (this.active == false) return true;
					return this.IsValid_INTERNAL(element, skillItem);

				}

				protected virtual bool IsValid_INTERNAL(SkillInfoElementBase element, SkillItem skillItem) {

					return true;

				}

				public virtual bool IsValid(float value, SkillItem skillItem) {

					if (this.active == false) return true;
					return this.IsValid_INTERNAL(value, skillItem);

				}

				protected virtual bool IsValid_INTERNAL(float value, SkillItem skillItem) {

					return true;

				}

			}

			[Serializable]
			public class ValueValidator : BaseValidator {

				/// <summary>
				/// Equals is 4 rather than 3 so that the combined values stay distinct bit sets:
				/// MoreAndEquals is 5 and LessAndEquals is 6.
				/// </summary>
				public enum Type : byte {

					Any = 0,
					More = 1,
					Less = 2,
					Equals = 4,

					MoreAndEquals = More | Equals,
					LessAndEquals = Less | Equals,

				}
				
				[Header("Value Validation")]
				public Type type = Type.Any;
				public float value;

				protected override bool IsValid_INTERNAL(SkillInfoElementBase element, SkillItem skillItem) {

					// The element's own value is checked, which is 0 unless the element subclass
					// overrides GetValue.
					return this.IsValid_INTERNAL(element.GetValue(), skillItem);

				}
				
				protected override bool IsValid_INTERNAL(float value, SkillItem skillItem) {

					// Any is 0, so every bit test below would fail; returning early makes Any mean
					// "always passes".
					if (this.type == Type.Any) return true;
					
					var result = false;
					var more = false;
					var less = false;
					var equals = false;
					if ((this.type & Type.More) == Type.More) {
						more = value > this.value;
					}
					if ((this.type & Type.Less) == Type.Less) {
						less = value < this.value;
					}
					if ((this.type & Type.Equals) == Type.Equals) {
						equals = value == this.value;
					}

					// Passes if any selected comparison holds. For example, MoreAndEquals with
					// threshold 5 and value 5 gives more false and equals true, so it passes.
					result = (more || less || equals);

					return result;

				}

			}

			[Serializable]
			public class TimeValidator : BaseValidator {

				[Header("Time Validation")]
				public float every = 0f;

				protected override bool IsValid_INTERNAL(SkillInfoElementBase element, SkillItem skillItem) {

					// Splits time into buckets of length every and compares the bucket of the
					// current frame with that of the previous one. With every 0.5, lastTime 0.9
					// and currentTime 1.1, the buckets are 1 and 2, so it passes.
					var start = Mathf.FloorToInt(skillItem.currentTime / this.every);
					var end = Mathf.FloorToInt(skillItem.lastTime / this.every);

					// Only if some time passed and some element action processing needed
					return start != end;

				}

			}

			public ValueValidator valueValidator = new ValueValidator();
			public TimeValidator timeValidator = new TimeValidator();

			/// <summary>
			/// Checks validation condition on element.
			/// </summary>
			/// <param name="element">Element in current moment</param>
			/// <returns>Returns true if success</returns>
			public bool IsValid(SkillInfoElementBase element, SkillItem skillItem) {

				// Both validators must pass, and an inactive one counts as passing.
				return this.valueValidator.IsValid(element, skillItem) == true &&
					this.timeValidator.IsValid(element, skillItem) == true;

			}

			/// <summary>
			/// Checks validation condition on value.
			/// </summary>
			/// <param name="value">Value to check</param>
			/// <returns>Returns true if success</returns>
			public bool IsValid(float value, SkillItem skillItem) {

				// Only the value validator applies to a bare number; the time validator is not
				// consulted.
				return this.valueValidator.IsValid(value, skillItem);

			}

		}
		
		[Serializable]
		public class Timeout {
			
			[Header("Base")]
			public bool active = false;

			[Header("Value")]
			public float time = 0f;
			
			[Header("Update Condition (Every frame)")]
			public Condition condition;

			[TimeoutUpdate()]
			public SkillInfoElementBase element;
			
			[Header("Begin/End Elements")]
			public SkillInfoElementBase onBegin;
			public SkillInfoElementBase onEnd;

			/// <summary>
			/// Returns false when inactive, true for a negative time (no limit), and otherwise true
			/// while the elapsed time has not passed the limit. With time 3, elapsed 2 passes and
			/// elapsed 4 fails.
			/// </summary>
			public bool IsValid(float time) {
				
				if (this.active == false) return false;
				return (this.time < 0f || this.time >= time);

			}
			
			public void Update(Gameplay.Battle battle, SkillItem skillItem) {

				if (this.active == false || this.element == null) return;

				// Setup runs before the condition check because the condition reads the element's
				// value, and that value can depend on the skill item.
				this.element.Setup(battle, skillItem);

				// While the skill item is in the Move state, the condition is bypassed and the
				// element fires every call.
				if (skillItem.GetMovingState() == SkillItem.MovingState.Move || this.condition.IsValid(this.element, skillItem) == true) {

					// Outside Move, progress is the share of the timeout that has elapsed. With
					// time 4 and currentTime 1 it is 0.25; in Move both values are pinned to 1.
					var progress = (skillItem.GetMovingState() == SkillItem.MovingState.Move ? 1f : (skillItem.currentTime / this.time));
					var progressLast = (skillItem.GetMovingState() == SkillItem.MovingState.Move ? 1f : (skillItem.lastTime / this.time));
					this.element.Setup(battle, skillItem, progress, progressLast);
					this.element.Activate();

				}

			}

			/// <summary>
			/// Reports true whenever onBegin is assigned, even for an inactive timeout, because the
			/// active check lives inside Call.
			/// </summary>
			public bool OnBegin(Gameplay.Battle battle, SkillItem skillItem) {
				
				if (this.onBegin != null) {

					this.Call(this.onBegin, battle, skillItem, (item) => { item.Activate(); });
					return true;

				}

				return false;

			}

			public void OnEnd(Gameplay.Battle battle, SkillItem skillItem) {

				this.Call(this.onEnd, battle, skillItem, (item) => { item.Activate(); });
				
			}

			/// <summary>
			/// Does nothing for an inactive timeout. Otherwise the element is set up at full
			/// progress (1, 1) before the callback activates it.
			/// </summary>
			private void Call(SkillInfoElementBase element, Gameplay.Battle battle, SkillItem skillItem, Action<SkillInfoElementBase> callback) {
				
				if (this.active == false) return;

				if (element != null) {

					element.SetBattle(battle);
					element.Setup(battle, skillItem, 1f, 1f);
					callback.Invoke(element);

				}

			}

		}

		[Serializable]
		public class Item {

			[Header("Begin Condition")]
			public Condition startCondition;
			public SkillInfoElementBase element;
			
			[Header("Timeout Condition")]
			public Timeout timeout;

			/// <summary>
			/// Returns the raw timeout time, even when the timeout is inactive or negative.
			/// </summary>
			public float GetTime() {

				return this.timeout.time;

			}

			/// <summary>
			/// Deactivates the timeout's onBegin element, not the main element, and ignores the
			/// timeout's active flag. Returns true only if an onBegin element exists.
			/// </summary>
			public bool Deactivate(Gameplay.Battle battle, SkillItem skillItem) {

				if (this.timeout.onBegin == null) return false;

				this.timeout.onBegin.SetBattle(battle);
				this.timeout.onBegin.Setup(battle, skillItem);
				this.timeout.onBegin.Deactivate();
				return true;

			}

			public bool Activate(Gameplay.Battle battle, SkillItem skillItem) {

				// The onBegin step runs first, so it fires even when the start condition below
				// fails.
				var result = this.timeout.OnBegin(battle, skillItem);

				if (skillItem.GetMovingState() == SkillItem.MovingState.Move) {
					this.timeout.Update(battle, skillItem);
				}

				if (this.element != null) {

					this.element.Setup(battle, skillItem);
					// An activated main element returns true immediately; the fallback result
					// below is then not used.
					if (this.startCondition.IsValid(this.element, skillItem) == true) {
						
						this.element.Activate();
						return true;

					}

				}

				// Also counts as activated when the timeout is active and not already expired at
				// time 0. For example, an active timeout of 2 seconds makes this true even if the
				// start condition failed.
				return (result == true || this.timeout.IsValid(0f) == true);

			}

			/// <summary>
			/// Returns true when the item is finished. Outside Move, the timeout updates and
			/// returns false while it is still running. After it expires, or if it is inactive,
			/// OnEnd runs and true is returned. In Move, the timeout updates and then OnEnd also
			/// runs on the same call. No flag records that OnEnd ran, so each further call after
			/// completion repeats it.
			/// </summary>
			public bool Update(float timeSinceActivate, Gameplay.Battle battle, SkillItem skillItem) {

				if (skillItem.GetMovingState() == SkillItem.MovingState.Move) {

					this.timeout.Update(battle, skillItem);

				} else {

					if (this.timeout.IsValid(timeSinceActivate) == true) {

						this.timeout.Update(battle, skillItem);
						return false;

					}

				}

				this.timeout.OnEnd(battle, skillItem);
				return true;

			}

		}

		/// <summary>
		/// Gives the longest timeout among the items, starting from 0. For example, times 2, -1 and
		/// 5 give 5, and no items give 0.
		/// </summary>
		public float GetTime() {

			var time = 0f;
			for (int i = 0; i < this.items.Length; ++i) {

				time = Mathf.Max(time, this.items[i].GetTime());

			}
			return time;

		}

		/// <summary>
		/// Builds rich text with the title in the given font size, then the description, cooldown
		/// and activation type. The cooldown line is left out for passive skills, but its
		/// surrounding newlines stay.
		/// </summary>
		public string GetFullText(int size = 30) {

			var txt = "";
			var ans = "";
			if (this.activateCondition == SkillInfo.ActivateCondition.Always) {

				ans = "Passive";

			} else if (this.activateCondition == SkillInfo.ActivateCondition.OnClick) {

				ans = "Active";

			}

			if (this.activateCondition == SkillInfo.ActivateCondition.OnClickWithWorldPoint) {

				ans = "Active (with world point)";

			}

			var nl = Environment.NewLine;
			txt = "<color=white><size=" + size + ">{0}</size></color>" + nl + nl + "{1}" + nl + nl + (this.activateCondition != SkillInfo.ActivateCondition.Always ? "<color=yellow>Cooldown: {2}</color>" : string.Empty) + nl + "<color=cyan>Type: {3}</color>";
			return string.Format(txt, this.title, this.description, TextComponent.FormatValue(this.cooldown, TextValueFormat.TimeMSFromSeconds), ans);

		}
		
		public bool Deactivate(Gameplay.Battle battle, SkillItem skillItem) {

			var result = false;
			// Every item is deactivated; the result is true if any item had an onBegin element to
			// deactivate.
			foreach (var item in this.items) {

				var activate = item.Deactivate(battle, skillItem);
				if (result == false) result = activate;

			}

			return result;

		}

		public bool Activate(Gameplay.Battle battle, SkillItem skillItem) {

			var result = false;
			foreach (var item in this.items) {

				var activate = item.Activate(battle, skillItem);
				// Keeps the first true result, but the loop still activates every remaining item.
				if (result == false) result = activate;

			}

			return result;

		}

		public bool UpdateValues(float timeSinceActivate, Gameplay.Battle battle, SkillItem skillItem) {

			var finished = true;
			foreach (var item in this.items) {

				// The non-short-circuit &= still updates every item after one reports unfinished.
				// The result is true only if all items finished, and it is also true for an empty
				// list.
				finished &= item.Update(timeSinceActivate, battle, skillItem);

			}

			return finished;

		}

	}

}
