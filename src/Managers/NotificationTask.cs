/*
 * Builds the notification shown for a completed task. Create assigns the next notification id,
 * notice priority, lifetime -1, a fixed subject localization key, and the task description's
 * localization key as the body.
 */
namespace MW2.Managers {
    using ME.Events;
    using MW2.Database;
    using MW2.Managers.Notifications;
    using UnityEngine;

    public class NotificationTask : NotificationText, INotificationTask {

        public NotificationTask() {}

        public static NotificationTask Create(TaskInfo info) {

            var spawnDistance = new NotificationTask();
            spawnDistance.id = NotificationsManager.GetNextId();
            spawnDistance.timestamp = 1000L;
            spawnDistance.isNew = true;
            spawnDistance.lifetime = -1f;
            spawnDistance.priority = NotificationPriority.Notice;
            spawnDistance.subject = "Tasks|Notifications|CompleteSubject";
            spawnDistance.body = info.description.key;

            return spawnDistance;

        }

    }

}
