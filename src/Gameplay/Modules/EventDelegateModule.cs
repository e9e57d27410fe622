/*
 * In multiplayer battles, actions are held back and tagged with the tick they were added on; in
 * other battles they run at once. RollBackTo discards queued items at or after a tick, and
 * RunUpToTick runs and removes those at or before a tick. OnUnload runs whatever is left and then
 * clears the queue.
 */
using MW2;
using MW2.UI.Gameplay.Gameplay;
using System;
using System.Collections.Generic;

namespace MW2.Gameplay.Modules
{
  [Serializable]
  public class EventDelegateModule : ModuleBase
  {
    private readonly List<EventDelegateModule.Item> tempItems = new List<EventDelegateModule.Item>();

    public EventDelegateModule(Battle battle, GameplayComponent root)
      : base(battle, root)
    {
    }

    public void AddDelegate(Action action)
    {
      if (!this.battle.parameters.common.isMultiplayer)
      {
        action();
      }
      else
      {
        EventDelegateModule.Item obj = new EventDelegateModule.Item()
        {
          tick = this.battle.GetTick(),
          action = action
        };
        this.tempItems.Add(obj);
      }
    }

    /// <summary>
    /// With ticks [5, 6, 8], RollBackTo(6) leaves only [5].
    /// </summary>
    public void RollBackTo(long tick) => this.tempItems.RemoveAll((Predicate<EventDelegateModule.Item>) (x => x.tick >= tick));

    public void RunAll()
    {
      // The queue is left as it is; OnUnload clears it right after.
      for (int index = 0; index < this.tempItems.Count; ++index)
        this.tempItems[index].action();
    }

    public void RunUpToTick(long oldestTick)
    {
      int count = 0;
      // Stops at the first item newer than oldestTick, relying on items being ordered by tick.
      // With ticks [5, 6, 8] and oldestTick 6, two items run and are removed, leaving [8].
      for (int index = 0; index < this.tempItems.Count; ++index)
      {
        EventDelegateModule.Item tempItem = this.tempItems[index];
        if (tempItem.tick > oldestTick)
          break;
        tempItem.action();
        ++count;
      }
      if (count <= 0)
        return;
      this.tempItems.RemoveRange(0, count);
    }

    public override void OnUnload(Action callback)
    {
      this.RunAll();
      this.tempItems.Clear();
      base.OnUnload(callback);
    }

    private struct Item
    {
      public long tick;
      public Action action;
    }
  }
}
