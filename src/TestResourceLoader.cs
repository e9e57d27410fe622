/*
 * Initializes the database manager, then logs each map from an unfiltered GetFiltered query
 * together with its players' names. TestMatchLoaded waits two frames, works out the mode and the
 * matching modifications from the match parameters, and then signals that the countdown can start.
 */
using System;
using UnityEngine;
using System.Collections;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;
using MW2.Database.Map;
using MW2.Database;
using MW2.Managers;
using Assets.Scripts.ProfilerTools;
using System.Linq;
using MW2.Managers.Multiplayer;

public class TestResourceLoader : MonoBehaviour
{
    public LoadResourceComponent loader;

    public DatabaseManager Manager;

    IEnumerator Start()
    {
        Manager = BaseManager<DatabaseManager>.instance;

        // Start waits for the initialization coroutine here, so the queries below run only after
        // it completes.
        yield return Manager.Initialize(() => { });

        var maps = DatabaseManager.GetFiltered<MapBaseInfo>(null);
        foreach (var map in maps)
        {
            Debug.LogFormat("MAP LOAD {0}", map.name);
            var players = map.GetPlayers();
            for (int j = 0; j < players.Count; j++)
            {
                var mapPlayerInfo = players[j];
                // Each map entry wraps a player object, and the name is read from it.
                var player = mapPlayerInfo.player;
                Debug.LogFormat("\tMAP Players Names LOAD {0}", player.name);
            }
        }
    }

    public void OnGUI()
    {
    }


    IEnumerator TestMatchLoaded(
        MapBaseInfo mapInfo,
        MultiplayerManager.Matching.Parameters parameters,
        System.Action<MultiplayerManager.Matching.Result> onUpdate,
        System.Action onReadyToCountdown)
    {
        // A null map is only logged. The coroutine keeps running.
        if (mapInfo == null)
        {
            GameLog.LogError("TestMatchLoaded mapInfo is NULL", null);
        }

        yield return null;

        // Reads the mode as a byte and casts it to the Mode enum.
        var mode = (Mode)((byte)parameters.mode);

        // Keeps the ModType values, other than Music, whose bits are set in both winMode and the
        // map's gameMode. For example, a non-Music flag 4 passes when winMode is 6 and gameMode is
        // 5.
        var modifications =  System.Enum.GetValues(typeof(ModType)).Cast<byte>().Where(x => (x & parameters.winMode) != 0 && x != ((byte)ModType.Music) && ((byte) mapInfo.preferences.gameMode & x) != 0).ToList();

        for (var i = 0; i < parameters.heroInfos.Count; i++)
        {
        }

        if ( ((byte)mode & (byte)Mode.SRT) == 0  && parameters.emulator && ((byte)mode & (byte)Mode.EndlessMode) == 0 )
        {
        }

        yield return null;

        // Runs after the second frame yield, telling the caller the countdown may begin.
        onReadyToCountdown();
    }
}
