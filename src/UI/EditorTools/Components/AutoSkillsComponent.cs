/*
 * Lets the map editor change the auto-skill splines stored in battle.map.environment.autoSkills.
 * For each spline, ShowComponents spawns draggable control points into container and builds a
 * SkillsSpline, which OnGUI draws. Setting selectedIdx turns the editing buttons on and loads that
 * spline into the nested Selected panel, whose toggle, inputs and type popup write straight back
 * to the data. Every structural change first edits the data lists and then calls ShowComponents,
 * which recycles all point components and rebuilds everything from the data. Init must run before
 * the component is shown, because ShowComponents reads battle and autoSkills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Gameplay;
using MW2.UI.EditorTools.EditorHUD;
using MW2.UI.Gameplay.Gameplay;
using MW2.Database.Map;
using MW2.Gameplay.Modules.Environment;

namespace MW2.UI.EditorTools.Components
{
    public class AutoSkillsComponent : WindowComponent
    {
        /// <summary>
        /// Panel for the selected spline. Init resolves the linked controls, and Show binds the
        /// SkillSpline that its handlers edit in place.
        /// </summary>
        [Serializable]
        public class Selected
        {
            public LinkerComponent loopCheckerLink;
            public LinkerComponent loopVelocityValueLink;
            public LinkerComponent emitPeriodValueLink;
            public LinkerComponent typeLink;
            public LinkerComponent applyButtonLink;

            private ToggleComponent loopChecker;
            private InputFieldComponent loopVelocityValue;
            private InputFieldComponent emitPeriodValue;
            private PopupComponent type;
            private ButtonComponent applyButton;

            private Battle battle;
            private AutoSkillsComponent autoSkillsComponent;
            /// <summary>
            /// Stays null until Show receives a spline, and every handler returns early while it is
            /// null.
            /// </summary>
            AutoSkills.SkillSpline skillSpline;

            public void Init(AutoSkillsComponent root, Battle battle)
            {
                this.autoSkillsComponent = root;
                this.battle = battle;

                // The linkers must be resolved first, because the item, text and callback setup
                // below calls the resolved components.
                this.loopCheckerLink.Get(ref this.loopChecker);
                this.loopVelocityValueLink.Get(ref this.loopVelocityValue);
                this.emitPeriodValueLink.Get(ref this.emitPeriodValue);
                this.applyButtonLink.Get(ref this.applyButton);
                this.typeLink.Get(ref this.type);

                // Adds a single toggle item, so Show can reflect the loop flag by selecting item
                // 0.
                this.loopChecker.AddItem<ToggleItemComponent>(true).SetText("Loop");
                this.applyButton.SetText("Apply");
                this.loopChecker.SetCallback(OnLoopValueChanged);
                this.applyButton.SetCallback(OnApply);
                // The popup lists the SkillType values in declared order. OnTypeChanged and Show
                // convert between popup index and enum value with a plain cast, so the two must
                // line up.
                var typeValues = Enum.GetValues(typeof(AutoSkills.SkillSpline.SkillType));
                this.type.SetItems(typeValues.Length,
                                   (ButtonComponent button, int index) => 
                                   {
                                       button.SetText(typeValues.GetValue(index).ToString());
                                   });
                this.type.SetCallback(OnTypeChanged);
            }

            void OnTypeChanged()
            {
                if (this.skillSpline == null) return;
                this.skillSpline.skillType = (AutoSkills.SkillSpline.SkillType)this.type.GetSelectedIndex();
            }

            /// <summary>
            /// Writes the flag and recalculates the matching drawn spline through the root. It then
            /// rebuilds every component, which recreates the SkillsSpline with the new loop value.
            /// </summary>
            void OnLoopValueChanged(bool value)
            {
                if (this.skillSpline == null) return;
                this.skillSpline.loop = value;
                this.autoSkillsComponent.OnLoopChanged(this.skillSpline);
                this.autoSkillsComponent.ShowComponents();
            }

            void OnApply()
            {
                if (this.skillSpline == null) return;

                float loopVelocity;
                // Text that fails to parse, or a negative value, leaves the old velocity in place
                // without any message. For example, "-1" is ignored and "0" is accepted. Parsing
                // uses the current culture.
                if (float.TryParse(this.loopVelocityValue.GetText(), out loopVelocity) == true && loopVelocity >= 0f)
                    this.skillSpline.velocity = loopVelocity;

                float emitPeriod;
                if (float.TryParse(this.emitPeriodValue.GetText(), out emitPeriod) == true && emitPeriod >= 0f)
                    this.skillSpline.emitPeriod = emitPeriod;
                
            }

            /// <summary>
            /// Stores the reference even when it is null, which makes the handlers do nothing. The
            /// controls are refreshed only for a non-null spline.
            /// </summary>
            public void Show(AutoSkills.SkillSpline skillSpline)
            {
                this.skillSpline = skillSpline;

                if (skillSpline == null) return;
                this.loopChecker.Select(0, this.skillSpline.loop);
                this.loopVelocityValue.SetText(this.skillSpline.velocity.ToString());
                this.emitPeriodValue.SetText(this.skillSpline.emitPeriod.ToString());
                this.type.Select((int)skillSpline.skillType, true);
            }
        }


        public Transform container;
        public ButtonComponent addSplineButton;
        public ButtonComponent removeSplineButton;
        public ButtonComponent addSplinePointButton;
        public ButtonComponent removeSplinePointButton;
        public ButtonComponent openCloseSplineButton;
        public ControlPointComponent splinePointSource;
        public GameObject selectedContainer;

        public Selected selected = new Selected();

        Battle battle;
        AutoSkills autoSkills;

        /// <summary>
        /// Holds one list of point components per spline, in the same order as
        /// autoSkills.skillSplines. The onDrag handlers index into this order through item.index.
        /// </summary>
        private readonly List<List<ControlPointComponent>> splinePoints = new List<List<ControlPointComponent>>();

        /// <summary>
        /// A value of -1 means no spline is selected.
        /// </summary>
        int _selectedIdx = -1;
        public int selectedIdx
        {
            get { return _selectedIdx; }
            // Does nothing when the value is unchanged. A non-negative value indexes skillSplines
            // with no bounds check, so callers must pass a valid index. Any change also clears the
            // selected point.
            set
            {
                if (_selectedIdx == value)
                    return;

                this._selectedIdx = value;
                if (_selectedIdx < 0) 
                {
                    this.DisableButtons();
                }
                else
                {
                    this.EnableButtons();
                    selected.Show(autoSkills.skillSplines[value]);
                }
                selectedSplinePoint = -1;
            }

        }
        /// <summary>
        /// Index of the last dragged point inside the selected spline, or -1 when no point is
        /// selected.
        /// </summary>
        private int selectedSplinePoint = -1;

        /// <summary>
        /// SkillsSpline copies in the same order as skillSplines. OnLoopChanged and onDrag look
        /// them up by spline index.
        /// </summary>
        private readonly List<SkillsSpline> splines = new List<SkillsSpline>();

        /// <summary>
        /// addSplineButton is left out, so a new spline can still be added when nothing is
        /// selected.
        /// </summary>
        private void DisableButtons()
        {
            this.removeSplineButton.SetDisabled();
            this.addSplinePointButton.SetDisabled();
            this.removeSplinePointButton.SetDisabled();
            this.openCloseSplineButton.SetDisabled();
            this.selectedContainer.SetActive(false);
        }
        private void EnableButtons()
        {
            this.removeSplineButton.SetEnabled();
            this.addSplinePointButton.SetEnabled();
            this.removeSplinePointButton.SetEnabled();
            this.openCloseSplineButton.SetEnabled();
            this.selectedContainer.SetActive(true);
        }

        public void Init(Battle battle)
        {
            this.battle = battle;
            this.autoSkills = this.battle.map.environment.autoSkills;

            this.selected.Init(this, this.battle);
        }

        /// <summary>
        /// selectedIdx may already be -1, in which case its setter returns early, so the buttons
        /// are disabled explicitly.
        /// </summary>
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.addSplineButton.SetEnabled();
            this.selectedIdx = -1;
            DisableButtons();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            this.ShowComponents();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            this.HideComponents();
        }

        /// <summary>
        /// A new spline starts with a single point at (0,0). The selection is cleared, so the new
        /// spline only becomes selected once its point is dragged.
        /// </summary>
        public void AddSpline()
        {
            var spline = new AutoSkills.SkillSpline();
            spline.points = new List<Vector2>();
            spline.points.Add(Vector2.zero);
            this.autoSkills.skillSplines.Add(spline);
            selectedIdx = -1;
            this.ShowComponents();
        }

        public void RemoveSpline()
        {
            if (this.selectedIdx < 0 || this.selectedIdx >= this.autoSkills.skillSplines.Count)
                return;

            // Later splines shift down one index, and the rebuild relabels their points to match.
            this.autoSkills.skillSplines.RemoveAt(selectedIdx);
            this.selectedIdx = -1;
            this.ShowComponents();
        }

        public void AddSplinePoint()
        {
            if (this.selectedIdx < 0 || this.selectedIdx >= this.autoSkills.skillSplines.Count)
                return;

            var autoSkillsSpline = this.autoSkills.skillSplines[this.selectedIdx];
            // Appends a point at (0,0) when no point is selected or the selected point is the
            // first or last one. Otherwise it inserts the midpoint after the selected point. For
            // example, with points (0,0),(10,0),(20,10) and point 1 selected, (15,5) is inserted
            // at index 2.
            if (this.selectedSplinePoint <= 0 || this.selectedSplinePoint >= autoSkillsSpline.points.Count - 1)
            {
                autoSkillsSpline.points.Add(Vector2.zero);
            }
            else
            {
                var p1 = autoSkillsSpline.points[this.selectedSplinePoint];
                var p2 = autoSkillsSpline.points[this.selectedSplinePoint + 1];
                var p = (p1 + p2) / 2.0f;

                autoSkillsSpline.points.Insert(this.selectedSplinePoint + 1, p);
            }

            this.ShowComponents();
        }

        public void RemoveSplinePoint()
        {
            if (this.selectedIdx < 0 || this.selectedIdx >= this.autoSkills.skillSplines.Count)
                return;

            var autoSkillsSpline = this.autoSkills.skillSplines[this.selectedIdx];
            // Point 0 can never be removed, so each spline keeps at least one point.
            // selectedSplinePoint is not reset afterwards, so it then names the point that moved
            // into that slot.
            if (this.selectedSplinePoint <= 0 || this.selectedSplinePoint >= autoSkillsSpline.points.Count)
                return;

            autoSkillsSpline.points.RemoveAt(this.selectedSplinePoint);
            this.ShowComponents();
        }

         public void OpenCloseSpline()
        {
            if (this.selectedIdx < 0 || this.selectedIdx >= this.autoSkills.skillSplines.Count)
                return;

            var autoSkillsSpline = this.autoSkills.skillSplines[this.selectedIdx];
            autoSkillsSpline.loop = !autoSkillsSpline.loop;

            this.ShowComponents();
        }

        /// <summary>
        /// Unregisters and recycles every point component, then clears both lists so they stay
        /// aligned with each other.
        /// </summary>
        public void HideComponents()
        {
            for (int j = 0; j < this.splinePoints.Count; j++)
            {
                var points = this.splinePoints[j];
                for (int i = 0; i < points.Count; i++)
                {
                    var point = points[i];
                    this.UnregisterSubComponent(point);
                    point.Recycle();
                }
            }
            this.splinePoints.Clear();
            this.splines.Clear();
        }

        public void ShowComponents()
        {
            this.HideComponents();

            EditorHUDScreen editorScreen = this.battle.GetRoot().GetWindow<GameplayScreen>().editor;
            
            // Without an editor HUD the method returns after hiding, so nothing is displayed.
            if (editorScreen == null)
                return;

            for (int j = 0; j < this.autoSkills.skillSplines.Count; j++)
            {
                var skillSpline = this.autoSkills.skillSplines[j];
                var spline = new SkillsSpline();
                // The SkillsSpline receives an array copy of the points, so the drag handler has
                // to update both the data and this copy.
                spline.SetPoints(skillSpline.points.ToArray(), skillSpline.loop);
                spline.Invalidate(editorScreen);
                this.splines.Add(spline);

                var points = new List<ControlPointComponent>();
                for (int i = 0; i < skillSpline.points.Count; ++i)
                {
                    var point = skillSpline.points[i];

                    var splinePoint = this.splinePointSource.Spawn();
                    splinePoint.SetParent(this.container, true);
                    splinePoint.SetTransformAs(this.splinePointSource);
                    splinePoint.editable = true;
                    // Stores the spline index, not the point index; the point index is captured in
                    // k for the drag handler.
                    splinePoint.index = j;
                    splinePoint.transform.localPosition = point;
                    splinePoint.SetColor(Color.red);
                    // Labels each point as "spline:point"; for example, the second point of the
                    // first spline reads "0:1".
                    var val = string.Format("{0}:{1}", j, i);
                    splinePoint.SetText(val);

                    this.RegisterSubComponent(splinePoint);

                    // Local copies give each closure its own point index and spline, rather than
                    // the shared loop variables.
                    var k = i;
                    var autoSkillsSpline= skillSpline;
                    splinePoint.onDrag = (ControlPointComponent item, Vector2 delta, int pointerId) =>
                    {
                        // Dragging a point selects its spline. selectedSplinePoint is assigned
                        // after the setter, because the setter resets it to -1.
                        this.selectedIdx = item.index;
                        selectedSplinePoint = k;
                        // Converts the screen-space delta into window units, then applies it to
                        // both the on-screen marker and the stored point.
                        delta = WindowSystem.ConvertPointScreenToWindow(delta, this.battle.GetRoot().GetWindow());
                        (item.transform as RectTransform).anchoredPosition += delta;
                        autoSkillsSpline.points[k] += delta;
                        var changedSpline = this.splines[item.index];
                        // Copies the moved point into the SkillsSpline's own array before it is
                        // recalculated and redrawn.
                        changedSpline.points[k] = autoSkillsSpline.points[k];
                        changedSpline.Recalculate();
                        changedSpline.Invalidate(editorScreen);
                    };
                    points.Add(splinePoint);
                }

                this.splinePoints.Add(points);
            }
        }


        /// <summary>
        /// Draws only splines built by the last ShowComponents; after HideComponents the list is
        /// empty and nothing is drawn.
        /// </summary>
        public void OnGUI()
        {
            for (int i = 0; i < this.splines.Count; i++)
            {
                this.splines[i].Draw();
            }
        }

        /// <summary>
        /// Private, but Selected can call it because it is a nested class. It finds the spline by
        /// reference and recalculates the drawn spline at the same index, which relies on the two
        /// lists staying aligned.
        /// </summary>
        private void OnLoopChanged(AutoSkills.SkillSpline skillSpline)
        {
            if (skillSpline == null) return;
            for (int i = 0; i < this.autoSkills.skillSplines.Count; i++)
            {
                if (this.autoSkills.skillSplines[i] != skillSpline)
                    continue;

                this.splines[i].Recalculate();
                break;
            }
        }
    }
}
