/*
 * Hosts HUD layers and the fog-of-war image: AddLayer stretches a RectTransform to fill this
 * component, and ShowFOW applies a material and moves the image up one level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;

namespace MW2.UI.Gameplay.HUD
{
    public class HUDControllerComponent : WindowComponent
    {
        public RawImage rawImage;

        public void AddLayer(RectTransform layer)
        {
            layer.SetParent(transform);

            layer.localPosition = Vector3.zero;
            layer.localScale = Vector3.one;
            // Anchors from 0 to 1 with a zero sizeDelta make the layer's rect exactly match this
            // transform's rect.
            layer.anchorMin = Vector2.zero;
            layer.anchorMax = Vector2.one;
            layer.sizeDelta = Vector2.zero;
        }

        public void ShowFOW(Material material)
        {
            if (rawImage == null) return;

            rawImage.material = material;
            rawImage.gameObject.SetActive(true);
            rawImage.transform.SetParent(transform.parent);
        }
    }
}
