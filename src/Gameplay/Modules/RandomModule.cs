/*
 * Produces seeded random floats, ints and vectors for gameplay. The static Random helpers either
 * draw from a C5Random passed in or forward to Battle.current.random. RandomModule owns two
 * generators. The state generator lives in the battle state's Values and is carried along by
 * Values.CopyFrom, while the non-state generator belongs to the module itself. Draws made during a
 * tick advance use the state generator and all other draws use the non-state one, and both are
 * reseeded from the map id when loading ends.
 */
using UnityEngine;

namespace MW2.Gameplay.Modules {

    using MW2.Extensions;
    using System;

    public static class Random {



        /// <summary>
        /// Maps NextDouble, which lies in [0,1), linearly onto min..max.
        /// </summary>
        public static Single GetFloat(Single min, Single max, C5.C5Random generator) {

            return Mathf.Lerp(min, max, (Single)generator.NextDouble());

        }



        public static Single GetFloat(Single min, Single max) {

            return Battle.current.random.GetFloat(min, max);

        }



        /// <summary>
        /// Lerps to max - 1 and rounds, so with min 0 and max 3 a draw of 0.3 gives 0.6 and then 1;
        /// results lie between min and max - 1.
        /// </summary>
        public static Int32 GetInt(Int32 min, Int32 max, C5.C5Random generator) {

            return Mathf.RoundToInt(Mathf.Lerp(min, max - 1, (Single)generator.NextDouble()));

        }



        public static Int32 GetInt(Int32 min, Int32 max) {

            return Battle.current.random.GetInt(min, max);

        }


        public static Vector2 GetVector2(Vector2 min, Vector2 max) {

            return Battle.current.random.GetVector2(min, max);

        }


        public static Vector3 GetVector3(Vector3 min, Vector3 max) {

            return Battle.current.random.GetVector3(min, max);

        }



        /// <summary>
        /// Picks an angle over the full turn and a length in [0,1), so the returned point lies
        /// inside the unit circle.
        /// </summary>
        public static Vector2 InsideUnitCircle(C5.C5Random generator) {

            Single f = GetFloat(0, 1, generator);

            Single f2 = GetFloat(0, 1, generator);



            Single angle = 2f * f * Mathf.PI;

            Single length = f2;



            Single x = length * Mathf.Cos(angle);

            Single y = length * Mathf.Sin(angle);



            return new Vector2(x, y);

        }


    }



    public class RandomModule : ModuleBase {


        /// <summary>
        /// Resolved through Battle.current on every access, not through this module's battle field.
        /// </summary>
        public Values values => Battle.current.currentState.random.values;



        public C5.C5Random stateRandom {
            get => this.values.stateRandom;
            private set => this.values.stateRandom = value;
        }
        public C5.C5Random nonStateRandom { get; private set; }



        public RandomModule(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root) : base(battle, root) {

            // Seed 1 is replaced by Reset once loading ends.
            nonStateRandom = new C5.C5Random(1);

        }


        public override void OnLoadEnd() {

            base.OnLoadEnd();

            // Map id 0 falls back to seed 1, so battles on the same map start from the same
            // sequence.
            this.Reset(this.battle.matchingResult.mapId != 0 ? this.battle.matchingResult.mapId : 1);

        }


        public Int32 GetInt(Int32 min, Int32 max) {

            return Mathf.RoundToInt(Mathf.Lerp(min, max - 1, this.GetFloatValue()));

        }


        public Single GetFloat(Single min, Single max) {

            return Mathf.Lerp(min, max, this.GetFloatValue());

        }


        public Vector3 GetVector3(Vector3 min, Vector3 max) {

            return new Vector3(this.GetFloat(min.x, max.x), this.GetFloat(min.y, max.y), this.GetFloat(min.z, max.z));

        }


        public Vector2 GetVector2(Vector2 min, Vector2 max) {

            return new Vector2(this.GetFloat(min.x, max.x), this.GetFloat(min.y, max.y));

        }


        private Single GetFloatValue() {

            // Only draws made while the battle advances a tick consume the state generator, so
            // draws made outside a tick leave the state sequence untouched.
            if (battle != null && battle.advanceTick == true) {

                return (Single)this.stateRandom.NextDouble();

            } else {

                return (Single)this.nonStateRandom.NextDouble();

            }


        }


        public void Reset(Int64 seed) {

            this.stateRandom = new C5.C5Random(seed);
            this.nonStateRandom = new C5.C5Random(seed);

        }


        public override void AdvanceTick(Single deltaTime) {}


        public override void Update(Single deltaTime) {}



        public class Values : MW2.Extensions.ValuesBase {

            public C5.C5Random stateRandom = new C5.C5Random();


            public Values() { }


            public void CopyFrom(Values other) {

                // Copies the generator's internal state into the existing instance instead of
                // replacing the reference.
                this.stateRandom.CopyFrom(other.stateRandom);

            }


        }


    }


}
