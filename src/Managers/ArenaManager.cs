/*
 * Drives arena rules. GetData fetches the arena from the server, keeps its condition mask, selects
 * the ArenaConditionInfo records matching that mask and creates one condition object per record by
 * reflection. The static hooks forward matchmaking and battle lifecycle events to the current
 * Arena only while isActive is set, and Arena passes each event to its condition objects in record
 * order. The hooks read unwrapedConditions, which GetData fills only for a response without error,
 * so it must have succeeded before SetActive(true) is used.
 */
using System;
using System.Linq;
using System.Reflection;
using MW2.ServerApi;
using MW2.Database.Arena;
using MW2.Database.Managers;
using MW2.Managers.Multiplayer;
using MW2.Gameplay;

namespace MW2.Managers
{
    /// <summary>
    /// Tags a condition class with the single ArenaConditions value it implements; Unwrap compares
    /// it with each record's key.
    /// </summary>
    public class ArenaConditionAttribute : Attribute
    {
        public ArenaConditions condition;
        public ArenaConditionAttribute(ArenaConditions condition)
        {
            this.condition = condition;
        }
    }

    public class ArenaManager : BaseManager<ArenaManager>
    {
        [Serializable]
        public class Arena : IArenaConditionController, IArenaCondition
        {
            /// <summary>
            /// Kept even when the response carries an error, so callers can inspect it.
            /// </summary>
            public ResponseData<ArenaTO> response;
            public ArenaConditions conditions;

            public ArenaConditionInfo[] infos;
            public IArenaCondition[] unwrapedConditions;

            public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
            {
                for (int i = 0; i < unwrapedConditions.Length; i++) unwrapedConditions[i].OnMatching(parameters);
            }

            public void OnBattleCreate(Battle battle)
            {
                for (int i = 0; i < unwrapedConditions.Length; i++) unwrapedConditions[i].OnBattleCreate(battle);
            }

            public void OnBattleBegin(Battle battle)
            {
                for (int i = 0; i < unwrapedConditions.Length; i++) unwrapedConditions[i].OnBattleBegin(battle);
            }

            public void OnBattleUpdate(Battle battle)
            {
                for (int i = 0; i < unwrapedConditions.Length; i++) unwrapedConditions[i].OnBattleUpdate(battle);
            }

            public void OnBattleEnd(Battle battle)
            {
                for (int i = 0; i < unwrapedConditions.Length; i++) unwrapedConditions[i].OnBattleEnd(battle);
            }
        }

        private Arena current;
        private bool isActive;

        #region API
        public static void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            if (IsActive()) instance.current.OnMatching(parameters);
        }

        public static void OnBattleCreate(Battle battle)
        {
            if (IsActive()) instance.current.OnBattleCreate(battle);
        }

        public static void OnBattleBegin(Battle battle)
        {
            if (IsActive()) instance.current.OnBattleBegin(battle);
        }

        public static void OnBattleUpdate(Battle battle)
        {
            if (IsActive()) instance.current.OnBattleUpdate(battle);
        }

        public static void OnBattleEnd(Battle battle)
        {
            if (IsActive()) instance.current.OnBattleEnd(battle);
        }

        public static int GetConditions()
        {
            return (int)instance.current.conditions;
        }

        public static bool IsActive()
        {
            return instance.isActive;
        }

        public static void SetActive(bool state)
        {
            instance.isActive = state;
        }

        public static void GetData(Action<Arena> callback)
        {
            // The Arena is created once and reused, so each call refills the same object that
            // earlier callbacks received.
            if (instance.current == null) instance.current = new Arena();
            var arena = instance.current;

            NetworkManager.GetArenaInfo(delegate (ResponseData<ArenaTO> data)
            {
                arena.response = data;

                // On error the mask, records and conditions keep their previous values, and the
                // callback still runs.
                if (!data.WithError())
                {
                    arena.conditions = (ArenaConditions)data.data.conditions;
                    arena.infos = DatabaseManager.GetFiltered<ArenaConditionInfo>(x => x.IsValid(arena.conditions));
                    arena.unwrapedConditions = Unwrap(arena);
                }
                callback(arena);
            });
        }

        public static IArenaCondition[] Unwrap(Arena arena)
        {
            // One slot per record, in record order; a slot stays null when no class matches.
            IArenaCondition[] unwrapedConditions = new IArenaCondition[arena.infos.Length];
            for (int i = 0; i < arena.infos.Length; i++)
            {
                unwrapedConditions[i] = Unwrap(arena.infos[i]);
            }
            return unwrapedConditions;
        }

        public static IArenaCondition Unwrap(ArenaConditionInfo info)
        {
            IArenaCondition result = null;
            string namespaceName = "MW2.Database.Arena.Conditions";

            var types =
                from t in Assembly.GetExecutingAssembly().GetTypes()
                where t.IsClass && t.IsNested == false && t.Namespace == namespaceName
                select t.Name.ToLower();

            foreach (var typeName in types)
            {
                // Names were lowercased and are resolved again by Type.GetType with ignoreCase
                // set, e.g. Condition4 becomes MW2.Database.Arena.Conditions.condition4 and still
                // finds the class.
                string path = string.Format("{0}.{1}", namespaceName, typeName);
                Type instanceType = Type.GetType(path, false, true);

                // Index 0 is read without a check, so every top-level class in the namespace must
                // carry ArenaConditionAttribute.
                ArenaConditionAttribute conditionAttribute = instanceType.GetCustomAttributes(typeof(ArenaConditionAttribute), true)[0] as ArenaConditionAttribute;
                // Plain equality, so a record's key must equal one attribute value exactly, not a
                // combined mask.
                if (info.conditionKey == conditionAttribute.condition)
                {
                    // Created through the Assembly-CSharp assembly with its public constructor;
                    // the first class that yields a handle ends the search.
                    System.Runtime.Remoting.ObjectHandle handle = Activator.CreateInstance("Assembly-CSharp", path, true, BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance, null, null, null, null);
                    if (handle != null)
                    {
                        result = (IArenaCondition)handle.Unwrap();
                        break;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
