/*
 * Tracks which local controller slot belongs to which connected player in a custom game room. The
 * slot array is sized from JoystickInputModule.isJoystickConnected. Slot 0 is the local profile
 * and is set up as connected. Higher slots are extra controllers, indexed by Rewired player id.
 * Joystick events update each slot's hasJoystick flag, and connection callbacks move a slot
 * through Connecting, Connected and Disconected. Losing a pad, or joining without one, drops the
 * matching room slot by channel index.
 */
namespace MW2.Managers.Input {
    using ME;
    using System.Linq;
    using MW2.Gameplay.Modules.Input;

    public class JoystickPlayerChannelMapper {

        /// <summary>
        /// Per-slot state. A channelIdx of -1 means no message channel is assigned, and every link
        /// starts with that value.
        /// </summary>
        public class JoystickLink {

            public enum PlayerStatus {
                Connected = 0,
                Connecting,
                Disconected
            }

            public int channelIdx;
            public bool hasJoystick;
            public long serverUserId;

            public PlayerStatus playerStatus = PlayerStatus.Disconected;

            public JoystickLink(int channelIdx) {
                this.channelIdx = channelIdx;
            }
        }
              
        public readonly CustomGameManager.Room room;

        private JoystickLink[] joystickLinks;

        public JoystickPlayerChannelMapper(CustomGameManager.Room room) {

            this.room = room;

            FillDefaultJoystickMap();
            Init();
        }

        /// <summary>
        /// True when any extra slot (index 1 and up) has a pad plugged in but no player on it. Slot
        /// 0 is skipped because it belongs to the local profile.
        /// </summary>
        public bool hasFreeJoysticks {
            get {
                for (var i = 1; i < joystickLinks.Length; i++) {
                    var link = joystickLinks[i];

                    if (link.hasJoystick && link.playerStatus == JoystickLink.PlayerStatus.Disconected) {
                        return true;
                    }
                }

                return false;
            }
        }

        public int linksCount {
            get {
                return joystickLinks.Length;
            }
        }

        /// <summary>
        /// Creates one link per connection flag, so the link count follows the module's array
        /// length, then marks slot 0 as the local profile. Other slots get their hasJoystick from
        /// RefreshJoysticks, which the constructor calls next.
        /// </summary>
        private void FillDefaultJoystickMap() {
            var connectedJoysticks = JoystickInputModule.isJoystickConnected;

            //filling in
            joystickLinks = connectedJoysticks.Select(x => new JoystickLink(channelIdx: -1)).ToArray();

            joystickLinks[0].playerStatus = JoystickLink.PlayerStatus.Connected;
            joystickLinks[0].hasJoystick = true;
            joystickLinks[0].serverUserId = SocialUtils.GetActive().GetLocalProfile().serverUserId;
        }

        public void Init() {
            RefreshJoysticks();
        }

        public void Deinit() {
        }

        public void OnLocalPlayerBeginConnecting(int joystickIdx) {
            // Slot 0 and out-of-range indices are ignored, so these callbacks never move the local
            // profile's slot.
            if (joystickIdx <= 0 || joystickIdx >= joystickLinks.Length) {
                return;
            }

            joystickLinks[joystickIdx].playerStatus = JoystickLink.PlayerStatus.Connecting;
        }

        public void OnLocalPlayerConnected(int joystickIdx, int channelIdx, long serverUserId, bool forced = false) {
            if (joystickIdx <= 0 || joystickIdx >= joystickLinks.Length) {
                return;
            }
            // If the pad was unplugged while the player was connecting, the join is undone: the
            // slot returns to Disconected and the room frees the channel it was given. Passing
            // forced skips this check and records the player anyway.
            if (joystickLinks[joystickIdx].hasJoystick == false && forced == false) {
                joystickLinks[joystickIdx].playerStatus = JoystickLink.PlayerStatus.Disconected;
                room.DropSlotByChannelIdx(channelIdx);
                return;
             
            }

            joystickLinks[joystickIdx].playerStatus = JoystickLink.PlayerStatus.Connected;
            joystickLinks[joystickIdx].channelIdx = channelIdx;
            joystickLinks[joystickIdx].serverUserId = serverUserId;
        }

