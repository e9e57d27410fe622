/*
 * A MonoBehaviour that boots the game straight into one map, without the menus. Start picks a user
 * id and runs CreateBattle. That sets up GameManager, waits through its start phases, then
 * authenticates as a guest. The auth callback starts OnAuth, which fetches the profile. OnAuthOk
 * stores the profile, waits for the post-auth start and loads map.mapId into a GameplayScreen.
 * Each step starts only from the previous step's callback, so the order is fixed.
 */
using MW2.Database;
using static MW2.Gameplay.Battle;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using MW2.UI.Gameplay.Gameplay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.MapEditor
{
    public class MapLoader : MonoBehaviour
    {
        public MapBaseInfo map;
        public Mode mode;
        public string uid;

        public void Start()
        {
            ResourceBase.IsDirectSourceMode = true;
            // An empty uid falls back to the device identifier, so a guest account is tied to the
            // device unless the inspector sets a uid.
            if(string.IsNullOrEmpty(this.uid)) this.uid = SystemInfo.deviceUniqueIdentifier;
            this.StartCoroutine(this.CreateBattle());
        }

        private IEnumerator CreateBattle()
        {
            GameManager.Setup(this.mode);
            // Both start phases must finish before authentication, and they run one after the
            // other.
            yield return this.StartCoroutine(GameManager.WaitForStart(null));
            yield return this.StartCoroutine(GameManager.WaitForStartLate(null));
            NetworkManager.AuthGuest(uid, (response) => { StartCoroutine(OnAuth(response)); });
        }

        IEnumerator<byte> OnAuth(ResponseData<AuthResponseTO> response)
        {
            // On an auth error the chain ends here: no profile is requested and no map loads.
            if(response.WithError()) yield break;
            if (!response.WithError())
            {
                NetworkManager.GetProfile(resp => this.StartCoroutine(this.OnAuthOk(resp)));
            } 
        }

        IEnumerator OnAuthOk(ResponseData<ProfileResponseTO> response)
        {
            if(response.WithError()) yield break;
            if (!response.WithError())
            {
                // The local profile is set before WaitForStartAfterAuth and the map load, so the
                // steps after it can see the profile.
                SocialUtils.GetActive().SetLocalProfile(response.data);
                Debug.Log("Auth...");
                yield return this.StartCoroutine(GameManager.WaitForStartAfterAuth());
                Debug.Log("LoadMap: " + map.mapId);
                MapsManager.instance.LoadMap(map.mapId, (mapData) =>
                {
                    // The screen receives the loaded map data, this loader's mode and new default
                    // matching parameters. The load-begin callback immediately ends loading.
                    var gameplay = WindowSystem.Show<GameplayScreen>(w => w.OnParametersPass(mapData, this.mode, (v) => { }, null, new MultiplayerManager.Matching.Parameters()));
                    gameplay.OnLoadBegin(() => gameplay.OnLoadEnd());
                },
                () =>
                {
                    // If the map fails to load, only an error is logged; no screen is shown.
                    Debug.LogError("Failed map");
                },
                AIComplexity.Any, mode);
            }
        }
    }
}
