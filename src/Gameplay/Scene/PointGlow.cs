/*
 * A glow flavour of `PointBlinkBase` whose blink data is the serialized `glows` array, cast once
 * and cached on first access. At every full cycle it asks the point's current point object to try
 * stopping the glow filter for `owner`. A newly added item restarts the cycle from the first local
 * player's `glowTimer`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Gameplay.Scene.Components;
using UnityEngine;

namespace MW2.Gameplay.Scene {
    [Serializable]
    public class PointGlow : PointBlinkBase {
        public Player owner;
        public Glow[] glows;
        private List<IBlinkData> _blinks;

        public override List<IBlinkData> blinks {
            get {
                if (_blinks == null)  _blinks = glows.Cast<IBlinkData>().ToList();
                return _blinks;
            }
        }


        protected override void OnTimerCameDown(PointVisualComponent pointVisualComponent) {
            base.OnTimerCameDown(pointVisualComponent);
            pointVisualComponent.currentPoint.TryStopPointGlowFilter(owner);
        }

        public override bool AddState(int itemId, Color color) {
            // Duplicate ids keep the running timer; only new ones resync it.
            if (!base.AddState(itemId, color)) return false;
            timer = Battle.current.players.firstLocalPlayer.glowTimer;
            return true;
        }

        [Serializable]
        public class Glow: IBlinkData {
            public int level;
            public SpriteRenderer glow;
            public int GetLevel() => level;
            public SpriteRenderer GetSpriteRenderer() => glow;
        }
    }
}