        public void OnLocalPlayerDisconnected(int channelIdx) {
            // Matches by channel rather than by slot index, and clears every link with that
            // channel, slot 0 included.
            for (int i = 0; i < joystickLinks.Length; ++i) {
                if (joystickLinks[i].channelIdx != channelIdx) {
                    continue;
                }

                joystickLinks[i].channelIdx = -1;
                joystickLinks[i].playerStatus = JoystickLink.PlayerStatus.Disconected;
            }
        }

        public void OnLocalPlayerConnectionFail(int joystickIdx) {
            if (joystickIdx <= 0 || joystickIdx >= joystickLinks.Length) {
                return;
            }

            joystickLinks[joystickIdx].playerStatus = JoystickLink.PlayerStatus.Disconected;
            joystickLinks[joystickIdx].channelIdx = -1;
        }

        public void RefreshJoysticks() {
            var connectedJoysticks = JoystickInputModule.isJoystickConnected;
            // Starts at 1 so slot 0 keeps its hasJoystick value. The bound is the module's array,
            // whose length FillDefaultJoystickMap used to size the links.
            for (var i = 1; i < connectedJoysticks.Length; i++) {
                joystickLinks[i].hasJoystick = connectedJoysticks[i];
            }
        }
        public void OnJoystickConnected(Rewired.Player player, Rewired.ControllerStatusChangedEventArgs obj) {

            // The Rewired player id is used directly as the slot index. Ids of 0 or below are
            // ignored, which leaves slot 0 untouched.
            var actorId = player.id;
            if (actorId <= 0) {
                return;
            }

            var connectedJoysticks = JoystickInputModule.isJoystickConnected;
            joystickLinks[actorId].hasJoystick = connectedJoysticks[actorId];
        }


		public void OnJoystickDisconected(Rewired.Player player, Rewired.ControllerStatusChangedEventArgs obj) {

			var actorId = player.id;
			if (actorId<=0) {
				return;
			}
			var connectedJoysticks = JoystickInputModule.isJoystickConnected;

			// The room slot is dropped only when hasJoystick goes from true to false, so a
			// repeated disconnect for a slot already without a pad does nothing.
			if ((joystickLinks[actorId].hasJoystick == true) && (joystickLinks[actorId].hasJoystick != connectedJoysticks[actorId])) {
				room.DropSlotByChannelIdx(joystickLinks[actorId].channelIdx);
			}

			joystickLinks[actorId].hasJoystick = connectedJoysticks[actorId];
		}
		
		//Убирает из маппера слоты, которые были отключены, пока подключалась локальная группа
		public void CorrentLinks(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo[] connectedPlayers) {
			// Only Connected links are checked. When a user's id matches the link's serverUserId,
			// the slot's channel is written into that user's messageChannelIdx. A link with no
			// match is reset to channel 0 and user 0, slot 0 included.
			for (int i = 0; i < joystickLinks.Length; i++) {
                var link = joystickLinks[i];
                
                if (link.playerStatus != JoystickLink.PlayerStatus.Connected) {                    
					continue;
                }
				
				bool isFound = false;
				
				for (int j = 0; j < connectedPlayers.Length; j++) {
					var pUser = connectedPlayers[j].user;
					if (pUser == null) continue;
					
					if (pUser.id == link.serverUserId) {
						pUser.messageChannelIdx = link.channelIdx;
						isFound = true;
						break;
					}
				}
				
				if (isFound) {
					continue;
				}
				
				link.channelIdx = 0;
				link.serverUserId = 0;
				link.playerStatus = JoystickLink.PlayerStatus.Disconected;
            }
        }
		
		/// <summary>
		/// No bounds check: playerIndex must be between 0 and linksCount - 1.
		/// </summary>
		public long GetUserIdByIndex(int playerIndex) {
			return joystickLinks[playerIndex].serverUserId;
		}
		
		public long GetUserChannelIdxByIndex(int playerIndex) {
			return joystickLinks[playerIndex].channelIdx;
		}
		

        public bool IsUserConnected(int playerIndex) {
            return joystickLinks[playerIndex].playerStatus == JoystickLink.PlayerStatus.Connected;
        }

        /// <summary>
        /// Returns the first connected slot that holds this user id, or -1 when none does.
        /// </summary>
        public int GetLocalIndex(long serverUserId) {
            for (var i = 0; i < joystickLinks.Length; i++) {
                var link = joystickLinks[i];
                if (link.playerStatus == JoystickLink.PlayerStatus.Connected &&
                    link.serverUserId == serverUserId)
                {
                    return i;
                }

            }
            return -1;
        }
    }
}
