/*
 * Keeps the map's capture points as a list of PointInfo records. Contains and Merge match points
 * by position rather than by reference. Each point holds one PointValue per AI difficulty, in an
 * array whose slots follow the order of complexityTypes. InitValues must fill that array before
 * GetCurrentValues, GetValuesByComplexity or ApplyValuesToOtherComplexities index into it.
 * GetCurrentValues and ApplyValuesToOtherComplexities read the difficulty from Battle.current, so
 * they need a running battle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;


namespace MW2.Database.Map
{
    public class MapPointsModule : MapModuleBase
    {
        /// <summary>
        /// GetList hands out this same instance, so callers that add to or remove from the result
        /// change the module's points directly.
        /// </summary>
        public List<PointInfo> list = new List<PointInfo>();

        /// <summary>
        /// The position of each difficulty here is its slot in every PointValue array: Easy is 0,
        /// Normal 1, Hard 2 and Expert 3. InitValues sizes the array from this list's count.
        /// </summary>
        public static readonly List<AIComplexity> complexityTypes = new List<AIComplexity>()
        {
            AIComplexity.Easy,
            AIComplexity.Normal,
            AIComplexity.Hard,
            AIComplexity.Expert
        };

        public List<PointInfo> GetList()
        {
            return this.list;
        }
        
        /// <summary>
        /// Compares with Unity's Vector2 equality, which tolerates tiny float differences, so a
        /// point a hair away from an existing one still counts as present.
        /// </summary>
        public bool Contains(PointInfo info)
        {
            return this.list.Any(x => x.position == info.position);
        }
            

        
        /// <summary>
        /// The result has exactly one entry per base point, in base order, and reuses the same
        /// object references. An override whose position matches no base point is dropped. If
        /// several overrides share a position, FirstOrDefault takes the first. An empty override
        /// list yields a new list holding the base points.
        /// </summary>
        public static List<PointInfo> Merge(List<PointInfo> basePoints, List<PointInfo> pointsOverride)
        {
            List<PointInfo> results = new List<PointInfo>();
            foreach (PointInfo basePoint in basePoints)
            {
                PointInfo overridenPoint = pointsOverride.FirstOrDefault(x => x.position == basePoint.position);
                if (overridenPoint != null)
                {
                    results.Add(overridenPoint);
                }
                else
                {
                    results.Add(basePoint);
                }
            }

            return results;
        }

        /// <summary>
        /// Nothing stops duplicates here; callers that need unique positions can check Contains
        /// first.
        /// </summary>
        public void Add(PointInfo info)
        {
            this.list.Add(info);
        }

        [Serializable]
        public class PointInfo
        {
            public MW2.Gameplay.Modules.Gameplay.PointInfo.Type startType;

            public int startLevel;

            public ResourceAuto startOwnerResource = new ResourceAuto();

            /// <summary>
            /// Defaults to -1 until a value is assigned.
            /// </summary>
            public int bottomIndex = -1;

            public Color bottomColor = Color.white;

            public Vector2 position;
            /// <summary>
            /// Defaults to -1 until a value is assigned.
            /// </summary>
            public int caveGroup = -1;

            public MW2.Database.EnergySkills.SkillData autostartSkill;
            public int botPriority;

            public bool isDominationPoint;

            public bool isKingOfTheHillPoint;

            /// <summary>
            /// Stays null until InitValues runs; the value lookups below index into it without
            /// checking.
            /// </summary>
            public PointValue[] values;
            
            public PlayerInfo startOwner
            {
                get { return this.startOwnerResource.GetDirectRef<PlayerInfo>(); }
                // The new owner is always stored on the resource, but it is only validated when
                // ResourceBase.IsDirectSourceMode is set.
                set
                {
                    this.startOwnerResource.resourceObject = value;
                    if (ResourceBase.IsDirectSourceMode)
                    {
                        this.startOwnerResource.Validate(this.startOwnerResource.resourceObject, true);
                    }
                }
            }

            /// <summary>
            /// Replaces any existing array, so earlier per-difficulty settings are lost and every
            /// slot starts at default zeros.
            /// </summary>
            public void InitValues()
            {
                this.values = new PointValue[MapPointsModule.complexityTypes.Count];
                for (int i = 0; i < this.values.Length; i++)
                {
                    this.values[i] = new PointValue();
                }
            }

            public PointValue GetCurrentValues()
            {
                // The battle's difficulty is stored as an integer and cast back to the enum here.
                AIComplexity complexity = (AIComplexity) Battle.current.matchingParameters.aiComplexity;
                return this.GetValuesByComplexity(complexity);
            }

            public PointValue GetValuesByComplexity(AIComplexity complexity)
            {
                // IndexOf gives -1 for a difficulty missing from complexityTypes, and the clamp
                // turns that into slot 0. For example, any value outside the four listed falls
                // back to the Easy slot.
                int complexityIndex = MapPointsModule.complexityTypes.IndexOf(complexity);
                complexityIndex = Mathf.Max(0, complexityIndex);
                return this.values[complexityIndex];
            }

            /// <summary>
            /// Takes the slot for the battle's current difficulty as the template and copies it
            /// into every other slot. Each slot stays its own object, so later edits to one do not
            /// show in the others.
            /// </summary>
            public void ApplyValuesToOtherComplexities()
            {
                AIComplexity complexity = (AIComplexity) Battle.current.matchingParameters.aiComplexity;
                int complexityIndex = MapPointsModule.complexityTypes.IndexOf(complexity);
                complexityIndex = Mathf.Max(0, complexityIndex);
                
                PointValue sampleValue = this.values[complexityIndex];
                
                for (int i = 0; i < this.values.Length; i++)
                {
                    if (i == complexityIndex)
                    {
                        continue;
                    }

                    this.values[i].CopyFrom(sampleValue);
                }
            }
            
            [Serializable]
            public class PointValue
            {
                public int startValue;
                public int maxValueNeutral;

                public int maxDominationValue;
                public int startDominationValue;
                
                public int maxKingOfTheHillValue;
                public int startKingOfTheHillValue;
                
                /// <summary>
                /// Copies all six fields by value from another PointValue.
                /// </summary>
                public void CopyFrom(PointValue from)
                {
                    this.startValue = from.startValue;
                    this.maxValueNeutral = from.maxValueNeutral;
                    this.maxDominationValue = from.maxDominationValue;
                    this.startDominationValue = from.startDominationValue;
                    this.maxKingOfTheHillValue = from.maxKingOfTheHillValue;
                    this.startKingOfTheHillValue = from.startKingOfTheHillValue;
                }
            }
        }
    }
}
