/*
 * Runs one custom multiplayer lobby at a time. It creates, joins, spectates, rejoins and tears
 * down that room. A Room holds four slots, its spectators and a pending CustomUpdate. Host edits
 * (swap, invite, drop, map) are written into that update and flagged dirty. LateUpdate flushes
 * them once per frame, either to the server or, in emulator mode, by applying them locally and
 * raising a rebuilt Result. Server results come back through OnRoomUpdate into Room.Fill, which
 * rewrites slots and parameters and notifies subscribers. The static slot helpers do nothing until
 * a create or join callback has set currentRoom.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MW2.Database;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers.Input;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain;
using MW2.UI.Menu;
using MW2.UI.Mobile.Hint;
using MW2.UI.Mobile.Multiplayer.CustomPopup;
using MW2.UI.Mobile.Multiplayer.Match2x2Popup;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using Debug = UnityEngine.Debug;
using Result = MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result;
using CustomUpdate = MW2.Managers.Multiplayer.MultiplayerManager.Matching.CustomUpdate;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.Managers
{
	public class CustomGameManager : BaseManager<CustomGameManager>
	{
		/// <summary>
		/// The room in use. It is set only inside the success callbacks of create, join, spectate
		/// and rejoin, so it stays null while those requests are in flight.
		/// </summary>
		private Room currentRoom;
		/// <summary>
		/// The last room passed to DestroyRoom. It is kept disabled but not disposed so RejoinRoom
		/// can make it current again, and only one such room is kept.
		/// </summary>
		private Room previousRoom;
		private Result lastRoomUpdateData;

		/// <summary>
		/// Once per frame, this ticks invitation timers and chat, then flushes the host's pending
		/// edits.
		/// </summary>
		public void LateUpdate()
		{
			if (currentRoom != null)
			{
				currentRoom.Update(Time.deltaTime);
				ChatManager.instance.UpdateState();

				// Only the host flushes. The pending update is swapped for a fresh one and the
				// flag is cleared before anything is sent, so edits made while sending are
				// collected for the next frame.
				if (currentRoom.isDirty && currentRoom.IsHost())
				{
					var updateData = currentRoom.update;
					currentRoom.update = new CustomUpdate();
					currentRoom.isDirty = false;

					// Emulator path: there is no server round trip. Edits are applied directly to
					// the local slots, then a full Result is rebuilt from the slots and raised as
					// if the server had sent it.
					if (MultiplayerManager.IsEmulator())
					{
						// Mode and map default to the room parameters and are overridden only when
						// this update carries a map change.
						var newResult = new Result();
						var parameters = currentRoom.matchingParameters;
						newResult.mapId = parameters.mapId;
						newResult.mode = (Database.Map.Mode)parameters.mode;
						newResult.winMode = (ModType)parameters.winMode;
						if (updateData.map != null)
						{
							newResult.mapId = updateData.map.mapId;
							newResult.mode = (Database.Map.Mode)updateData.map.mode;
							newResult.winMode = (ModType)updateData.map.winMode;
						}

						if (updateData.invite != null)
						{
							// A human invite only marks the slot as inviting, with zero avatar
							// indices. A bot is seated at once as the slot's occupant, and a
							// channel of -1 is what later identifies it as a bot.
							if (!updateData.invite.isBot)
							{
								currentRoom.slots[updateData.invite.idx]
									.Invite(updateData.invite.invitedUserId, updateData.invite.invitedUsername, 0, 0);
							}
							else
							{
								updateData.invite.userInfo.messageChannelIdx = -1;
								
								currentRoom.slots[updateData.invite.idx].OnInvited(updateData.invite.userInfo);
							}
						}

						if (updateData.drop != null)
						{
							currentRoom.slots[updateData.drop.idx].Drop();
						}

						if (updateData.swap != null)
						{
							var idx1 = updateData.swap.idx1;
							var idx2 = updateData.swap.idx2;

							var temp = currentRoom.slots[idx1];
							currentRoom.slots[idx1] = currentRoom.slots[idx2];
							currentRoom.slots[idx2] = temp;
						}

						var map = MapsManager.instance.LoadMap(currentRoom.matchingParameters.mapId);
						var playersInfoList = map.GetPlayers();
						var slots = currentRoom.GetSlots();
						// One entry is built per configured player, so playersCount must not
						// exceed the four slots, or the players listed by the loaded map.
						newResult.connectedPlayers = new Result.PlayerConnectionInfo[currentRoom.matchingParameters.playersCount];
						for (int j = 0; j < newResult.connectedPlayers.Length; j++)
						{
							var playerInfo = playersInfoList[j];
							newResult.connectedPlayers[j] = new Result.PlayerConnectionInfo();
							
							// A bot is an occupant with a negative id and a negative message
							// channel. For example, a generated bot with id -7 and channel -1
							// gives true, while a remote human with channel 2 gives false.
							var isBot = slots[j].userInfo != null && slots[j].userInfo.id < 0 && slots[j].userInfo.messageChannelIdx < 0;
							
							newResult.connectedPlayers[j].isBot = isBot;
							newResult.connectedPlayers[j].user = slots[j].userInfo;
							newResult.connectedPlayers[j].info = new Result.PlayerConnectionInfo.PlayerInfo
									(playerInfo.player.color, playerInfo.team);
							newResult.connectedPlayers[j].custom = new Result.PlayerConnectionInfo.CustomInfo();
							newResult.connectedPlayers[j].custom.invitedUserId = slots[j].invitedUserId;
							newResult.connectedPlayers[j].custom.invitedUsername = slots[j].invitedUsername;
							newResult.connectedPlayers[j].custom.invitedAvatarIndex = slots[j].invitedAvatarIndex;
							newResult.connectedPlayers[j].custom.invitedAvatarBorderIndex = slots[j].invitedAvatarBorderIndex;
							
							// In the rebuilt result only bots are marked ready. Human readiness is
							// not carried over from the slots.
							newResult.connectedPlayers[j].custom.isReady = newResult.connectedPlayers[j].isBot;
						}

						newResult.matcher = (BattleType)currentRoom.matchingParameters.matcher;
						newResult.players = newResult.connectedPlayers.Length;

						newResult.spectators = new Result.SpectatorConnectionInfo[0];
						MultiplayerManager.RaiseUpdate(newResult);
					}
					else
					{
						// Online path: the accumulated edits go to the server, and the room
						// changes only when the resulting Result arrives through OnRoomUpdate.
						MultiplayerManager.CustomUpdate(updateData);
					}
				}
			}
		}

		/// <summary>
		/// Result callback passed to every create, join, spectate and rejoin call. Results that
		/// arrive after the room is destroyed are dropped.
		/// </summary>
		public static void OnRoomUpdate(Result result)
		{
			var room = instance.currentRoom;
			if (room != null)
				room.Fill(result);
		}

		/// <summary>
		/// Answers an incoming room request. On phones, a 2v2 request from a profile below level 3
		/// shows a hint and is declined instead. Otherwise the server is asked whether the room can
		/// be joined or spectated, and only then is the room joined and the matching screen shown.
		/// </summary>
		public static void AcceptForRequest(long userId, long roomId, MultiplayerCustomTab.ClientType clientType, BattleType battleType, Action onSuccess = null, Action<IResponse> onFailed = null)
		{
			if (battleType == BattleType.Unranked2x2)
			{
				if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer)
				{
					var profileLevel = SocialUtils.GetActive().GetLocalProfile(0).level;
					if (profileLevel < 3)
					{
						WindowSystem.Show<HintScreen>(x => x.OnParametersPass(new LocalizationKey {key = "MenuHints|Lock2vs2"}));

						DeclineForRequest(userId, roomId, onSuccess, onFailed);

						return;
					}
				}
			}
			
			// Default server address. It is replaced by the host and port in the check response
			// when those are present.
			var host = UsersManager.instance.GetGameHost();
			var port = UsersManager.instance.GetGamePort();
			
			var customInvitedUserId = SocialUtils.GetActive().GetCurrentGameSessionId();
				
			Action<ResponseData<GameCheckResponseTO>> resultCallback = result =>
			{
				// isLike is the server's yes or no. A no without an error is reported to onFailed
				// as NOT_AVAILABLE, and an error response is passed on unchanged.
				if (!result.WithError() && result.data.isLike)
				{
					if (result.data.host != null)
					{
						host = result.data.host;
					}

					if (result.data.port > 0)
					{
						port = result.data.port;
					}

					JoinRoom(host, port, roomId, clientType, customInvitedUserId, () =>
					{
						GameManager.CloseAll(() =>
						{
							var parameters = GetRoom().matchingParameters;
							// This writes into the room's own parameters object, so the check
							// below sees battleType. For example, Unranked2x2 opens the 2x2 popup
							// followed by the waiting screen, phones get the custom popup, and
							// other platforms get the local multiplayer screen.
							parameters.matcher = (byte) battleType;
							
							if (GetRoom().matchingParameters.matcher == (byte) BattleType.Unranked2x2)
							{
								WindowSystem.ShowDefault();
								WindowSystem.Show<Match2x2PopupScreen>(x => x.OnParametersPass(clientType, parameters, () =>
								{
									WindowSystem.Show<WaitingScreen>(_x => _x.OnParametersPass(parameters));
								}));

								if (onSuccess != null)
									onSuccess();
							}
							else if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android
									 || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer)
							{
								WindowSystem.ShowDefault();
								WindowSystem.Show<CustomPopupScreen>(x => x.OnParametersPass(clientType));

								if (onSuccess != null)
									onSuccess();
							}
							else
							{			
								WindowSystem.Show<LocalMultiplayerMainScreen>(x => x.OnParametersPass(clientType));
								if (onSuccess != null)
									onSuccess();
							}
						}, true);
					}, onFailed);
				}
				else if (!result.WithError() && !result.data.isLike)
				{
					if (onFailed != null)
						onFailed(new ResponseData<GameCheckResponseTO>()
						{
							error = new Error() {code = ErrorCode.NOT_AVAILABLE}
						});
				}
				else if (onFailed != null)
					onFailed(result);
			};
			
			// Spectators and players are checked by different endpoints, but both feed the same
			// callback.
			if (clientType == MultiplayerCustomTab.ClientType.Spectator)
			{
				NetworkManager.CanSpectateMatch(roomId, resultCallback);
			}
			else
			{
				NetworkManager.CanJoinCustom(roomId, customInvitedUserId, resultCallback);
			}
		}

		public static void DeclineForRequest(long userId, long roomId, Action onSuccess = null, Action<IResponse> onFailed = null)
		{
			DeclineRoom(roomId, onSuccess, onFailed);
		}

		/// <summary>
		/// Returns -1 when there is no room. Otherwise the room hands out 1, 2, 3 and so on, so a
		/// channel of 0 or below never belongs to a real remote player.
		/// </summary>
		public static int GetNextMessageChannelIdx()
		{
			Room room = BaseManager<CustomGameManager>.instance.currentRoom;
			
			if (room == null)
				return -1;

			return room.GetNextMessageChannelIdx();
		}
		
		public static void SetChannelIdxToUser(long userId, int channelIdx)
		{
			Room room = BaseManager<CustomGameManager>.instance.currentRoom;
			
			if (room == null)
				return;

			room.SetChannelIdxToUser(userId, channelIdx);
		}

		/// <summary>
		/// The game session is ended straight away, without waiting for the server's reply to the
		/// decline.
		/// </summary>
		public static void DeclineRoom(long roomId, Action onSuccess, Action<IResponse> onFailed = null)
		{
			NetworkManager.DeclineRoomRequest(roomId, resp =>
			{
				if (!resp.WithError())
				{
					if (onSuccess != null)
						onSuccess();
				}
				else if (onFailed != null)
					onFailed(resp);
			});
			SocialUtils.GetActive().EndGameSession(roomId);
		}

		/// <summary>
		/// Connects to the given server and enters the room as a client or a spectator. Other
		/// client types connect but never create a room. The second connect callback handles a
		/// disconnect: it destroys the room and reports CUSTOM_KICKED.
		/// </summary>
		public static void JoinRoom(string host, int port, long roomId, MultiplayerCustomTab.ClientType clientType, string customInvitedUserId, Action onRoomCreated,
			Action<IResponse> onFailed = null)
		{
			var matchingParameters = new MultiplayerManager.Matching.Parameters();
			// The room is addressed on the server by its id as a string in the group field.
			matchingParameters.group = roomId.ToString();
			matchingParameters.customInvitedUserId = customInvitedUserId;

			MultiplayerManager.Connect(host, port, matchingParameters, () =>
			{
				if (clientType == MultiplayerCustomTab.ClientType.Client)
				{
					MultiplayerManager.CustomJoin(matchingParameters,
						r =>
						{
							// The Room exists only after the server accepts the join. Its slots
							// are filled later, by the first OnRoomUpdate.
							instance.currentRoom = new Room(matchingParameters);
							instance.currentRoom.id = roomId.ToString();

							if (onRoomCreated != null)
								onRoomCreated();
						}, onFailed, OnRoomUpdate);
				}
				else if (clientType == MultiplayerCustomTab.ClientType.Spectator)
				{
					long matchId = roomId;
					MultiplayerManager.Spectate(matchId,
						r =>
						{
							// Spectate reports failure through an error string, which is wrapped
							// here in a response carrying that key.
							if (string.IsNullOrEmpty(r.error))
							{
								// The spectator's parameters are also stored on MultiplayerManager
								// as the last matching parameters.
								BaseManager<MW2.Managers.Multiplayer.MultiplayerManager>.instance.lastMatchingParameters = matchingParameters;
								instance.currentRoom = new Room(matchingParameters);
								instance.currentRoom.id = roomId.ToString();

								if (onRoomCreated != null)
									onRoomCreated();
							}
							else if (onFailed != null)
								onFailed(new ResponseData<ModelTO>()
								{
									error = new Error() {key = r.error}
								});
						}, OnRoomUpdate, OnRoomUpdate);
				}
			}, () =>
			{
				DestroyCurrentRoom();

				if (onFailed != null)
					onFailed(new ResponseData<ModelTO>()
					{
						error = new Error() {code = ErrorCode.CUSTOM_KICKED}
					});
			});
		}

		/// <summary>
		/// Picks a game server and then creates the room there. If no server can be chosen, any
		/// current room is destroyed before onFailed runs.
		/// </summary>
		public static void CreateRoom(MultiplayerManager.Matching.Parameters matchingParameters, Action onRoomCreated, Action onFailed = null)
		{
			var host = UsersManager.instance.GetGameHost();
			var port = UsersManager.instance.GetGamePort();

			NetworkManager.ChooseGameServer(matchingParameters, result =>
			{
				if (!result.WithError())
				{
					if (result.data.host != null)
					{
						host = result.data.host;
					}

					if (result.data.port > 0)
					{
						port = result.data.port;
					}

					CreateRoom(host, port, matchingParameters, onRoomCreated, onFailed);
				}
				else
				{
					DestroyCurrentRoom();

					if (onFailed != null)
						onFailed();
				}
			});
			
		}

		/// <summary>
		/// Connects, then asks the server to create a custom room and keeps the id it returns. The
		/// new Room keeps the default client type, so IsHost stays false and LateUpdate does not
		/// flush until SetMeAsHost or SetClientType is called.
		/// </summary>
		public static void CreateRoom(string host, int port, MultiplayerManager.Matching.Parameters matchingParameters, Action onRoomCreated, Action onFailed = null)
		{
			MultiplayerManager.Connect(host, port, matchingParameters, () =>
			{
				MultiplayerManager.CustomCreate(matchingParameters, r =>
				{
					var room = new Room(matchingParameters);
					room.id = r.roomId;
					instance.currentRoom = room;

					if (onRoomCreated != null)
						onRoomCreated();
				}, OnRoomUpdate);
			}, () =>
			{
				Debug.LogError("on Disconnect From Server while Creating Room");
				DestroyCurrentRoom();
				
				if (onFailed != null)
					onFailed();
			});
		}

		public static void RejoinRoom(Action onRoomJoined, Action<IResponse> onFailed)
		{
			// On success the previous room becomes current again. It was disabled when it was
			// destroyed, so update and destroy listeners must be registered again. If there is no
			// previous room, currentRoom becomes null.
			MultiplayerManager.RejoinRoom(r =>
			{
				instance.currentRoom = instance.previousRoom;
				instance.previousRoom = null;

				if (onRoomJoined != null)
					onRoomJoined();
			}, onFailed, OnRoomUpdate);
		}

		public static Room GetPreviousRoom()
		{
			return instance.previousRoom;
		}

		/// <summary>
		/// Disables the room, which fires its destroy listeners, and keeps it as the previous room.
		/// Any older previous room is disposed. The callback runs even when room is null.
		/// </summary>
		public static void DestroyRoom(Room room, Action callback = null)
		{
			if (room != null)
			{
				room.Disable();
				if (instance.previousRoom != null)
					instance.previousRoom.Dispose();
				instance.previousRoom = room;
			}

			if (callback != null)
				callback();
		}

		public static void DestroyCurrentRoom(Action callback = null)
		{
			// currentRoom is cleared before destroy listeners run, so they see IsInRoom as false.
			var room = instance.currentRoom;
			instance.currentRoom = null;
			DestroyRoom(room, callback);
			
			SocialUtils.GetActive().EndAllGameSessions();
		}

		public static bool IsInRoom()
		{
			return instance.currentRoom != null;
		}

		public static Room GetRoom()
		{
			return instance.currentRoom;
		}

		/// <summary>
		/// This and the wrappers below forward to the current room and silently do nothing when
		/// there is none.
		/// </summary>
		public static void SetReady(bool state, int playerIdx = 0)
		{
			if (IsInRoom())
			{
				instance.currentRoom.SetReady(state, playerIdx);
			}
		}

		// note parameter index is index of local player, not a slot index
		public static void ToggleReadyState(int playerIdx = 0)
		{
			if (IsInRoom())
			{
				instance.currentRoom.ToggleReadyState(playerIdx);
			}
		}

		public static void SwitchSlots(int slotIndexFrom, int slotIndexTo)
		{
			if (IsInRoom())
			{
				instance.currentRoom.SwitchSlots(slotIndexFrom, slotIndexTo);
			}
		}

		public static void DropSlot(int slotIndex)
		{
			if (IsInRoom())
			{
				instance.currentRoom.DropSlot(slotIndex);
			}
		}

		/// <summary>
		/// Invites are addressed by the profile's server user id, not by any platform id.
		/// </summary>
		public static void SendInvite(IProfile friendInfo, int slotIndex, string customUserId = null)
		{
			if (IsInRoom())
			{
				instance.currentRoom.SendInvite(friendInfo.serverUserId, friendInfo.userName, slotIndex, customUserId);
			}
		}

		public static void SendInvite(long serverUserId, string userName, int slotIndex, string customUserId = null)
		{
			if (IsInRoom())
			{
				instance.currentRoom.SendInvite(serverUserId, userName, slotIndex, customUserId);
			}
		}
		
		public static void SendSpectatorInvite(IProfile friendInfo, string customUserId = null)
		{
			if (IsInRoom())
			{
				instance.currentRoom.SendSpectatorInvite(friendInfo.serverUserId, friendInfo.userName, customUserId);
			}
		}

		public static void InviteBot(IBotProfile botInfo, int slotIndex)
		{
			if (IsInRoom())
			{
				instance.currentRoom.InviteBot(botInfo, slotIndex);
			}
		}

		public static void SetDirty()
		{
			if (IsInRoom())
			{
				instance.currentRoom.SendDefaultData();
			}
		}

		public static void UpdateHero(int heroId)
		{
			if (IsInRoom())
			{
				instance.currentRoom.UpdateHero(heroId);
			}
		}

		/// <summary>
		/// Outside a room this returns a new default object, so changes made to it are not kept
		/// anywhere.
		/// </summary>
		public static MultiplayerManager.Matching.Parameters GetCurrentRoomParameters()
		{
			if (!IsInRoom())
			{
				return new MultiplayerManager.Matching.Parameters();
			}

			return instance.currentRoom.matchingParameters;
		}

		public static bool IsInvitedAlready(long userId)
		{
			return IsInRoom() && instance.currentRoom.IsInvitedAlready(userId); 
		}

		//By Game logic
		public static int GetLastOccupiedSlotIndex()
		{
			return IsInRoom() ? instance.currentRoom.GetLastOccupiedSlotIndex() : -1;
		}

		/// <summary>
		/// With no room, onFailed runs and callback is never called.
		/// </summary>
		public static void GetMap(Action<MapBaseInfo> callback, Action onFailed = null)
		{
			if (!IsInRoom())
			{
				if (onFailed != null)
					onFailed();
				return;
			}

			instance.currentRoom.GetMap(callback, onFailed);
		}
		
		/// <summary>
		/// Client-side model of one lobby. The slots mirror the last server Result, and edits are
		/// queued in update until the owning manager flushes them.
		/// </summary>
		public class Room
		{
			public string id;
			public RoomState state;
			public Slot[] slots;
			public Result.SpectatorConnectionInfo[] spectators;
			public MultiplayerManager.Matching.Parameters matchingParameters;
			/// <summary>
			/// Null until the first Fill. IsAllReady returns false before then, and IsAnySlotEmpty
			/// requires it.
			/// </summary>
			public Result matchingResult;

			/// <summary>
			/// Set by every queued edit and cleared by LateUpdate only when this client is the
			/// host.
			/// </summary>
			public bool isDirty { get; set; }
			
			public readonly JoystickPlayerChannelMapper joystickPlayerChannelMapper;

			/// <summary>
			/// Starts at 0 and is only incremented, so the first channel handed out is 1.
			/// </summary>
			public int lastUserMessageChannelIdx { get; private set; }

			private Action onUpdate;
			private Action onDestroy;

			public long hostId;
			public MultiplayerCustomTab.ClientType localClientType;

			/// <summary>
			/// Pending edit batch. It holds at most one swap, one invite and one drop, so a second
			/// edit of the same kind in one frame overwrites the first.
			/// </summary>
			public MultiplayerManager.Matching.CustomUpdate update;

			/// <summary>
			/// A new room always has four empty slots, no spectators and the Lobby state.
			/// </summary>
			public Room(MultiplayerManager.Matching.Parameters matchingParameters)
			{
				this.matchingParameters = matchingParameters;
				update = new CustomUpdate();
				state = RoomState.Lobby;

				slots = new[]
				{
					new Slot(null),
					new Slot(null),
					new Slot(null),
					new Slot(null),
				};

				spectators = new Result.SpectatorConnectionInfo[0];

				joystickPlayerChannelMapper = new JoystickPlayerChannelMapper(this);
			}

			public void SetState(RoomState state)
			{
				this.state = state;
			}

			public int GetNextMessageChannelIdx()
			{
				return ++lastUserMessageChannelIdx;
			}

			/// <summary>
			/// A pending invite's id takes precedence over an occupant's id. Spectator ids are
			/// appended, and duplicates are not removed.
			/// </summary>
			public List<long> GetInvitedUserIds()
			{
				var result = new List<long>();

				for (var i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					if (slot.invited)
					{
						result.Add(slot.invitedUserId);
					}
					else if (slot.userInfo != null)
					{
						result.Add(slot.userInfo.id);
					}
				}

				if (spectators != null)
				{
					for (var i = 0; i < spectators.Length; i++)
					{
						result.Add(spectators[i].id);
					}
				}
                
				return result;
			}

			public bool IsHost()
			{
				return localClientType == MultiplayerCustomTab.ClientType.Host;
			}

			/// <summary>
			/// Nulls slots and parameters, so a disposed room cannot be used again. Destroy
			/// listeners are not fired here.
			/// </summary>
			public void Dispose()
			{
				slots = null;
				matchingParameters = null;
				onUpdate = null;
			}

			/// <summary>
			/// Fires the destroy listeners once and then drops both listener lists. The room data
			/// stays intact, which is what makes rejoin possible.
			/// </summary>
			public void Disable()
			{
				joystickPlayerChannelMapper.Deinit();

				if (onDestroy != null)
				{
					onDestroy();
				}

				onUpdate = null;
				onDestroy = null;
			}

			public bool IsAllReady()
			{
				if (matchingResult == null)
					return false;

				var result = true;
				// Only the first matchingResult.players slots count. With players = 2, slots 0 and
				// 1 decide the result and slots 2 and 3 are ignored.
				for (int i = 0; i < matchingResult.players; i++)
				{
					if (!slots[i].isReady)
					{
						result = false;
						break;
					}
				}

				return result;
			}

			public int GetSpectatorsCount()
			{
				if (spectators != null)
				{
					return spectators.Length;
				}
				
				return 0;
			}

			public void SetClientType(MultiplayerCustomTab.ClientType localClientType)
			{
				this.localClientType = localClientType;
			}

			/// <summary>
			/// Takes the host id from the first local profile.
			/// </summary>
			public void SetMeAsHost()
			{
				hostId = SocialUtils.GetActive().GetLocalProfile(0).serverUserId;
				SetClientType(MultiplayerCustomTab.ClientType.Host);
			}

			public bool IsInvitedAlready(long userId)
			{
				// Negative ids, used by bots, are never treated as already invited.
				if (userId < 0)
					return false;

				for (var i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					if (slot != null)
					{
						if ((slot.invited && slot.invitedUserId == userId) || (slot.userInfo != null && slot.userInfo.id == userId))
						{
							return true;
						}
					}
				}

				return false;
			}

			public bool IsEmpty()
			{
				for (var i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					if (slot != null)
					{
						if (slot.invited || slot.userInfo != null)
						{
							// The room counts as empty when only local profile 0 is seated. Any
							// pending invite makes it non-empty, because such a slot has no
							// occupant.
							if (slot.userInfo == null || slot.userInfo.id != SocialUtils.GetActive().GetLocalProfile(0).serverUserId)
								return false;
						}
					}
				}

				return true;
			}

			public bool IsAnySlotEmpty()
			{
				for (var i = 0; i < matchingResult.players; i++)
				{
					var slot = slots[i];
					if (slot != null && slot.userInfo == null)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Re-sends the current map settings and clears every ready flag, so all humans must
			/// confirm again.
			/// </summary>
			public void SendDefaultData()
			{
				if (update.map == null)
					update.map = new CustomUpdate.Map();

				update.map.mapId = matchingParameters.mapId;
				update.map.mode = matchingParameters.mode;
				update.map.winMode = matchingParameters.winMode;
				ResetReadyStates();
				SetDirty();
			}

			public void UpdateHero(int heroId, int playerIdx = 0)
			{
				var mySlot = GetMySlot(playerIdx);
				// A request is sent only when the hero actually changes. In emulator mode the
				// change is applied locally at once; online, it is sent on the slot's message
				// channel and applied only when the server echoes it back.
				if (mySlot.userInfo != null && mySlot.userInfo.hero.clientId != heroId)
				{
					if (MultiplayerManager.IsEmulator())
					{
						mySlot.userInfo.hero.clientId = heroId;
						RaiseUpdate();
						SetDirty();
					}
					else
					{
						MultiplayerManager.CustomUpdateHero(mySlot.userInfo.messageChannelIdx, heroId);
					}
				}
			}

			public void ResetReadyStates()
			{
				for (int i = 0; i < slots.Length; i++)
				{
					// Bots stay ready, because SetReadyState forces their flag back to true.
					slots[i].SetReadyState(false);
				}

				SetDirty();
			}

			public void SetReady(bool state, int playerIdx = 0)
			{
				var mySlot = GetMySlot(playerIdx);
				if (mySlot == null)
					return;

				// Setting the state it already has does nothing, so no duplicate message is sent.
				if (mySlot.isReady == state)
					return;

				UnityEngine.Debug.Log("Set Ready: " + state);

				if (MultiplayerManager.IsEmulator())
				{
					mySlot.SetReadyState(state);
					RaiseUpdate();
				}
				else
				{
					// Online, the flag is set locally before the server confirms, and the next
					// Fill overwrites it with the server's value.
					mySlot.SetReadyState(state);
					var playerIdx1 = mySlot.userInfo.messageChannelIdx;

					MultiplayerManager.CustomUpdateReady(playerIdx1, state);
				}
			}

			public void ToggleReadyState(int playerIdx = 0)
			{
				var mySlot = GetMySlot(playerIdx);
				SetReady(!mySlot.isReady, playerIdx);
			}

			public void SwitchSlots(int slotIndexFrom, int slotIndexTo)
			{
				update.swap = new CustomUpdate.SlotSwap()
				{
					idx1 = slotIndexFrom,
					idx2 = slotIndexTo,
				};

				SetDirty();
			}

			public void SendInvite(long userId, string username, int slotIndex, string customUserId = null)
			{
				// The 30-second countdown starts locally, before the server has acknowledged the
				// invite. Fill leaves it alone, so an unanswered invite is dropped when it runs
				// out.
				slots[slotIndex].invitationLifetime = 30f;

				update.invite = new CustomUpdate.SlotInvite()
				{
					idx = slotIndex,
					invitedUserId = userId,
					invitedUsername = username,
					invitedCustomUserId = customUserId
				};

				SetDirty();
			}
			
			public void SendSpectatorInvite(long userId, string username, string customUserId = null)
			{
				// Spectator invites go out at once and skip the pending update and the dirty flag.
				var spectatorInviteTO = new SpectatorInviteTO()
				{
					userId = userId
				};
				
				MultiplayerManager.InviteSpectator(spectatorInviteTO);
			}
			
			public void DropSlotByChannelIdx(int channelIdx)
			{
				// Bot slots (channel -1) and users with no channel assigned (0) can never be
				// dropped this way. Only the first slot whose channel matches is dropped.
				if (channelIdx <= 0)
				{
					return;
				}
				
				for (int i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					var userInfo = slot.userInfo;
					
					if (userInfo == null)
					{
						continue;
					}
					
					if (userInfo.messageChannelIdx != channelIdx)
					{
						continue;
					}

					DropSlot(i);
					return;
				}
			}

			public void DropSlot(int slotIndex)
			{
				update.drop = new CustomUpdate.SlotDrop()
				{
					idx = slotIndex
				};
				SetDirty();
			}

			public void InviteBot(IBotProfile botFriendInfo, int slotIndex)
			{
				HeroesManager.HeroItem hero = HeroesManager.GetRandomItem();
				int heroClientId = hero.info.clientId;
				// The bot's skin index is fixed, and only its hero is random.
				int heroDefaultSkin = 5;

				var userInfo = UsersManager.GetGeneratedBotInfo(botFriendInfo, heroClientId, heroDefaultSkin);

				update.invite = new CustomUpdate.SlotInvite()
				{
					idx = slotIndex,
					isBot =  true,
					invitedUserId = botFriendInfo.serverUserId,
					invitedUsername = botFriendInfo.userName,
					userInfo = userInfo
				};

				SetDirty();
			}

			public Slot GetMySlot(int playerIdx = 0)
			{
				// Finds the slot whose occupant matches the local profile at playerIdx. It returns
				// null when that profile is not seated.
				return slots.FirstOrDefault(x => x.userInfo != null && x.userInfo.id == SocialUtils.GetActive().GetLocalProfile(playerIdx).serverUserId);
			}

			public Slot[] GetMySlots()
			{
				return slots.Where(x => x.userInfo != null && SocialUtils.GetActive().GetLocalProfiles()
					.Any(y => y.serverUserId == x.userInfo.id) == true).ToArray();
			}

			public Slot[] GetSlots()
			{
				return slots;
			}

			public Slot GetSlot(int index)
			{
				return slots[index];
			}

			public int GetSlotIndex(Slot slot)
			{
				return Array.IndexOf(slots, slot);
			}
			
			//By Game logic
			public int GetLastOccupiedSlotIndex()
			{
				// Pending invites count as occupied. With slots [seated, empty, inviting, empty]
				// this returns 2; when every slot is empty, LastOrDefault gives null and IndexOf
				// returns -1.
				return slots != null ? Array.IndexOf(slots, slots.LastOrDefault(s => !s.IsEmpty())) : -1;
			}

			public void GetMap(Action<MapBaseInfo> callback, Action onFailed = null)
			{
				MapsManager.instance.LoadMap(matchingParameters.mapId, callback, onFailed);
			}

			/// <summary>
			/// Applies a server or emulator Result in three passes. The first rewrites the slots,
			/// the second auto-readies extra local players, and the third, online only, decides
			/// whether the match can be emulated. Subscribers are notified once at the end.
			/// </summary>
			public void Fill(Result result)
			{
				matchingResult = result;

				matchingParameters.matcher = (byte)result.matcher;
				matchingParameters.mapId = result.mapId;
				matchingParameters.roomId = result.roomId;
				matchingParameters.mode = (byte)result.mode;
				matchingParameters.winMode = (byte)result.winMode;
				// real is set to true first and stays true offline. Online, the emulator check
				// below may clear it.
				matchingParameters.real = true;

				for (int i = 0; i < slots.Length; i++)
				{
					// Slots beyond the players the result reports are cleared, so a two-player
					// result always leaves slots 2 and 3 empty.
					if (i >= result.connectedPlayers.Length)
					{
						slots[i].Drop();
						continue;
					}

					var connectedPlayer = result.connectedPlayers[i];
					var connectedUser = connectedPlayer.user;

					slots[i].Fill(connectedUser);
					// A slot counts as inviting exactly when the result carries an invited
					// username.
					slots[i].invited = !string.IsNullOrEmpty(connectedPlayer.custom.invitedUsername);
					slots[i].invitedUserId = connectedPlayer.custom.invitedUserId;
					slots[i].invitedUsername = connectedPlayer.custom.invitedUsername;
					slots[i].invitedAvatarIndex = connectedPlayer.custom.invitedAvatarIndex;
					slots[i].invitedAvatarBorderIndex = connectedPlayer.custom.invitedAvatarBorderIndex;

					if (connectedPlayer.isBot)
					{
						slots[i].userInfo.messageChannelIdx = -1;
					}

					slots[i].SetReadyState(connectedPlayer.custom.isReady || connectedPlayer.isBot);
				}

				spectators = result.spectators;

				// Local joystick links must match the new player list before the local index
				// lookups below.
				joystickPlayerChannelMapper.CorrentLinks(result.connectedPlayers);

				for (int i = 0; i < slots.Length; i++)
				{
					if (i >= result.connectedPlayers.Length)
					{
						slots[i].Drop();
						continue;
					}

					var connectedPlayer = result.connectedPlayers[i];
					var connectedUser = connectedPlayer.user;

					if (connectedUser == null)
						continue;

					var playerIndex = joystickPlayerChannelMapper.GetLocalIndex(connectedUser.id);
					// Index 0 is the primary local player, who readies up by choice. Any other
					// local player, such as a second pad, is readied automatically, and online
					// that sends a ready message.
					if (playerIndex > 0)
					{
						// handle setup of another player
						SetReady(true, playerIndex);
					}
				}
				
				if (!OfflineManager.IsOfflineMode())
				{
					bool emulatorCanBeUsed = true;
					List<ILocalProfile> localProfiles = SocialUtils.GetActive().GetLocalProfiles();
					for (var i = 0; i < slots.Length; i++)
					{
						if (i >= result.connectedPlayers.Length)
						{
							continue;
						}
						
						var slot = slots[i];
						// Every reported slot must be seated and ready. Seated bots (negative
						// channel) are skipped, and any human who is not a local profile forbids
						// emulation. For example, two local players plus a ready bot enable the
						// emulator; one remote human disables it.
						if (!slot.isReady || slot.userInfo == null)
						{
							emulatorCanBeUsed = false;
							break;
						}

						if (slot.userInfo.messageChannelIdx < 0)
						{
							continue;
						}
						
						var isLocalPlayer = localProfiles.Any(x => x.serverUserId == slot.userInfo.id);
						if (!isLocalPlayer)
						{
							emulatorCanBeUsed = false;
						}
					}

					matchingParameters.emulator = emulatorCanBeUsed;
					matchingParameters.real = !emulatorCanBeUsed;
				}
				
				RaiseUpdate();
			}

			public void RegisterUpdate(Action onUpdate)
			{
				// Listeners are multicast, and Disable removes all of them together.
				this.onUpdate += onUpdate;
			}

			public void UnregisterUpdate(Action onUpdate)
			{
				this.onUpdate -= onUpdate;
			}

			public void RegisterDestroy(Action onDestroy)
			{
				this.onDestroy += onDestroy;
			}

			public void UnregisterDestroy(Action onDestroy)
			{
				this.onDestroy -= onDestroy;
			}

			public void SetDirty()
			{
				isDirty = true;
			}

			public void RaiseUpdate()
			{
				if (onUpdate != null)
				{
					onUpdate();
				}
			}

			/// <summary>
			/// Ticks each slot's invitation timer, passing the slot's index so an expired invite
			/// can be dropped by position.
			/// </summary>
			public void Update(float deltaTime)
			{
				for (int i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					if (slot != null)
					{
						slot.Update(i, deltaTime);
					}
				}
			}

			/// <summary>
			/// Assigns the channel to the first slot seated by this user. Users who are not seated
			/// are ignored.
			/// </summary>
			public void SetChannelIdxToUser(long userId, int channelIdx)
			{
				for (int i = 0; i < slots.Length; i++)
				{
					var slot = slots[i];
					if (slot == null)
						continue;
					
					var userInfo = slot.userInfo;
					if (userInfo == null)
						continue;

					if (userInfo.id != userId)
						continue;

					userInfo.messageChannelIdx = channelIdx;
					return;
				}
			}

			/// <summary>
			/// A slot is empty (no occupant and no invite), inviting (invite only) or seated
			/// (occupant present).
			/// </summary>
			public class Slot
			{
				public bool invited;
				public long invitedUserId;
				public string invitedUsername;
				public int invitedAvatarIndex;
				public int invitedAvatarBorderIndex;
				public float invitationLifetime;

				public Result.PlayerConnectionInfo.UserInfo userInfo;

				public bool isReady;

				public Slot(Result.PlayerConnectionInfo.UserInfo userInfo)
				{
					Fill(userInfo);
				}

				/// <summary>
				/// Only the occupant is replaced. Invitation fields are left as they are, which is
				/// why Room.Fill sets them separately.
				/// </summary>
				public void Fill(Result.PlayerConnectionInfo.UserInfo userInfo)
				{
					this.userInfo = userInfo;
				}

				public bool IsEmpty()
				{
					return userInfo == null && !invited;
				}

				public bool IsInviting()
				{
					return userInfo == null && invited;
				}

				/// <summary>
				/// Avatar indices and the invitation timer are not reset here. Invite overwrites
				/// them the next time the slot is used.
				/// </summary>
				public void Drop()
				{
					invited = false;
					invitedUserId = 0;
					invitedUsername = string.Empty;
					userInfo = null;
					isReady = false;
				}

				public void ToggleReady()
				{
					isReady = !isReady;
				}

				public void SetHero(int heroClientId, int heroSkinIndex, int heroSkinBuildingIndex)
				{
					userInfo.hero.clientId = heroClientId;
					userInfo.hero.skinIndex = heroSkinIndex;
					userInfo.hero.skinBuildingIndex = heroSkinBuildingIndex;
				}

				public void SetReadyState(bool state)
				{
					isReady = state; 
					
					// Bots (negative id and channel -1) cannot be un-readied. For example,
					// SetReadyState(false) on a bot with id -3 and channel -1 leaves isReady true.
					if (!state)
					{
						if (userInfo != null)
						{
							if (userInfo.id < 0 && userInfo.messageChannelIdx == -1)
							{
								isReady = true;
							}
						}
					}
				}
				
				public void Invite(long userId, string username, int invitedAvatarIndex, int invitedAvatarBorderIndex)
				{
					invited = true;
					invitedUserId = userId;
					invitedUsername = username;
					this.invitedAvatarIndex = invitedAvatarIndex;
					this.invitedAvatarBorderIndex = invitedAvatarBorderIndex;
					// The same 30-second lifetime as Room.SendInvite, applied where the emulator
					// seats the invite.
					invitationLifetime = 30f;
					userInfo = null;
					SetReadyState(false);
				}

				/// <summary>
				/// Seats the accepted user and clears the invite. Ready is reset, but it stays true
				/// for bots.
				/// </summary>
				public void OnInvited(Result.PlayerConnectionInfo.UserInfo userInfo)
				{
					invited = false;
					invitedUserId = 0;
					invitedUsername = null;
					this.userInfo = userInfo;
					SetReadyState(false);
				}

				public void Update(int slotIndex, float deltaTime)
				{
					// The timer runs down on every tick, even for slots that are not inviting, and
					// Invite or SendInvite set it back to 30. While an expired invite is pending,
					// a drop is queued on each tick through the manager's current room.
					invitationLifetime -= deltaTime;
					if (invited && invitationLifetime <= 0.0f)
					{
						var room = GetRoom();
						room.DropSlot(slotIndex);
					}
				}
			}

			public enum RoomState : byte
			{
				Lobby = 0,
				Loading = 1,
				Battle = 2,
				FinishScreen = 3
			}
		}
	}
}
