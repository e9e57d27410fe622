/*
 * Button for one award that is enabled only when the award is opened, and whose tip hands the
 * stored award to the award tip window.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Database;
    using UnityEngine.UI.Windows.Types;
    using UnityEngine.UI.Windows.Components;

    public class AwardButtonComponent : ButtonWithTipComponent<AwardTipWindowType>
    {
        private AwardInfo awardInfo;

        public override void OnParametersPass(AwardTipWindowType window)
        {
            // Reads the award stored by SetInfo, so SetInfo must run before the tip opens.
            window.OnParametersPass(this.awardInfo);
        }

        public void SetInfo(AwardsInfo.Item itemInfo, bool opened)
        {
            awardInfo = itemInfo.award;
            this.SetEnabledState(opened);
            this.SetImage(itemInfo.award.GetIcon(IconSize.Normal));
        }
    }
}
