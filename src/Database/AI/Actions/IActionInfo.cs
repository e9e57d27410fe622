/*
 * Contract for an AI action that is run against a TriggerItem.
 */
namespace MW2.Database.AI.Actions {

    public interface IActionInfo {

        void UseAction(TriggerItem triggerItem);

    }

}
