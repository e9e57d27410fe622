namespace MW2.Database.Skills {

    using System;

    /// <summary>
    /// Marks the element of a skill timeout that is updated every frame while the timeout runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TimeoutUpdateAttribute : Attribute {
    }

}
