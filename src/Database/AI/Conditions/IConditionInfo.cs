/*
 * Contract for an AI condition checked against a TriggerItem, with arrival state.
 */
namespace MW2.Database.AI.Conditions {

    public interface IConditionInfo {

        bool isArrived {get;}

        bool CheckCondition(TriggerItem triggerItem);
        void MarkArrived();

    }

}
