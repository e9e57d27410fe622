/*
 * Shows one projectile as a rect-transform marker that can rotate to its flight direction and can
 * draw a four-point laser line. InitPositions must run before SetProgress. It stores the endpoints
 * and turns the laser and tail lengths into fractions of the start-to-target distance. SetProgress
 * then rebuilds the line from those fractions. For lasers, SetPosition keeps the marker at the
 * start point instead of moving it with the bullet.
 */
namespace MW2.Gameplay.Scene {
    using ME;
    using UnityEngine;

    public class BulletView : SceneObject {

        /// <summary>
        /// A bit mask, so RotatingByDirection and Laser can be combined.
        /// </summary>
        [BitMaskAttribute(typeof(VisualBehaviour))]
        public VisualBehaviour visualBehaviour;
        public RectTransform targetPoint;
        public TrailRenderer trailRenderer;
        public SpriteRenderer spriteRenderer;
        public ParticleSystemCached particleSystemCached;
        public LineRenderer lineRenderer;

        public float fadeOutDelayTime = 0.3f;

        public bool ignoreProgress;
        public float laserLength = 80f;
        public float laserTailLenght = 5f;
        public Vector3 startPosition;
        public Vector3 targetPosition;
        public float progress;

        /// <summary>
        /// Laser and tail lengths divided by the flight distance, set by InitPositions.
        /// </summary>
        private float absoluteLaserLength;
        private float absoluteLaserTailLength;
        
        private Vector2 direction;

        public enum VisualBehaviour {

            None = 0x0,
            RotatingByDirection = 0x1,
            Laser = 0x2

        }

        private void Awake() {

            WeakReferenceInfo.Register(this);

        }

        public void SetEffectEnabled(bool value) {
            this.SetParticleEffectEnabled(value);
            this.SetLineRendererEnabled(value);
        }

        private void SetLineRendererEnabled(bool value) {

            if (this.lineRenderer == null) {
                return;
            }
            
            this.lineRenderer.enabled = value;

        }

        private void SetParticleEffectEnabled(bool value) {

            if (this.particleSystemCached == null) {
                return;
            }
            
            if (value == true) {

                this.particleSystemCached.Play();
                
            } else {

                this.particleSystemCached.Stop();

            }

        }

        public void SetDirection(Vector2 direction) {

            this.direction = direction;
            this.UpdateRotation();

        }

        public override void SetPosition(Vector2 position) {

            // Z copies y, matching SceneObject.SetPosition. For example, (10, 250) becomes (10,
            // 250, 250).
            var pos = new Vector3(position.x, position.y, position.y);
            if ((this.visualBehaviour & BulletView.VisualBehaviour.Laser) != 0) {

                // A laser's marker stays at the stored start position, whatever the position
                // passed in.
                pos = this.startPosition;

            }

            this.targetPoint.anchoredPosition3D = pos;

            this.info.OnPositionChanged();
            
        }

        private void UpdateRotation() {

            if ((this.visualBehaviour & BulletView.VisualBehaviour.RotatingByDirection) == 0) {
                
                return;

            }
            
            // Turns the up axis toward the direction. The direction is stored even when rotation
            // is off.
            var rotation = Quaternion.FromToRotation(Vector3.up, new Vector3(this.direction.x, this.direction.y, 0f));
            this.gameObject.transform.rotation = rotation;

        }

        public float GetFadeoutDelayTime() {
            
            return this.fadeOutDelayTime;
            
        }
        
        public void InitPositions(Vector2 startPosition, Vector2 targetPosition) {

            this.startPosition = new Vector3(startPosition.x, startPosition.y, startPosition.y);
            this.targetPosition = new Vector3(targetPosition.x, targetPosition.y, targetPosition.y);

            var deltaPos = this.targetPosition - this.startPosition;
            var distance = deltaPos.magnitude;
            // With laserLength 80 over a distance of 400, the beam spans 0.2 of the path.
            this.absoluteLaserLength = this.laserLength / distance;
            this.absoluteLaserTailLength = this.laserTailLenght / distance;

        }

        public void SetProgress(float progress) {

            this.progress = progress;
            
            this.UpdateLineRenderer();

        }

        private void UpdateLineRenderer() {

            if (this.lineRenderer == null) {
                return;
            }

            // The beam's head leads progress by absoluteLaserLength and its end trails. With 0.2,
            // progress 0 gives 0 to 0, progress 0.5 gives 0.4 to 0.6, and progress 1 gives 1.0 to
            // 1.2, clamped to 1, so the beam grows out of the start and shrinks into the target.
            var absoluteStartProgress = (1f + this.absoluteLaserLength) * this.progress - this.absoluteLaserLength;
            absoluteStartProgress = Mathf.Clamp01(absoluteStartProgress);

            var absoluteEndProgress = (1f + this.absoluteLaserLength) * this.progress;
            absoluteEndProgress = Mathf.Clamp01(absoluteEndProgress);

            var visibleStartPoint = Vector3.Lerp(this.startPosition, this.targetPosition, absoluteStartProgress);
            var visibleEndPoint = Vector3.Lerp(this.startPosition, this.targetPosition, absoluteEndProgress);

            var deltaPos = this.targetPosition - this.startPosition;
            // The outer points stretch past the visible segment by the tail fraction and are not
            // clamped. With a tail of 5 over 400 (0.0125), the tail can reach slightly behind the
            // start or past the target.
            var startPoint = deltaPos * (absoluteStartProgress - this.absoluteLaserTailLength) + this.startPosition;
            var endPoint = deltaPos * (absoluteEndProgress + this.absoluteLaserTailLength) + this.startPosition;
            
            // The LineRenderer must hold at least four positions, ordered as tail, visible start,
            // visible end, tail.
            this.lineRenderer.SetPosition(0, startPoint);
            this.lineRenderer.SetPosition(1, visibleStartPoint);
            this.lineRenderer.SetPosition(2, visibleEndPoint);
            this.lineRenderer.SetPosition(3, endPoint);
            
        }

    }

}
