/*
 * Sends the game's backend requests as JSON POSTs and hands typed responses to callbacks. Nearly
 * every endpoint method passes a path and a transfer object to Call, which serializes it once and
 * routes it through OfflineManager and HttpCache. Actual network sends run as JsonPostWWW
 * coroutines on this component. The session token lives in one field: Auth or SetToken sets it,
 * each request sends it as a header, and CallbackIfNotAuth clears it when a response carries
 * NOT_AUTHORIZED, firing the callbacks stored by Init. Transport failures reach callers as
 * ResponseData whose error code is TIMEOUT or TRANSPORT_ERROR, not as exceptions.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using System.Text;
using System;

using MW2.ServerApi;
using Assets.Scripts.ProfilerTools;

namespace MW2.Managers
{
    /// <summary>
    /// A MonoBehaviour because the request and preview coroutines are started with its
    /// StartCoroutine, so it must sit on an active GameObject for requests to run.
    /// </summary>
    public class Connector : MonoBehaviour, IConnector
    {
        /// <summary>
        /// Null means no session; IsConnected tests only this, and JsonPostWWW sends an empty token
        /// header while it is null.
        /// </summary>
        private string token;

        /// <summary>
        /// Fired by CallbackIfNotAuth only when a token was held at the moment a NOT_AUTHORIZED
        /// response arrived.
        /// </summary>
        private Action callbackLogout;
        /// <summary>
        /// Fired with the failing response on every NOT_AUTHORIZED result, whether or not a token
        /// was held.
        /// </summary>
        private Action<IResponse> callbackNotAuth;

        /// <summary>
        /// Returns this so calls can be chained with SetToken; either callback may be null because
        /// CallbackIfNotAuth checks both before invoking.
        /// </summary>
        public IConnector Init(Action callbackLogout, Action<IResponse> callbackNotAuth)
        { 
            this.callbackLogout = callbackLogout;
            this.callbackNotAuth = callbackNotAuth;

            return this;
        }

        /// <summary>
        /// Accepts null, which ends the session as far as IsConnected and the request headers are
        /// concerned.
        /// </summary>
        public IConnector SetToken(string token)
        {
            this.token = token;
            return this;
        }

        /// <summary>
        /// Reports only whether a token is stored; no reachability or server check is made.
        /// </summary>
        public bool IsConnected()
        {
            return token != null;
        }

        public string GetToken()
        {
            return token;
        }

        /// <summary>
        /// Coroutine that posts jsonString to host/func with WWW and calls exactly one of callback
        /// (response text) or callbackFail (error text and a timeout flag); the byte yields only
        /// pace frames and carry no data.
        /// </summary>
        public IEnumerator<byte> JsonPostWWW(string host, string func, string jsonString, Action<string> callback, Action<string, bool> callbackFail)
        {
            // With no reachability the request is never built, and the failure is reported with
            // timeout false.
            if ( OfflineManager.GetNetworkReachability() == NetworkReachability.NotReachable )
            {
                callbackFail("No Connection", false);
                yield break;
            }

            byte[] reqBytes = Encoding.UTF8.GetBytes(jsonString);

            var postHeader = new Dictionary<string, string>();
            // The token header is always present, empty when there is no session, unlike
            // JsonPostWeb, which omits it.
            postHeader.Add("token", token == null ? string.Empty : token);
            postHeader.Add("Content-Type", "application/json; charset=utf-8");
            postHeader.Add("Accept", "application/json, text/javascript, text/json, */*");

            // Joined with a single slash, so host "h" and func "v/news/get" give "h/v/news/get";
            // host should not end in a slash.
            string url = String.Format("{0}/{1}",host,func);

            var www = new WWW(url, reqBytes, postHeader);
            // Polls once per frame until the request finishes; nothing here limits the wait.
            while ( !www.isDone )
            {
                yield return 0;
            }
            
            if ( !string.IsNullOrEmpty (www.error) )
            {
                // Timeout is recognised only by this substring in the lower-cased error text; any
                // other error counts as a plain transport error.
                bool timeout = www.error.ToLower().Contains("the request timed out");
                GameLog.LogError ( "WWW Error: " + www.error + " :: " + www.text + " :: " + url );
                callbackFail( www.error, timeout );
            }
            else
            {
                callback( www.text );
            }
            
            // Disposed after the callbacks return, so callbacks must read the text synchronously.
            www.Dispose();
            www = null;
        }

        /// <summary>
        /// Same contract as JsonPostWWW, but sent through UnityWebRequest.
        /// </summary>
        public IEnumerator JsonPostWeb(string host, string func, string jsonString, Action<string> callback, Action<string, bool> callbackFail)
        {
            if ( OfflineManager.GetNetworkReachability() == NetworkReachability.NotReachable )
            {
                callbackFail("No Connection", false);
                yield break;
            }

            byte[] reqBytes = Encoding.UTF8.GetBytes(jsonString);
            string url = String.Format("{0}/{1}", host, func);

            // The upload handler Post creates is swapped out below, so the request body is the raw
            // UTF-8 JSON rather than the string as Post would send it.
            var www = UnityWebRequest.Post(url, jsonString);

            if ( token != null ) 
            {
                www.SetRequestHeader("token", token);
            }
            www.SetRequestHeader("Content-Type", "application/json; charset=utf-8");
            www.SetRequestHeader("Accept", "application/json, text/javascript, text/json, */*");

            UploadHandlerRaw uploader = new UploadHandlerRaw(reqBytes);
            www.uploadHandler = uploader;

            // Yielding the send operation suspends the coroutine until the request completes.
            yield return www.SendWebRequest();

            if (www.isNetworkError || !string.IsNullOrEmpty(www.error) ) 
            {
                bool timeout = www.error.ToLower().Contains("the request timed out");
                callbackFail(www.error, timeout);
            }
            else
            {
                callback(www.downloadHandler.text);
            }
            
            www.Dispose();
            www = null;
        }

        /// <summary>
        /// Builds a response with no data and an error whose code is TIMEOUT when timeout is true,
        /// otherwise TRANSPORT_ERROR, keeping errorText as the message.
        /// </summary>
        public ResponseData<T> GetTransportErrorResponse<T>(string errorText, bool timeout) where T : IModelTO
        {
            var response = new ResponseData<T>();
            response.error = new Error();
            response.error.code = timeout ? ErrorCode.TIMEOUT : ErrorCode.TRANSPORT_ERROR;
            response.error.text = errorText;
            return response;
        }

        /// <summary>
        /// Sent to the auth host instead of the default link host.
        /// </summary>
        public void Auth(AuthTO to, Action<ResponseData<AuthResponseTO>> callback) 
        {
            Call<AuthResponseTO>("v/profile/auth", to, (result) => 
            {
                if (!result.WithError())
                {
                    // The token is stored before the caller's callback runs, so the callback can
                    // issue authorized requests immediately.
                    SetToken(result.data.token);
                }

                callback(result); 
            }, UsersManager.instance.GetHostAuth());
        }

        public void GetMyProfile(Action<ResponseData<ProfileResponseTO>> callback)
        {
            // A null transfer object is still wrapped in RequestData before serializing, so the
            // server always gets the same envelope.
            Call("v/profile/get", null, callback);
        }

        public void GetProfileById(long userId, Action<ResponseData<UserProfileResponseTO>> callback)
        {
            // IdTO carries the single id these endpoints take, whether a user, match, room or
            // index.
            var to = new IdTO(userId);
            Call("v/profile/byId", to, callback);
        }

        public void GetCraftInfo(Action<ResponseData<CraftDataTO>> callback)
        {
            Call<CraftDataTO>("v/db/craft", null, callback);
        }

        public void GetHeroes(Action<ResponseData<HeroResponseTO>> callback)
        {
            Call<HeroResponseTO>("v/db/heroes", null, callback);
        }

        public void GetChestData(Action<ResponseData<ChestDataTO>> callback)
        {
            Call<ChestDataTO>("v/db/chests", null, callback);
        }
    
        public void GetSeasonData(Action<ResponseData<CampaignSeasonDataTO>> callback)
        {
            Call<CampaignSeasonDataTO>("v/campaign/seasons", null, callback);
        }

        public void GetLeaderBoard(long userId, int leagueIndex, Action<ResponseData<BoardTO>> callback)
        {
            // The league index is sent in the leagueId field.
            var to = new LeaderboardRequestTO
            {
                userId = userId,
                leagueId = leagueIndex
            };
            Call("v/board/get", to, callback);
        }

        public void GetArenaInfo(Action<ResponseData<ArenaTO>> callback)
        {
            Call<ArenaTO>("v/arena/get", null, callback);
        }
        
        public void GetBattlesHistoryBest(Action<ResponseData<HistoryListTO>> callback)
        {
            Call<HistoryListTO>("v/history/getBest", null, callback);
        }

        public void GetBattlesHistory(long userId, Action<ResponseData<HistoryListTO>> callback)
        {
            var to = new IdTO(userId);
            Call<HistoryListTO>("v/history/get", to, callback);
        }

        public void GetBattleHistory(long matchId, Action<ResponseData<HistoryListTO.HistoryItem>> callback)
        {
            // Typed as a single HistoryItem, unlike the list endpoints above.
            Call<HistoryListTO.HistoryItem>("v/history/getById", new IdTO(matchId), callback);
        }

        public void GetReplayRPCs(long matchId, Action<ResponseData<GameHistoryTO>> callback)
        {
            Call<GameHistoryTO>("v/history/game", new IdTO(matchId), callback);
        }
        
        public void LinkGameCenter(string gameCenterId, string duid, Action<ResponseData<ProfileLinkResponseTO>> callback)
        {
            var to = new ProfileLinkTO
            {
                uid = gameCenterId,
                duid = duid
            };
            Call<ProfileLinkResponseTO>("v/profile/linkgc", to, callback);
        }

        public void AcceptProfileMerge(string gameCenterId, string duid, long userId, Action<ResponseData<ProfileMergeResponseTO>> callback)
        {
            // Same payload as LinkGameCenter plus the userId of the profile to merge.
            var to = new ProfileLinkTO
            {
                uid = gameCenterId,
                duid = duid,
                userId = userId
            };

            Call<ProfileMergeResponseTO>("v/profile/merge", to, callback);
        }

        public void BinDataUpdateLegacy(LegacyBinDataTO to, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/profile/binDataUpdate", to, callback);
        }

        public void BinDataUpdate(ClientDataTO to, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/profile/dataUpdate", to, callback);
        }

        public void PutThingIntoSlot(int slotId, long thingId, Action<ResponseData<ModelTO>> callback)
        {
            var to = new ProfileSetIntoSlotTO();
            to.slotId = slotId;
            to.objId = thingId;

            Call("v/profile/things/setIntoSlot", to, callback);
        }
        
        public void OnVideoChargesAdFinished(IdTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/market/videoCharges", data, callback);
        }

        public void OnVideoAdFinished(IdTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/market/video", data, callback);
        }

        /// <summary>
        /// Same endpoint as the overload above, sent with a null body.
        /// </summary>
        public void OnVideoAdFinished(Action<ResponseData<ModelTO>> callback)
        {
            Call("v/market/video", null, callback);
        }

        public void Purchase(ReceiptTO to, Action<ResponseData<PurchaseResultTO>> callback)
        {
            Call<PurchaseResultTO>("v/market/receipt", to, callback);
        }

        public void GetMyPurchases(Action<ResponseData<UserShopTO>> callback)
        {
            Call<UserShopTO>("v/market/get", null, callback);
        }

        /// <summary>
        /// Makes no request: with equal chance it builds one of two fixed nine-item purchase lists
        /// and calls back synchronously with no error.
        /// </summary>
        public void GetMyPurchasesFake(Action<ResponseData<UserShopTO>> callback)
        {
            UserShopTO result = new UserShopTO();

            // The int Range excludes its upper bound, so this yields only 0 or 1.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
				result.purchases = new PurchaseTO[9];
                result.purchases[0] = new PurchaseTO() { id = "sp4", purchased = false, visibleInShop = false };
                result.purchases[1] = new PurchaseTO() { id = "sp3", purchased = false, visibleInShop = false };
                result.purchases[2] = new PurchaseTO() { id = "sp2", purchased = false, visibleInShop = true };

                result.purchases[3] = new PurchaseTO() { id = "s1", purchased = true, visibleInShop = true };
                result.purchases[4] = new PurchaseTO() { id = "s2", purchased = true, visibleInShop = true };
                result.purchases[5] = new PurchaseTO() { id = "s3", purchased = false, visibleInShop = true };
                result.purchases[6] = new PurchaseTO() { id = "s4", purchased = false, visibleInShop = true };

                result.purchases[7] = new PurchaseTO() { id = "silver", purchased = false, visibleInShop = true };
                result.purchases[8] = new PurchaseTO() { id = "gold", purchased = false, visibleInShop = true };
            }
            else
            {
				result.purchases = new PurchaseTO[9];
                result.purchases[0] = new PurchaseTO() { id = "sp4", purchased = false, visibleInShop = true };
                result.purchases[1] = new PurchaseTO() { id = "sp3", purchased = false , visibleInShop = false };
                result.purchases[2] = new PurchaseTO() { id = "sp2", purchased = false , visibleInShop = false };

                result.purchases[3] = new PurchaseTO() { id = "s1", purchased = false , visibleInShop = true };
                result.purchases[4] = new PurchaseTO() { id = "s2", purchased = false , visibleInShop = true };
                result.purchases[5] = new PurchaseTO() { id = "s3", purchased = false, visibleInShop = true };
                result.purchases[6] = new PurchaseTO() { id = "s4", purchased = false, visibleInShop = true };

                result.purchases[7] = new PurchaseTO() { id = "silver", purchased = false, visibleInShop = true };
                result.purchases[8] = new PurchaseTO() { id = "gold", purchased = false, visibleInShop = true };
            }

            var response = new ResponseData<UserShopTO>()
            {
                data = result,
                error = null
            };

            callback(response);
        }

        public void GetShopView(Action<ResponseData<ShopTO>> callback)
        {
            // The current platform goes into the request, so the server can answer with that
            // platform's shop.
            var to = new MarketViewRequestTO() { platform = NetworkManager.GetCurrentPlatform() };
            Call<ShopTO>("v/market/shop", to, callback);
        }

        public void GetShopFair(Action<ResponseData<FairDataTO>> callback)
        {
            Call<FairDataTO>("v/market/fair", null, callback);
        }

        public void BuyShopGold(BuyFairTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/market/buyGold", data, callback);
        }

        public void BuyShopFair(BuyFairTO to, Action<ResponseData<FairBuyResponseTO>> callback)
        {
            Call<FairBuyResponseTO>("v/market/fair/buy", to, callback);
        }

        public void SetCampaignProgress(CampaignGamesTO to, Action<ResponseData<CampaignResponseTO>> callback)
        {
            Call<CampaignResponseTO>("v/campaign/games", to, callback);
        }

        public void SetServerValue(string key, string value, Action<ResponseData<ModelTO>> callback)
        {
            var to = new ProfileKeyValue()
            {
                key = key,
                value = value
            };

            Call("v/profile/setValue", to, callback);
        }

        /// <summary>
        /// Overload for one game; the overload above takes a batch and posts to a different path.
        /// </summary>
        public void SetCampaignProgress(CampaignGameTO to, Action<ResponseData<CampaignResponseTO>> callback)
        {
            Call<CampaignResponseTO>("v/campaign/game", to, callback);
         }

        public void DeleteAccount(Action<ResponseData<ModelTO>> callback)
        {
            Call("v/profile/delete", null, callback);
        }

        public void CraftCharge(Action<ResponseData<ChargeResponseTO>> callback)
        {
            Call<ChargeResponseTO>("v/profile/charge", null, callback);
        }

        public void RouletteInit(Action<ResponseData<RouletteResponseTO>> callback)
        {
            Call<RouletteResponseTO>("v/profile/rouletteInit", null, callback);
        }

        public void RouletteSpin(Action<ResponseData<RouletteSpinResponseTO>> callback)
        {
            Call<RouletteSpinResponseTO>("v/profile/rouletteSpin", null, callback);
        }

        public void RouletteClose(Action<ResponseData<RouletteCloseResponseTO>> callback)
        {
            Call<RouletteCloseResponseTO>("v/profile/rouletteClose", null, callback);
        }
        
        public void OpenCargo(int index, Action<ResponseData<RouletteCloseResponseTO>> callback)
        {
            // The cargo index is passed as an IdTO id.
            Call<RouletteCloseResponseTO>("v/profile/openCargo", new IdTO(index), callback);
        }
        
        public void OfferActivate(OfferActivateTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call<ModelTO>("v/market/offer/activate", data, callback);
        }

        public void RateUsShown(Action<ResponseData<ModelTO>> callback)
        {
            Call<ModelTO>("v/profile/rateUs", null, callback);
        }

        public void StartChest(IdTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/profile/startchest", data, callback);
        }

        public void OpenChest(OpenChestTO data, Action<ResponseData<ChestDropResponseTO>> callback)
        {
            Call<ChestDropResponseTO>("v/profile/openchest", data, callback);
        }

        public void OpenCampaignChest(CampaignChestTO data, Action<ResponseData<ChestDropResponseTO>> callback)
        {
            Call<ChestDropResponseTO>("v/profile/openCampaignChest", data, callback);
        }
        
        public void Craft(IdTO data, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/profile/craft", data, callback);
        }

        public void CheckServer(CheckServerTO to, Action<ResponseData<CheckServerResponseTO>> callback)
        {
            // Like Auth, checked against the auth host rather than the link host.
            Call("v/checkServer", to, callback, UsersManager.instance.GetHostAuth());
        }

        public void ProfileAddSocial(ProfileSocialsAddItemTO data, Action<ResponseData<ProfileSocialsResponseTO>> callback)
        {
            Call<ProfileSocialsResponseTO>("v/profile/addSocial", data, callback);
        }

        public void ProfileRemoveSocial(ProfileSocialsRemoveItemTO data, Action<ResponseData<ProfileSocialsResponseTO>> callback)
        {
            Call<ProfileSocialsResponseTO>("v/profile/removeSocial", data, callback);
        }

        public void SearchUsers(SearchUsersTO data, Action<ResponseData<SearchUsersResponseTO>> callback)
        {
            Call<SearchUsersResponseTO>("v/friend/search", data, callback);
        }

        /// <summary>
        /// The host is supplied by the caller and passed straight through to Call.
        /// </summary>
        public void EntryPoint(EntryPointTO data, Action<ResponseData<EntryPointResponseTO>> callback, string hostHttp)
        {
            Call<EntryPointResponseTO>("v/entryPoint", data, callback, hostHttp);
        }

        public void GetNews(Action<ResponseData<NewsResponseTO>> callback)
        {
            Call<NewsResponseTO>("v/news/get", null, callback);
        }
        public void ChooseGameServer(ChooseGameServerTO data, Action<ResponseData<ChooseGameServerResponseTO>> callback)
        {
            Call<ChooseGameServerResponseTO>("v/game/choose", data, callback);
        }

        public void CanSpectateMatch(CustomGameCheckTO data, Action<ResponseData<GameCheckResponseTO>> callback)
        {
            Call<GameCheckResponseTO>("v/game/find", data, callback);
        }

        public void CanJoinCustom(CustomGameCheckTO data, Action<ResponseData<GameCheckResponseTO>> callback)
        {
            Call<GameCheckResponseTO>("v/game/like", data, callback);
        }

        public void SetGamePreview(long matchId, byte[] bytes)
        {
        }

        /// <summary>
        /// Fire and forget: the coroutine reports a texture, or null on failure, through callback.
        /// </summary>
        public void GetGamePreview(long matchId, Action<Texture2D> callback)
        {
            StartCoroutine(GetGamePreview_INTERNAL(matchId, callback));
        }

        private IEnumerator GetGamePreview_INTERNAL(long matchId, Action<Texture2D> callback)
        {
            var www = new WWW("http://test.game.example/store/pw-game.png?id=" + matchId);
            while ( !www.isDone )
            {
                yield return 0;
            }
            // After the download, waits a further 2 to 4 whole seconds, since the int Range
            // excludes 5.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2,5));

            // Any error yields null instead of a texture, so callers must handle null.
            if ( string.IsNullOrEmpty(www.error) )
            {
                callback(www.texture);
            }
            else
            {
                callback(null);
            }

            www.Dispose();
            www = null;
        }
        
        public void SaveAvatar(SaveAvatarTO data, Action<ResponseData<SaveAvatarResponseTO>> callback)
        {
            Call<SaveAvatarResponseTO>("v/profile/saveAvatar", data, callback);
        }

        public void SaveAvatarBorder(SaveAvatarBorderTO data, Action<ResponseData<SaveAvatarBorderResponseTO>> callback)
        {
            Call<SaveAvatarBorderResponseTO>("v/profile/saveAvatarBorder", data, callback);
        }
        
        public void SendTaskEvent(TaskEventTO to, Action<ResponseData<TaskEventResponseTO>> callback)
        {
            Call<TaskEventResponseTO>("v/task/event", to, callback);
        }

        public void TryToCompleteAward(AwardTO to, Action<ResponseData<AwardResponseTO>> callback)
        {
            Call<AwardResponseTO>("v/award/complete", to, callback);
        }

        public void BuyHero(BuyHeroTO to, Action<ResponseData<BuyHeroResponseTO>> callback)
        {
            Call<BuyHeroResponseTO>("v/hero/buyHero", to, callback);
        }

        public void SaveHero(SetSkinTO to, Action<ResponseData<BuyHeroResponseTO>> callback)
        {
            Call<BuyHeroResponseTO>("v/hero/saveHero", to, callback);
        }

         public void SaveName(ProfileNameTO to, Action<ResponseData<ProfileNameResponseTO>> callback)
         {
             Call<ProfileNameResponseTO>("v/profile/saveName", to, callback);
         }

        public void TournamentGetCurrent(Action<ResponseData<TournamentTO>> callback)
        {
            Call<TournamentTO>("v/tournament/get", null, callback);
        }

        /// <summary>
        /// Called after each response in Call; ignores null and any error other than
        /// NOT_AUTHORIZED.
        /// </summary>
        public void CallbackIfNotAuth(IResponse result)
        {
            if (result == null) 
                return;
            
            if (result.WithError() && result.error.code == ErrorCode.NOT_AUTHORIZED)
            {
                // Logout fires only while a token was still held, so later NOT_AUTHORIZED
                // responses after the token is cleared do not repeat it.
                if (token != null && callbackLogout != null)
                    callbackLogout();
                    
                // Cleared whether or not the logout callback exists, so IsConnected turns false
                // before callbackNotAuth runs.
                token = null;
                    
                if (callbackNotAuth != null)
                    callbackNotAuth(result);
            }
        }

        /// <summary>
        /// Sends a request to path and delivers a ResponseData&lt;T&gt; to callback, by network,
        /// HttpCache or OfflineManager's data. hostHttp null means the link host, looked up when
        /// the online branch runs.
        /// </summary>
        public void Call<T>(string path, ModelTO to, Action<ResponseData<T>> callback, string hostHttp = null) where T : IModelTO
        {
            // Serialized once; the same string is the request body and is passed to the cache and
            // offline layers with path.
            var request = JSON.Serialize( new RequestData<ModelTO>(to));

            // Declared first so callbackOnline can capture it; it is assigned below before
            // OfflineManager.Call can run either branch.
            Action<string> onOffline = null;

            // Run by OfflineManager when the request should go online; ignoreRule comes from
            // OfflineManager.
            Action<bool> callbackOnline = (ignoreRule) => 
            {
                var host = (hostHttp == null) ? UsersManager.instance.GetLinkHostHttp() : hostHttp;

                Action<string> doCallback = (response) => 
                {
                    // Caching the server response is skipped when ignoreRule is true.
                    if ( !ignoreRule )
                        OfflineManager.UpdateCache(path, request, response);
                    
                    if (NetworkManager.instance.board.logTcp)
                    {
                        
                    }

                    // Unparseable text becomes TRANSPORT_ERROR, so callback never gets null.
                    var result = JSON.Deserialize<ResponseData<T>>(response);
                    if (result == null)
                        result = new ResponseData<T> { error = new Error { code = ErrorCode.TRANSPORT_ERROR } };

                    // The caller sees the result before CallbackIfNotAuth may clear the token and
                    // fire logout.
                    callback(result);
                    CallbackIfNotAuth(result);
                };

                Action<string,bool> doCallbackFail = (errorText, timeout) =>
                {
                    // Failures go back to OfflineManager.Call with an extra true argument: its
                    // online branch reports the transport error built from errorText and timeout,
                    // and its offline branch is onOffline.
                    OfflineManager.Call(path, request, (_ignoreRule) =>
                    {
                        callback(GetTransportErrorResponse<T>(errorText, timeout));
                    }, onOffline, true);
                };

                // What HttpCache calls to really send: it starts JsonPostWWW on this component
                // with the handlers HttpCache provides.
                Action<Action<string>, Action<string, bool>> doCallbackNoCache = (doCallbackOk, doCallbackFail2) =>
                {
                    StartCoroutine(JsonPostWWW(host, path, request, doCallbackOk, doCallbackFail2));
                };
            
                // HttpCache gets the sender plus the success and failure handlers.
                HttpCache.Do(host, path, request, doCallbackNoCache, doCallback, doCallbackFail);

            };

            // Parses offline data the same way as a server reply, but never writes it to the
            // cache.
            onOffline = (offlineData) =>
            {
                var result = JSON.Deserialize<ResponseData<T>>(offlineData);
                if (result == null)
                    result = new ResponseData<T> { error = new Error { code = ErrorCode.TRANSPORT_ERROR } };

                callback(result);
                CallbackIfNotAuth(result);
            };
            
            // Entry point: OfflineManager runs callbackOnline to go online or onOffline to answer
            // locally.
            OfflineManager.Call(path, request, callbackOnline, onOffline);
        }

        public void FriendGetAll(Action<ResponseData<FriendListTO>> callback)
        {
            Call<FriendListTO>("v/friend/getAll", null, callback);
        }

        public void FriendAdd(long userId, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/friend/add", new IdTO(userId), callback);
        }

        public void FriendRemove(long userId, Action<ResponseData<ModelTO>> callback)
        {
            Call("v/friend/remove", new IdTO(userId), callback);
        }

        public void FriendPush(string[] socialUserUids, FriendsListType listType, Action<ResponseData<ModelTO>> callback)
        {
            // The list type enum is sent as a byte.
            Call("v/friend/push", new FriendPushTO() { socialUserUids = socialUserUids, listType = (byte)listType }, callback);
        }

        public void DeclineRoomRequest(long roomId, Action<ResponseData<ModelTO>> callback)
        {
            // The room id travels in the IdTO id field.
            Call("v/game/decline", new IdTO(roomId), callback);
        }
    }
}
