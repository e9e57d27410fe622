using System.Linq;
using Assets.Scripts.ProfilerTools;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    using Gameplay.Modules.Gameplay;
    using Managers;
    using Map;
    using MW2.Gameplay.Scene;
    using ME;

    /// <summary>
    /// Parameters for one building level: upgrade and downgrade links, costs, visuals, morale and
    /// per kind stats, plus asset loading.
    /// </summary>
    public class BuildingParametersInfo : DatabaseItem<BuildingParametersInfo>, UnityEngine.UI.Windows.Extensions.IProjectDependency
    {
        /// <summary>
        /// Кол-во видимых клеток
        /// </summary>
        public int fowRange;

        /// <summary>
        /// Тип здания (это же тип захватываемой точки)
        /// </summary>
        [Header("Keys")]
        public PointInfo.Type type;

        /// <summary>
        /// Уровень здания
        /// </summary>
        public int level;

        /// <summary>
        /// Варианты улучшений (редирект на улучшенные точки)
        /// </summary>
        [Header("Nodes")]
        [SerializeField]
        BuildingParametersInfo[] upgrades;

        /// <summary>
        /// Официальный редирект на улучшенную точку
        /// </summary>
        [SerializeField]
        BuildingParametersInfo upgrade;

        /// <summary>
        /// Официальный редирект на уменьшенную точку
        /// </summary>
        [SerializeField]
        BuildingParametersInfo downgrade;

        /// <summary>
        /// Редиректы для параметров специальных улучшений
        /// </summary>
        public UpgradeItem[] upgradeItems;

        /// <summary>
        /// Определяет, доступно ли здание для улучшения
        /// </summary>
        [Header("Paramters")]
        public bool upgradeRestricted;

        /// <summary>
        /// Определяет, сколько точек этого уровня респавнить на карте
        /// </summary>
        public UnityEngine.UI.Windows.Plugins.GameData.GDInt maxCount;
        
        /// <summary>
        /// Определяет действие, которое нужно выполнить при контроле зданием
        /// </summary>
        public Input.Action action;

        /// <summary>
        /// Стоимость постройки
        /// </summary>
        [Header("Building Info")]
        public UnityEngine.UI.Windows.Plugins.GameData.GDInt cost;

        /// <summary>
        /// Время постройки в секундах
        /// </summary>
        public float buildingTime;

        /// <summary>
        /// Стоимость дарения
        /// </summary>
        public int costGift;

        /// <summary>
        /// Экземпляр настроек визуала
        /// </summary>
        [Header("Visual")]
        public ResourceAuto skinInfoResource;

        /// <summary>
        /// Экземпляр настроек визуала
        /// </summary>
        public SkinsBuildingInfo skinsInfo
        {
            get
            {
                return this.skinInfoResource.GetDirectRef<SkinsBuildingInfo>();
            }
        }

        /// <summary>
        /// Смещения вида прогресс бара
        /// </summary>
        public Vector3 viewHudOffset;

        /// <summary>
        /// Смещения вида прогресс кольца захвата в режиме доминирования
        /// </summary>
        public Vector3 viewDominationOffset;

        /// <summary>
        /// Смещения вида прогресс кольца захвата в режиме доминирования
        /// </summary>
        public Vector3 viewKingOfTheHillOffset;

        /// <summary>
        /// Фон для вида
        /// </summary>
        public Bottom[] bottoms;

        /// <summary>
        /// Определяет, будет ли воспроизводиться анимация у стоящих юнитов на точке
        /// </summary>
        public bool playUnitsAnimation;

        /// <summary>
        /// Определяет изменения скорости анимации юнита в зависимости от растояния до точки
        /// </summary>
        public float unitsAnimationRangeVelocity;

        /// <summary>
        /// Определяет границу элипса, в пределах которой юниты получают случайные позиции или очки появления
        /// </summary>
        public float radius = 100f;

        /// <summary>
        /// Определяет границу элипса, в пределах которой частицы будут искать точку преследования
        /// </summary>
        public float soulsRadius = 50f;

        /// <summary>
        /// Определяет масштабирования элипса выхода частиц
        /// </summary>
        public Vector2 soulsRadiusScale = Vector2.one;

        /// <summary>
        /// Определяет смещение центра для дополнительных эффектов
        /// </summary>
        public Vector2 soulsOffset;

        /// <summary>
        /// Смещение отпускания пули
        /// </summary>
        public Vector2 shootProjectileOffset;

        /// <summary>
        /// Параметры морали
        /// </summary>
        [Header("Morale")]
        public float moraleCatchNeutralPoints = 1f;
        /// <summary>
        /// Morale points given for capturing an enemy point, losing a point and upgrading; the last
        /// two default to zero.
        /// </summary>
        public float moraleCatchEnemyPoints = 1f;
        public float moraleLostPoints;
        public float moraleUpgradePoints;

        /// <summary>
        /// Коэффициент времени для открытия экрана
        /// </summary>
        [Header("Building")]
        public float shieldCoefficient = 1f;

        /// <summary>
        /// Параметры кузни
        /// </summary>
        [Header("Smithy")]
        public float shieldGlobalPercent;

        /// <summary>
        /// Параметры кузни
        /// </summary>
        public float damageGlobalPercent;

        /// <summary>
        /// Параметры здания
        /// </summary>
        [Header("House")]
        public float increaseTime;

        /// <summary>
        /// Параметры здания
        /// </summary>
        public int maxValue;

        /// <summary>
        /// Скорострельность
        /// </summary>
        [Header("Tower")]
        public float firePerSecond;

        /// <summary>
        /// Дистанция атаки
        /// </summary>
        public float fireRange;

        /// <summary>
        /// Гравитация стрельбы
        /// </summary>
        public float bulletGravity;

        /// <summary>
        /// ресурс визуального объекта отпущенного снаряда
        /// </summary>
        public ResourceAuto BulletViewSourceResource;

        /// <summary>
        /// Экземпляр визуального объекта отпущенного снаряда
        /// </summary>
        public BulletView bulletViewSource
        {
            get
            {
                return this.BulletViewSourceResource.GetDirectRef<BulletView>();
            }
        }

        /// <summary>
        /// Скорость распространения огня по метрам в секунду
        /// </summary>
        public float fireMetersPerSecond = 1f;

        /// <summary>
        /// Звуковое сопровождение атаки башни
        /// </summary>
        public MW2.Managers.AudioManager.State towerFireSFX;

        /// <summary>
        /// Звуковое сопровождение на точке
        /// </summary>
        public MW2.Managers.AudioManager.State graveyardSFX;

        /// <summary>
        /// Upgrade tips shown for this building; each tip holds a value, a delta and an icon.
        /// </summary>
        [Header("Tips")]
        public Tips tips = new Tips();
        
        /// <summary>
        /// Зоны которые нельзя занимать текущей башней
        /// </summary>
        public Map.ZoneType excludeZoneType = ZoneType.BlindZone;
        
        /// <summary>
        /// Описания улучшений
        /// </summary>
        [System.Serializable]
        public struct Tips
        {
            [System.Serializable]
            public struct Tip
            {
                public int value;
                public int delta;
                [ResourceParameters(ResourceBase.ControlType.None)]
                public ResourceAuto icon;
            }

            public Tip[] items;
        }

        /// <summary>
        /// Варианты редиректов
        /// </summary>
        [System.Serializable]
        public class UpgradeItem
        {
            [Header("Key")]
            public HeroInfo heroInfo;

            [Header("Values")]
            public BuildingParametersInfo replaceUpgrade;

            public BuildingParametersInfo[] upgrades;
        }

        /// <summary>
        /// Returns the plain upgrade link with no hero replacement; GetUpgrade(heroInfo) applies
        /// the replacement.
        /// </summary>
        public BuildingParametersInfo GetUpgrade()
        {
            return this.upgrade;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Common upgrades come first, then the
        /// upgrades of every item whose hero matches, so the list can contain duplicates.
        /// </summary>
        public void GetUpgrades(HeroInfo heroInfo, System.Collections.Generic.List<BuildingParametersInfo> output)
        {
            output.AddRange(this.upgrades);

            // Including hero points
            for (var i = 0; i < this.upgradeItems.Length; ++i)
            {
                var item = this.upgradeItems[i];
                if (AssetsInstanceMap.IsInstance(heroInfo, item.heroInfo) == true)
                {
                    output.AddRange(item.upgrades);
                }
            }
        }

        /// <summary>
        /// Same order as the list-filling overload, but returns a new list.
        /// </summary>
        public System.Collections.Generic.List<BuildingParametersInfo> GetUpgrades(HeroInfo heroInfo)
        {
            var result = this.upgrades.ToList();

            // Including hero points
            for (var i = 0; i < this.upgradeItems.Length; ++i)
            {
                var item = this.upgradeItems[i];
                if (AssetsInstanceMap.IsInstance(heroInfo, item.heroInfo) == true)
                {
                    result.AddRange(item.upgrades);
                }
            }

            return result;
        }

        /// <summary>
        /// An upgrade is allowed if the target is among the common upgrades, or among the upgrades
        /// of an item whose hero matches.
        /// </summary>
        public bool CanUpgradeTo(BuildingParametersInfo targetParametersInfo, HeroInfo heroInfo)
        {
            if (AssetsInstanceMap.IsInstanceOfAny(targetParametersInfo, this.upgrades) == true) return true;

            for (var i = 0; i < this.upgradeItems.Length; ++i)
            {
                var item = this.upgradeItems[i];
                if (AssetsInstanceMap.IsInstance(heroInfo, item.heroInfo) == true &&
                    AssetsInstanceMap.IsInstanceOfAny(targetParametersInfo, item.upgrades) == true) return true;
            }

            return false;
        }

        /// <summary>
        /// The first matching hero item with a replaceUpgrade wins; if none matches, the plain
        /// upgrade is returned.
        /// </summary>
        public BuildingParametersInfo GetUpgrade(HeroInfo heroInfo)
        {
            for (var i = 0; i < this.upgradeItems.Length; ++i)
            {
                var item = this.upgradeItems[i];
                if (item.replaceUpgrade != null &&
                    AssetsInstanceMap.IsInstance(heroInfo, item.heroInfo) == true) return item.replaceUpgrade;
            }

            return this.upgrade;
        }

        public BuildingParametersInfo GetDowngrade()
        {
            return this.downgrade;
        }

        /// <summary>
        /// Возвращает список спрайтов с учётом того, что в списке может быть больше или меньше элементов
        /// </summary>
        /// <param name="index">Индекс фона</param>
        public System.Collections.Generic.List<SpriteRenderer> ApplyBottom(SpriteRenderer imageSource, System.Collections.Generic.List<SpriteRenderer> currentList, int index, Color color)
        {
            // An out of range index leaves the current sprites as they are and returns the same
            // list.
            if (index < 0 || index >= this.bottoms.Length) return currentList;

            // Old sprites go back to the pool before the list is refilled, so the count can grow
            // or shrink to the new bottom's item count.
            for (var i = 0; i < currentList.Count; ++i)
            {
                var item = currentList[i];
                item.Recycle();
            }

            currentList.Clear();

            for (var i = 0; i < this.bottoms[index].items.Length; ++i)
            {
                var o = imageSource.Spawn();

                var item = this.bottoms[index].GetItem(i);
                if (item == null)
                {
                    // A missing item is only logged and the following dereference still fails; a
                    // missing view is logged and its spawned sprite is recycled and skipped.
                    GameLog.LogErrorFormat("bottoms[index].GetItem(i) is NULL at {0}", this.name);
                }
                var view = item.GetView();
                if (view == null)
                {
                    GameLog.LogErrorFormat("view is NULL at {0}", this.name);
                    o.Recycle();
                    continue;
                }

                o.sprite = view.sprite;
                // The tint is multiplied by the item's own colour; the default white keeps the
                // tint unchanged.
                o.color = (color * item.color);
                o.sortingLayerID = (int)item.sortingLayer;
                o.sortingOrder = item.sortingOrder;

                (o.transform as RectTransform).anchoredPosition3D = new Vector3(item.offset.x, item.offset.y, item.offset.z);
                currentList.Add(o);
            }

            return currentList;
        }

        public PointView GetView(HeroInfo heroInfo, int skinIndex)
        {
            return this.skinsInfo.GetView(heroInfo, skinIndex);
        }

        /// <summary>
        /// Load order: tower fire sound first, then each bottom in sequence, and the skins last;
        /// callback runs once the skins have loaded.
        /// </summary>
        public void OnLoad(RaceInfo raceInfo, MW2.Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, System.Action callback)
        {
            this.towerFireSFX.OnLoad(() =>
            {
                ME.Utilities.CallInSequence(() =>
                {
                    this.skinsInfo.OnLoad(raceInfo, players, heroInfo, skinIndex, callback);
                }, this.bottoms, (item, c) =>
                {
                    item.OnLoad(c);

                }, false);

            });

        }

        /// <summary>
        /// Releases the bottom sprite resources, which were already instantiated during load, then
        /// gives the skins their late load.
        /// </summary>
        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex)
        {
            for (var i = 0; i < this.bottoms.Length; ++i)
            {
                this.bottoms[i].OnLoadLate();
            }

            this.skinsInfo.OnLoadLate(mapInfo, heroInfo, skinIndex);
        }

        public void OnUnload()
        {
            this.towerFireSFX.OnUnload();
            this.skinsInfo.OnUnload();

            for (var i = 0; i < this.bottoms.Length; ++i)
            {
                this.bottoms[i].OnUnload();
            }
        }

        /// <summary>
        /// One background variant, made of several layered sprite items.
        /// </summary>
        [System.Serializable]
        public class Bottom : ILoadableObject
        {
            [System.Serializable]
            public class Item : ILoadableObject, ILoadableResource, IResourceReference
            {
                public UnityEngine.UI.Windows.ResourceAuto spriteResource;

                [System.NonSerialized]
                public UnityEngine.UI.Windows.SpriteReference tempView;

                public Vector3 offset;
                public long sortingLayer;

                public int sortingOrder;

                public Color color = Color.white;

                public UnityEngine.UI.Windows.ResourceBase GetResource()
                {
                    return this.spriteResource;
                }

                public UnityEngine.UI.Windows.SpriteReference GetView()
                {
                    return this.tempView;
                }

                /// <summary>
                /// The callback runs on both success and failure, so a sequence never stalls on a
                /// missing sprite.
                /// </summary>
                public void OnLoad(System.Action callback)
                {
                    UnityEngine.UI.Windows.WindowSystemResources.LoadRefCounter<UnityEngine.UI.Windows.SpriteReference>(this, (asset) =>
                    {
                        this.tempView = UnityEngine.UI.Windows.Instantiator.Instantiate(asset);

                        if (callback != null) callback();
                    }, () =>
                    {
                        if (callback != null) callback();
                    });
                }

                /// <summary>
                /// Drops the loaded resource reference; the instantiated copy in tempView stays in
                /// use until OnUnload.
                /// </summary>
                public void OnLoadLate()
                {
                    UnityEngine.UI.Windows.WindowSystemResources.Unload(this, this.spriteResource);
                }

                public void OnUnload()
                {
                    UnityEngine.UI.Windows.Instantiator.Destroy(this.tempView);

                    this.tempView = null;
                }

                public void Validate()
                {
                }
            }

            public Item[] items;

            public Item GetItem(int subIndex)
            {
                return this.items[subIndex];
            }
            
            public void OnLoad(System.Action callback)
            {
                ME.Utilities.CallInSequence(callback, this.items, (item, c) =>
                {
                    item.OnLoad(c);
                }, false);
            }

            public void OnLoadLate()
            {
                for (var i = 0; i < this.items.Length; ++i)
                {
                    this.items[i].OnLoadLate();
                }
            }

            public void OnUnload()
            {
                for (var i = 0; i < this.items.Length; ++i)
                {
                    this.items[i].OnUnload();
                }
            }

            public void Validate()
            {
                for (var i = 0; i < this.items.Length; ++i)
                {
                    this.items[i].Validate();
                }
            }
        }

        public class Comparer : System.Collections.Generic.IComparer<BuildingParametersInfo>
        {

            public int Compare(BuildingParametersInfo x, BuildingParametersInfo y)
            {
                if (object.ReferenceEquals(x, y)) return 0;
                if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) return 0;
                return (x.level < y.level ? -1 : (x.level > y.level ? 1 : 0));
            }

            public int GetHashCode(BuildingParametersInfo component)
            {
                if (object.ReferenceEquals(component, null)) return 0;
                return component.type.GetHashCode() + component.level.GetHashCode();
            }

        }

    }
}
