using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.Campaign.CampaignMap
{

    public partial class CampaignMapScreenBase : CampaignContainer
    {

    }

}
