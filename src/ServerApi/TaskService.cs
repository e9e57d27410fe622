/*
 * Sends a task event by id and weight; the response reports completion and gold.
 */
namespace MW2.ServerApi
{
    public class TaskEventResponseTO : ModelTO
    {
        public bool complete;
        public int gold;
    }
    public class TaskEventTO : ModelTO
    {
        public long id;
        public int weight;
    }

}
