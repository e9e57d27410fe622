namespace MW2.UI.BattlePreparing.Waiting
{
    using System;
    using MW2.Database;
    using MW2.Gameplay;
    using MW2.Managers.Multiplayer;
    using MW2.ServerApi;
    using MW2.UI.Functions.InfoFunction.Info;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Flows of the matching screen: the battle itself and the info function for errors. Flow ids
    /// of the lost flow graph are 0.
    /// </summary>
    public class WaitingScreenBase : BattlePreparingContainer
    {
        /// <summary>
        /// Opens the battle screen with everything it needs before it initialises; onInstance runs
        /// on the new window as well. This screen stays (it hides itself when the battle starts).
        /// </summary>
        public virtual GameplayScreen FlowGameplay(Action<GameplayScreen> onInstance, MapBaseInfo map, Battle.Mode mode, Action<float> onProgress, MultiplayerManager.Matching.Result result, MultiplayerManager.Matching.Parameters matchingParameters, HistoryListTO.HistoryItem historyItem)
        {
            return WindowSystemFlow.DoFlow<GameplayScreen>(this, 0, 0, false, false, w => w.OnParametersPass(map, mode, onProgress, result, matchingParameters, historyItem), onInstance, false);
        }

        /// <summary>
        /// Shows an error whose text is formatted with the given value.
        /// </summary>
        public virtual InfoScreen FlowFunctionInfoFunction(LocalizationKey text, int value)
        {
            var item = FlowSystem.GetAttachItem(0, 0);
            var newWindow = WindowSystem.Show<InfoScreen>(null, item, w => w.OnParametersPass(text, value));
            WindowSystem.OnDoTransition(item.index, 0, 0, false);
            return newWindow;
        }
    }
}
