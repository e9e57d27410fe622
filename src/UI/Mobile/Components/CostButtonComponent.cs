using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Components
{
    /// <summary>
    /// Button that also shows what pressing it costs.
    /// </summary>
    public class CostButtonComponent : ButtonComponent
    {
        public TextComponent cost;

        public void SetInfo(int value)
        {
            this.cost.SetValue(value);
        }
    }
}
