/*
 * Adds no members to ConsolesContainer. CampaignContainer derives from it.
 */
using MW2.Managers;
using MW2.UI.Screens;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Consoles.Campaign
{

    public class CampaignContainerBase : ConsolesContainer
    {

    }

}
