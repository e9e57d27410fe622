namespace MW2.Database.AI {

    /// <summary>
    /// One bot trigger, handed to the conditions it checks (IConditionInfo) and the actions it
    /// runs (IActionInfo). No member of it is read yet.
    /// </summary>
    public class TriggerItem {
    }

}
