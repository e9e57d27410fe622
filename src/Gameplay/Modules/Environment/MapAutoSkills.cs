/*
 * Owns every AutoSkill built from one AutoSkills map asset and ticks each of them in turn.
 * InitSkills creates one AutoSkill per spline entry and one per multi-spline entry whose skill
 * type is not None. It keeps each AutoSkill's Value in values.skills in the same order, so a
 * copied Value can be restored by RestoreState without running any skill setup again.
 */
using MW2.Database.Map;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Extensions;

namespace MW2.Gameplay.Modules.Environment {
    public class MapAutoSkills {
        public MapAutoSkills(Module module, AutoSkills autoSkills) {
            this.module = module;
            this.autoSkills = autoSkills;
        }

        public readonly AutoSkills autoSkills;
        private readonly Module module;
        public Value values = new Value();

        private readonly List<AutoSkill> skills = new List<AutoSkill>();

        //======================================

        private void RemoveSkills() {
            for(int i = 0; i < skills.Count; i++) {
                var skill = skills[i];
                skill.Remove();
            }

            values.skills.Clear();
            skills.Clear();
        }

        /// <summary>
        /// Does nothing, and keeps any existing skills, when no AutoSkills data was given.
        /// Otherwise it replaces all current skills, and stops after the removal if there are no
        /// single splines.
        /// </summary>
        public void InitSkills() {
            if(autoSkills == null)
                return;
            RemoveSkills();

            if(autoSkills.skillSplines == null)
                return;

            for(int i = 0; i < autoSkills.skillSplines.Count; i++) {
                var sk = autoSkills.skillSplines[i];
                if(sk.skillType == AutoSkills.SkillSpline.SkillType.None)
                    continue;

                var rallySkill = new AutoSkill(module, sk);
                skills.Add(rallySkill);
                values.skills.Add(rallySkill.values);
            }

            for(int i = 0; i < autoSkills.multiSplineSkills.Count; i++) {
                var sk = autoSkills.multiSplineSkills[i];
                if(sk.skillType == AutoSkills.SkillSpline.SkillType.None)
                    continue;

                var multiskill = new AutoSkill(module, autoSkills, i);
                skills.Add(multiskill);
                values.skills.Add(multiskill.values);
            }
        }

        public void AdvanceTick(float deltaTime) {
            for(int i = 0; i < skills.Count; i++) {
                var rs = skills[i];
                rs.AdvanceTick(deltaTime);
            }
        }

        //======================================

        public void RestoreState() {
            skills.Clear();

            for(int i = 0; i < values.skills.Count; i++) {
                var v = values.skills[i];

                // The parameterless constructor skips Init, so restoring neither emits new skills
                // nor prepares effect pools. It only rebuilds the element wrappers.
                var skill = new AutoSkill();
                skill.values = v;

                skill.RestoreState();
                skills.Add(skill);
            }
        }

        public class Value {
            public List<AutoSkill.Value> skills = new List<AutoSkill.Value>();

            /// <summary>
            /// Copies each AutoSkill.Value instead of sharing the list, so changes to the copy's
            /// entries do not reach the source.
            /// </summary>
            public void CopyFrom(Value values) {
                skills = new List<AutoSkill.Value>(values.skills.Count);

                for(int i = 0; i < values.skills.Count; i++) {
                    var skill = new AutoSkill.Value();
                    skill.CopyFrom(values.skills[i]);

                    skills.Add(skill);
                }
            }
        }
    }
}
