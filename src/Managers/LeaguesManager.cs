/*
 * Loads the league definitions and answers queries about them and about leaderboard places. After
 * authentication it caches the filtered LeagueInfo array and subscribes to the local profile's
 * league-index change, showing a popup when the league changes. Leaderboard lookups fetch a board
 * through NetworkManager. The board is reduced to the user's score entry, the highest place and
 * the top score, which are passed to a callback.
 */
namespace MW2.Managers {

    using ME;
    using UnityEngine.UI.Windows.Plugins.GameData;
    using System.Collections;
    using MW2.ServerApi;
    using MW2.Database.Managers;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LeaguesManager : BaseManager<LeaguesManager> {

        private MW2.Database.LeagueInfo[] leagues;

        public override IEnumerator InitializeAfterAuth(System.Action callback) {
            this.leagues = DatabaseManager.GetFiltered<MW2.Database.LeagueInfo>();

            // Removing the handler before adding it keeps a second initialization from registering
            // it twice.
            SocialUtils.GetActive().GetLocalProfile().RemoveCallback(MW2.Managers.SocialPlatforms.CallbackEventType.LeagueIndexChanged, this.OnLeagueChanged);
            SocialUtils.GetActive().GetLocalProfile().AddCallback(MW2.Managers.SocialPlatforms.CallbackEventType.LeagueIndexChanged, this.OnLeagueChanged);

            return base.InitializeAfterAuth(callback);
        }

        /// <summary>
        /// Fetches the board for the local user's own league and stores the returned position as
        /// the profile's league place. Nothing changes if the user is not on the board.
        /// </summary>
        public static void RefreshMyLeaguePlace() {
            LeaguesManager.GetInfo(SocialUtils.GetActive().GetLocalProfile().serverUserId,
                                   SocialUtils.GetActive().GetLocalProfile().leagueIndex,
                                   (MW2.ServerApi.BoardTO.UserScore score, int maxPlace, int maxPoints) => {

                                       if (score != null) {
                                           SocialUtils.GetActive().GetLocalProfileForEdit().SetLeaguePlace(score.position);
                                       }

                                   });
        }

        /// <summary>
        /// On every path that completes, callback is invoked exactly once. The main list is read as
        /// sorted by place: its last entry gives maxPlace and its first gives maxPoints. If the
        /// user is not in it, myList can raise maxPlace but not maxPoints. For example, a main list
        /// of places 1 to 100 topped by 5000 points, with myList ending at place 250, yields
        /// (entry, 250, 5000). A user found nowhere yields (null, 0, 0).
        /// </summary>
        public static void GetInfo(MW2.ServerApi.ResponseData<BoardTO> board, long userId, System.Action<MW2.ServerApi.BoardTO.UserScore, int, int> callback) {

            if (board.data == null || board.data.list == null) {
                callback.Invoke(null, default, default);
                return;
            }

            bool isFoundInMain = false;
            int maxPlace = 0;
            int maxPoints = 0;
            if (board.data.list.Count > 0) {

                var firstUser = board.data.list[0];
                var lastUser = board.data.list[board.data.list.Count - 1];
                maxPlace = lastUser.position;
                maxPoints = firstUser.score;

                for (int i = 0; i < board.data.list.Count; i++) {
                    if (board.data.list[i].userId == userId) {
                        callback.Invoke(board.data.list[i], maxPlace, maxPoints);
                        isFoundInMain = true;
                        break;
                    }
                }
            }

            if (isFoundInMain == false) {

                if (board.data.myList.Count > 0) {

                    var last2User = board.data.myList[board.data.myList.Count - 1];

                    if (last2User.position > maxPlace) {
                        maxPlace = last2User.position;
                    }

                    for (int i = 0; i < board.data.myList.Count; i++) {
                        if (board.data.myList[i].userId == userId) {
                            callback.Invoke(board.data.myList[i], maxPlace, maxPoints);
                            isFoundInMain = true;
                            break;
                        }
                    }

                    if (isFoundInMain == false) {
                        callback.Invoke(null, default, default);
                    }

                } else {

                    callback.Invoke(null, default, default);

                }
            }

        }

        /// <summary>
        /// A board that comes back with an error is reported the same way as a user who is not
        /// found: (null, 0, 0).
        /// </summary>
        public static void GetInfo(long userId, int leagueIndex, System.Action<MW2.ServerApi.BoardTO.UserScore, int, int> callback) {
            NetworkManager.GetLeaderBoard(userId, leagueIndex, (board) => {

                if (board.WithError() == false) {
                    LeaguesManager.GetInfo(board, userId, callback);
                } else {
                    callback.Invoke(null, default, default);
                }

            });
        }

		public static MW2.Database.LeagueInfo[] GetLeagues() {
	        return LeaguesManager.instance.leagues;
        }

        /// <summary>
        /// Negative indices return null. Indices at or past the array length are not checked.
        /// </summary>
        public static MW2.Database.LeagueInfo GetLeagueByIndex(int index) {
            if (index < 0) return null;
            return LeaguesManager.instance.leagues[index];
        }

        public static MW2.Database.LeagueInfo GetMyLeague() {
            return LeaguesManager.GetLeagueByIndex(SocialUtils.GetActive().GetLocalProfile().leagueIndex);
        }
        
        private void OnLeagueChanged(MW2.Managers.SocialPlatforms.IProfile profile) {

            int oldIdx = profile.leaguePreviousIndex;

            // Fires on any change of index, up or down, but never when the previous index is 0 or
            // below.
            if( oldIdx > 0 && oldIdx != profile.leagueIndex) {
                // Спавним попап повышения
                var newLeague = LeaguesManager.GetLeagueByIndex(profile.leagueIndex);

                UnityEngine.UI.Windows.WindowSystem.Show<MW2.UI.Menu.NewLeaguePopup.NewLeaguePopupScreen>(ps => ps.OnParametersPass(newLeague));
            }
        }
    }
}
