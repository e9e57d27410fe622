using System;
using System.Collections;
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.ServerApi;

namespace MW2.Managers
{
	/// <summary>
	/// The player's current tasks: the server's task list of the profile, matched with the tasks
	/// of the database. Game events (buildings caught or converted by the local player, campaign
	/// maps completed, games ended) count towards the tasks whose condition they meet, with that
	/// condition's weight; each count is sent to the server (v/task/event) and a completed task
	/// adds a task notification.
	/// </summary>
	public class TasksManager : BaseManager<TasksManager>
	{
		private readonly List<TaskInfo> tasks = new List<TaskInfo>();

		public TasksManager() : base()
		{
		}

		/// <summary>
		/// Asks for the profile's task list after login; the start up does not wait for it.
		/// </summary>
		public override IEnumerator InitializeAfterAuth(Action callback)
		{
			NetworkManager.GetProfile(response =>
			{
				if (IsRegistered() == false || response.WithError() == true || response.data == null) return;
				instance.SetTasks(response.data.dailyTaskDeadlineTs, response.data.tasks);
			});
			return base.InitializeAfterAuth(callback);
		}

		private void SetTasks(long dailyTaskDeadlineTs, List<ProfileResponseTO.TaskTO> serverTasks)
		{
			this.tasks.Clear();
			if (serverTasks == null) return;
			foreach (var serverTask in serverTasks)
			{
				var task = DatabaseManager.GetFilteredFirst<TaskInfo>(x => x.clientId == serverTask.clientId);
				if (task == null) continue;
				task.SetServerInfo(dailyTaskDeadlineTs, serverTask);
				// Builds the task's list of conditions.
				task.ResetToDefault();
				this.tasks.Add(task);
			}
		}

		/// <summary>
		/// A battle starts: tasks to be done in one session start counting again.
		/// </summary>
		public static void StartSession()
		{
			if (IsRegistered() == false) return;
			foreach (var task in instance.tasks)
			{
				task.StartSession();
			}
		}

		public static void OnBuildingCatched(Player oldOwner, Player newOwner, BuildingInfo buildingInfo)
		{
			if (newOwner == null || newOwner.isLocalNotBot == false) return;
			Count<TaskInfo.ConditionCatchBuildings>(x => x.IsValid(buildingInfo));
		}

		public static void OnBuildingConverted(Player owner, BuildingInfo fromBuildingInfo, BuildingInfo toBuildingInfo)
		{
			if (owner == null || owner.isLocalNotBot == false) return;
			Count<TaskInfo.ConditionConvertBuildings>(x => x.IsValid(fromBuildingInfo, toBuildingInfo));
		}

		public static void OnCampaignMapCompleted(int groupId, MapBaseInfo mapInfo, AIComplexity complexity)
		{
			Count<TaskInfo.ConditionCampaignMapComplete>(x => x.IsValid(groupId, mapInfo, complexity));
		}

		/// <summary>
		/// A game's end counts with the weight of the game (e.g. the enemies of a given hero
		/// beaten).
		/// </summary>
		public static void OnGameEnd(HistoryListTO.HistoryItem historyItem)
		{
			if (IsRegistered() == false) return;
			foreach (var task in instance.tasks.ToArray())
			{
				int weight;
				var condition = task.GetConditionByType<TaskInfo.ConditionGameEnd>(out weight);
				if (task.IsCompleted() == true || condition == null || condition.IsValid(historyItem) == false) continue;
				instance.AddIteration(task, condition.GetWeight(historyItem));
			}
		}

		private static void Count<T>(Func<T, bool> isMet) where T : TaskInfo.ConditionBase
		{
			if (IsRegistered() == false) return;
			foreach (var task in instance.tasks.ToArray())
			{
				int weight;
				var condition = task.GetConditionByType<T>(out weight);
				if (task.IsCompleted() == true || condition == null || isMet(condition) == false) continue;
				instance.AddIteration(task, weight);
			}
		}

		private void AddIteration(TaskInfo task, int weight)
		{
			if (weight <= 0) return;
			task.SetIterationComplete(weight, gold => NotificationsManager.AddNew(NotificationTask.Create(task)));
			NetworkManager.SendTaskEvent(task.clientId, weight, null);
		}
	}
}
