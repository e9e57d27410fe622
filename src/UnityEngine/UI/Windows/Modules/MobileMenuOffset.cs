/*
 * When the window starts showing, resizes and moves the root of its current layout. The configured
 * sizeDelta and anchoredPosition are scaled by the open top menu's width divided by the layout's
 * width.
 */
using UnityEngine.UI.Windows.Types;

namespace UnityEngine.UI.Windows.Modules {
    public class MobileMenuOffset : WindowModule {
        
        public Vector2 anchoredPosition;
        
        public Vector2 sizeDelta;
        
        public TargetPreferences targetPreferences = new TargetPreferences();
        
        public override bool IsDestroyable() {
            return false;
        }
        
        public override bool IsInstantiate() {
            return false;
        }
        
        public override void OnShowBegin() {
            base.OnShowBegin();
            this.OnTransformChanged();
        }
        
        /// <summary>
        /// Does nothing unless targetPreferences is valid and the window is a layout window. For
        /// example, a top menu 1280 wide over a layout 1024 wide gives coef 1.25, so sizeDelta
        /// (100, 50) becomes (125, 62.5).
        /// </summary>
        public void OnTransformChanged() {
            if (this.targetPreferences.IsValid()) {
                UnityEngine.UI.Windows.Types.LayoutWindowType window = this.GetWindow<UnityEngine.UI.Windows.Types.LayoutWindowType>();
                if (window != null) {
                    float coef = 1f;
                    WindowLayout layout = window.GetCurrentLayout().GetLayoutInstance();
                    Vector2 topMenuSize = WindowSystem.FindOpened<MW2.UI.Menu.TopMenu.TopMenuScreen>().GetSize();
                    coef = topMenuSize.x / layout.GetSize().x;
                    WindowLayoutRoot root = layout.root;
                    root.Reset(false);
                    RectTransform rectTransform = root.rectTransform;
                    rectTransform.sizeDelta = this.sizeDelta * coef;
                    rectTransform.anchoredPosition = this.anchoredPosition * coef;
                }
            }
        }
    }
}
