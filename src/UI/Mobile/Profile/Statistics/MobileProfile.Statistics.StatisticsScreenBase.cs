/*
 * Adds no members. It only places StatisticsScreen under ProfileContainer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Statistics
{
    public class StatisticsScreenBase : ProfileContainer
    {
        public StatisticsScreenBase() {  }
    }
}
