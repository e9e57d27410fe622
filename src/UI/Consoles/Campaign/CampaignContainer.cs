/*
 * Adds no members. It is the base of the campaign episode selection and campaign map screen bases.
 */
using MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.Components;
using MW2.UI.Screens;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Campaign
{

    public class CampaignContainer : CampaignContainerBase
    {

    }

}
