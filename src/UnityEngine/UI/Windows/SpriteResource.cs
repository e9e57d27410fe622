/*
 * Keeps a SpriteRenderer's sprite and material in two ResourceAuto records instead of on the
 * renderer. OnValidate captures whatever the renderer currently holds into fresh records and then
 * clears the renderer. Start calls Load to resolve both records and put them back. Unload clears
 * the renderer again, and the Renderer property reloads lazily when no sprite is set.
 */
using UnityEngine;

namespace UnityEngine.UI.Windows {
    
    [RequireComponent( typeof( SpriteRenderer ) )]
    public class SpriteResource : MonoBehaviour {

        /// <summary>
        /// Serialized so the renderer found in OnValidate stays assigned outside the editor.
        /// </summary>
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        public ResourceAuto spriteResourceAuto;
        public ResourceAuto spriteMaterialResource;

        public Sprite Sprite {
            get {
                return this.spriteResourceAuto.GetDirectRef< Sprite >();
            }
            set {
                this.spriteResourceAuto.resourceObject = value;
            }
        }

        public Material Material {
            get {
                return this.spriteMaterialResource.GetDirectRef< Material >();
            }
            set {
                this.spriteMaterialResource.resourceObject = value;
            }
        }

        public SpriteRenderer Renderer {
            get {
                // A missing sprite triggers Load, so after Unload the next access to this property
                // restores the assets.
                if ( this.spriteRenderer.sprite == null ) {

                    this.Load();

                }
                return this.spriteRenderer;
            }
        }

        public SpriteRenderer Load() {
            var sprite = this.Sprite;
            // A null result leaves the renderer's current value in place, so Load never clears
            // anything.
            if ( sprite != null ) {
                this.spriteRenderer.sprite = sprite;
            }
            var material = this.Material;
            if ( material != null ) {
                this.spriteRenderer.sharedMaterial = material;
            }
            return this.spriteRenderer;
        }

        public void Unload() {
            
            this.spriteRenderer.sprite = null;
            this.spriteRenderer.sharedMaterial = null;
            
        }

        public void OnValidate() {

            if ( this.spriteRenderer == null ) {
                
                this.spriteRenderer = this.GetComponent< SpriteRenderer >();
                
            }
            
            // A new record is made only when the renderer has a value; otherwise the previous
            // record survives, which matters because the lines below leave the renderer empty for
            // later validations.
            if ( this.spriteRenderer.sprite != null ) {

                this.spriteResourceAuto = new ResourceAuto();
                this.spriteResourceAuto.Validate( this.spriteRenderer.sprite, false );

            }
            
            if ( this.spriteRenderer.sharedMaterial != null ) {

                this.spriteMaterialResource = new ResourceAuto();
                this.spriteMaterialResource.Validate( this.spriteRenderer.sharedMaterial, false );

            }

            // After capture the renderer holds neither asset; Load at Start restores them from the
            // records.
            this.spriteRenderer.sharedMaterial = null;
            this.spriteRenderer.sprite = null;

        }
        
        void Start() {
            
            this.Load();

        }

    }

}
