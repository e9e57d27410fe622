/*
 * Defines the message objects of the chat and notification channel. Each concrete message passes a
 * fixed Type value to the protected ChatTO constructor, so GetTypeTO tells a reader which kind it
 * holds without a type test. Notifications form a tree: NotifyTO adds an id, NotifyFriendTO adds
 * the sender, and NotifyRTO adds reqId for the Do* replies. AuthTO stands apart and does not
 * derive from ChatTO.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.ServerApi.Chat
{
    [Serializable]
	public class AuthTO
	{
		/// <summary>
		/// Static, so it is one value shared by the class rather than a per-instance field.
		/// </summary>
		public static short version = 1;
		public long id;
		public string name;
	}


	public class ChatTO
	{
		/// <summary>
		/// Set once in the constructor and never reassigned; GetTypeTO is the only way to read it.
		/// </summary>
		Type type;
		protected ChatTO(Type type)
		{
			this.type = type;
		}

		public Type GetTypeTO() { return type; }
	}

	[Serializable]
	public class ChatMsg : ChatTO
	{
		public byte messageType;
		public long ts; //UnixSec
		public string room;
		public long senderId;
		public string sender;
		public string msg;
		public ChatMsg() : base(Type.OnMsg) { }

		/// <summary>
		/// Formats as sender@room: msg, e.g. sender p1, room main and msg hi give p1@main: hi; a
		/// null field becomes empty text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}@{1}: {2}", sender, room, msg);
		}
	}

	[Serializable]
	public class ChatMember : ChatTO
	{
		public long ts;
		public string room;
		public long senderId;
		public string sender;
		public bool added;
		public byte whereIs;
		public byte state;
		public int count;
		public ChatMember() : base(Type.OnMember) { }
	}

	[Serializable]
	public class ChatHistory : ChatTO
	{
		public List<ChatMsg> list;
		public ChatHistory() : base(Type.OnHistory) { }
	}

	[Serializable]
	public class GetHistory : ChatTO
	{
		public int historyCount;

		/// <summary>
		/// Private, so the only instance is the static one below.
		/// </summary>
		private GetHistory(int historyCount) : base(Type.GetHistory)
		{
			this.historyCount = historyCount;
		}

		/// <summary>
		/// One shared request with historyCount 30, typed as ChatTO; any change to its historyCount
		/// is seen by every later user of it.
		/// </summary>
		static public ChatTO instance = new GetHistory(30);
	}

	[Serializable]
	public class ChatMemberList : ChatTO
	{
		/// <summary>
		/// Same fields as ChatOnStateList.Item, but a distinct type, so the two are not
		/// interchangeable.
		/// </summary>
		[Serializable]
		public class Item
		{
			public long ts;
			public string room;
			public long senderId;
			public string sender;

			public byte whereIs;
			public byte state;
		}

		public List<Item> list;
		public ChatMemberList() : base(Type.OnMemberList) { }
	}

	[Serializable]
	public class ChatSetState : ChatTO
	{
		public byte whereIs;
		public byte state;
		public ChatSetState() : base(Type.SetState) { }
	}

	[Serializable]
	public class ChatRegisterOnStateList : ChatTO
	{
		public List<long> senderIds;
		public ChatRegisterOnStateList() : base(Type.RegisterOnStateList) { }
	}

	[Serializable]
	public class ChatOnStateList : ChatTO
	{
		[Serializable]
		public class Item
		{
			public long ts;
			public string room;
			public long senderId;
			public string sender;

			public byte whereIs;
			public byte state;
		}

		public List<Item> list;
		public ChatOnStateList() : base(Type.OnStateList) { }
	}

	/// <summary>
	/// Abstract, so only the concrete subclasses below, each with a parameterless constructor, can
	/// be created.
	/// </summary>
	public abstract class NotifyTO : ChatTO
	{
		public long id;

		protected NotifyTO(Type type) : base(type) { }
	}

	[Serializable]
	public class NotifySystemTO : NotifyTO
	{
		public string subjectRK;
		public string bodyRK;

		public NotifySystemTO() : base(Type.OnNotifyBase) { }
	}

	/// <summary>
	/// Base of the Do* messages; reqId travels alongside the inherited id.
	/// </summary>
	public abstract class NotifyRTO : NotifyTO
	{
		public long reqId;
		public NotifyRTO(Type type) : base(type) { }
	}

	public abstract class NotifyFriendTO : NotifyTO
	{
		public long senderId;
		public string senderName;

		public NotifyFriendTO(Type type) : base(type) { }
	}

	[Serializable]
	public class NotifyFriendRequestTO : NotifyFriendTO
	{
		public NotifyFriendRequestTO() : base(Type.OnNotifyFriendRequest) { }
	}

	[Serializable]
	public class NotifyFriendAcceptTO : NotifyFriendTO
	{
		public NotifyFriendAcceptTO() : base(Type.OnNotifyFriendAccept) { }
	}

	[Serializable]
	public class NotifyFriendDeclineTO : NotifyFriendTO
	{
		public NotifyFriendDeclineTO() : base(Type.OnNotifyFriendDecline) { }
	}

	[Serializable]
	public class NotifyGameRequestTO : NotifyFriendTO
	{
		public long roomId;
		public int matcher;
		public NotifyGameRequestTO() : base(Type.OnNotifyGameRequest) { }
	}

	[Serializable]
	public class NotifySpectatorInviteTO : NotifyFriendTO
	{
		public long roomId;
		public NotifySpectatorInviteTO() : base(Type.OnNotifySpectatorInvite) { }
	}

	[Serializable]
	public class NotifyConsoleActionTO : NotifyTO
	{
		public string action;
		public NotifyConsoleActionTO() : base(Type.OnNotifyConsoleAction) { }
	}

	[Serializable]
	public class NotifyReadRTO : NotifyRTO
	{
		public NotifyReadRTO() : base(Type.DoNotifyRead) { }
	}

	[Serializable]
	public class NotifyAcceptRTO : NotifyRTO
	{
		public NotifyAcceptRTO() : base(Type.DoNotifyAccept) { }
	}

	[Serializable]
	public class NotifyDeclineRTO : NotifyRTO
	{
		public NotifyDeclineRTO() : base(Type.DoNotifyDecline) { }
	}

	[Serializable]
	public class NotifyRemoveRTO : NotifyRTO
	{
		public NotifyRemoveRTO() : base(Type.DoNotifyRemove) { }
	}
}
