using UnityEngine;

namespace MW2.Database
{
    using Map;
    using MW2.Gameplay.Modules.Mods;
    using MW2.Gameplay.Scene;

    /// <summary>
    /// Battle tuning asset grouping every battle setting into serializable sections; each section
    /// is created inline so a fresh asset never holds a null section.
    /// </summary>
    public class BattleParametersInfo : DatabaseItem<BattleParametersInfo>
    {
        /// <summary>
        /// Базовые параметры
        /// </summary>
        public Common common = new Common();

        /// <summary>
        /// Визуальные параметры
        /// </summary>
        public Visual visual = new Visual();

        /// <summary>
        /// Настройки мира
        /// </summary>
        public World world = new World();

        /// <summary>
        /// Настройки шкалы морали
        /// </summary>
        public Morale morale = new Morale();

        /// <summary>
        /// Пул параметров
        /// </summary>
        public Pool pool = new Pool();

        /// <summary>
        /// Настройки пользовательского ввода
        /// </summary>
        public Input input = new Input();

        /// <summary>
        /// Настройки юнитов
        /// </summary>
        public Units units = new Units();

        /// <summary>
        /// Настройки частиц
        /// </summary>
        public Souls souls = new Souls();

        /// <summary>
        /// Настройки частиц зданий
        /// </summary>
        public Buildings buildings = new Buildings();

        /// <summary>
        /// Настройки эффектов
        /// </summary>
        public Effects effects = new Effects();

        /// <summary>
        /// Настройки эффекта создания пути
        /// </summary>
        public RouteVisualizer routeVisualizer = new RouteVisualizer();

        /// <summary>
        /// Настройки вида направляющей стрелки
        /// </summary>
        public DirectionArrow directionArrow = new DirectionArrow();

        /// <summary>
        /// General match settings; the timeouts are in seconds.
        /// </summary>
        [System.Serializable]
        public class Common
        {
            /// <summary>
            /// Время окончания игры
            /// </summary>
            public float endGameTimeout = 2f;

            /// <summary>
            /// Задержка после нажатия сдачи
            /// </summary>
            public float surrenderTimeout = 1f;

            /// <summary>
            /// Определяет, идёт ли в данный момент сетевая партия
            /// </summary>
            public bool isMultiplayer;

            /// <summary>
            /// Коэффициент кол-ва очкой за захват точек игроком
            /// </summary>
            public float kingOfTheHillScoreVelocity = 1f;

            /// <summary>
            /// Игровой режим
            /// </summary>
            public Map.Mode mode;

            /// <summary>
            /// Определяет метод определяющий победителя
            /// </summary>
            public ModType winMode;

            /// <summary>
            /// Таймаут между удержаниями всех точек в режиме доминирования
            /// </summary>
            public float dominationTimeout = 1.5f;
        }

        /// <summary>
        /// Durations in seconds for the rotator grain animation and its blink.
        /// </summary>
        [System.Serializable]
        public class Visual
        {
            /// <summary>
            /// Время анимации отдельного зерна вращатели
            /// </summary>
            public float rotatorDuration = 10f;

            /// <summary>
            /// Время анимации блинка для отдельного зерна вращатели
            /// </summary>
            public float blinkDuration = 1f;
        }

        /// <summary>
        /// Camera projection and multiscreen scroll settings; the smoothing step grows by the
        /// increase value at full stick tilt and shrinks by the decrease value as the stick returns
        /// to centre.
        /// </summary>
        [System.Serializable]
        public class World
        {
            /// <summary>
            /// Ракурсный угол проекции
            /// </summary>
            public float orthoAngle = 60f;

            /// <summary>
            /// Соотношение сторон видимой области
            /// </summary>
            public float aspectRatio = 0.5f;

            /// <summary>
            /// Множитель скролла мультискрина при максимальном отклонении стика от центра
            /// </summary>
            public float multiscreenScrollSpeed = 100f;

            /// <summary>
            /// Множитель инкримента процесса сглаживания при максимальном отклонении стика от центра
            /// </summary>
            public float multiscreenSmoothStepIncrease = 0.1f;

            /// <summary>
            /// Множитель декремента процесса сглаживания при возвращении к нулю
            /// </summary>
            public float multiscreenSmoothStepDecrease = 0.05f;
        }

        /// <summary>
        /// Параметры морали
        /// </summary>
        [System.Serializable]
        public class Morale
        {
            /// <summary>
            /// Коэффициент суммирования юнитов для перевода в очки
            /// </summary>
            public float unitsToPointsCoefficient = 1f;
            /// <summary>
            /// Each "default" multiplier sits beside a working multiplier with the same default of
            /// 1, so the working value can be changed and later restored from the default.
            /// </summary>
            public float defaultPointsIncreaseMultiplier = 1f;
            public float pointsIncreaseMultiplier = 1f;
            public float defaultPointsDecreaseMultiplier = 1f;
            public float pointsDecreaseMultiplier = 1f;

            /// <summary>
            /// Минимум морали игрока
            /// </summary>
            public float minValue = 0f;

            /// <summary>
            /// Максимум морали игрока
            /// </summary>
            public float maxValue = 8000f;

            /// <summary>
            /// Коэффициент перевода очков в поинты боя
            /// </summary>
            public float toBattlePointsConvertFactor = 1f;
        }

        /// <summary>
        /// Pool sizes for arrows, bullets, unit groups and souls; unitGroups is unsigned, so it can
        /// never hold a negative count.
        /// </summary>
        [System.Serializable]
        public class Pool
        {
            public int arrows = 10;
            public int bullets = 10;
            public uint unitGroups = 1000;
            public int souls = 100;
        }

        /// <summary>
        /// Pointer distance thresholds for finding the nearest target; touch has its own smaller
        /// values (150 and 200 against 300) for the first and second touch.
        /// </summary>
        [System.Serializable]
        public class Input
        {
            /// <summary>
            /// Проверка перетаскивания для ближайшего указателя
            /// </summary>
            public float dragNearestThreshold = 300f;

            /// <summary>
            /// Проверка перебрасывания для ближайшего указателя
            /// </summary>
            public float dropNearestThreshold = 300f;

            /// <summary>
            /// Проверка нажатия для ближайшего указателя
            /// </summary>
            public float clickNearestThreshold = 300f;

            /// <summary>
            /// Проверка цели для ближайшего указателя
            /// </summary>
            public float targetNearestThreshold = 300f;

            /// <summary>
            /// Смешение по Y для проверки clickNearestThreshold
            /// </summary>
            public float pointClickShifting = -50f;

            /// <summary>
            /// Проверка касания для ближайшего указателя
            /// </summary>
            public float touchNearestThreshold = 150;

            /// <summary>
            /// Проверка касания перетаскивания для ближайшего указателя
            /// </summary>
            public float touchDragNearestThreshold = 300f;

            /// <summary>
            /// Проверка второго касания для ближайшего указателя
            /// </summary>
            public float secondTouchNearestThreshold = 200;

            /// <summary>
            /// Проверка для мультивыделения
            /// </summary>
            public float multiSelectThreshold = 80f;

            /// <summary>
            /// Макcимальная длительность касания панели
            /// </summary>
            public float multiselectTouchMaxDuration = 0.1f;

            /// <summary>
            /// Скорость перетаскивания стрелки при drag & drop
            /// </summary>
            public float moveArrowByDragVelocity = 5000f;
        }

        /// <summary>
        /// Unit layout and movement settings; fly values are kept apart from ground values, for
        /// example 45 against 30 column padding and 120 against 60 row offset.
        /// </summary>
        [System.Serializable]
        public class Units
        {
            /// <summary>
            /// Кривая, характеризующая взлет юнита
            /// </summary>
            public AnimationCurve takeOffCurve;

            /// <summary>
            /// Растояние между юнитами по x
            /// </summary>
            public float columnsPadding = 30f;

            /// <summary>
            /// Растояние между летающими юнитами по x
            /// </summary>
            public float flyColumnsPadding = 45f;

            /// <summary>
            /// Кол-во юнитов от края здания, для начала их занчимания в величине
            /// </summary>
            public float alphaFadeThreshold = 20f;

            /// <summary>
            /// Растояние между юнитами по y
            /// </summary>
            public float rowsOffset = 60f;

            /// <summary>
            /// Размер юнита
            /// </summary>
            public float unitSize = 65;

            /// <summary>
            /// Размер летающего юнита
            /// </summary>
            public float flyUnitSize = 120;

            /// <summary>
            /// Размер оружия у юнита
            /// </summary>
            public float weaponSize = 65;

            /// <summary>
            /// Скорость передвижения
            /// </summary>
            public float defaultSpeed = 90f;

            /// <summary>
            /// Скорость передвижения для генерации милисикунд кулдауна
            /// </summary>
            public float speed = 90f;

            /// <summary>
            /// Высота взлёта для летающих юнитов
            /// </summary>
            public float flyHeight = 300f;

            /// <summary>
            /// Расстояние между юнитами при взлете
            /// </summary>
            public float takeOffDistance = 100f;

            /// <summary>
            /// Растояние между юнитами по y
            /// </summary>
            public float flyingRowsOffset = 120f;
        }

        /// <summary>
        /// Soul particle flight settings and a per effect type lookup for the delay of each soul's
        /// appearance.
        /// </summary>
        [System.Serializable]
        public class Souls
        {
            /// <summary>
            /// Скорость полета частиц
            /// </summary>
            public float flyVelocity = 200f;

            /// <summary>
            /// Высота дуги взлета
            /// </summary>
            public float jumpHeight = 100f;

            /// <summary>
            /// Параметры времени отложенного появления
            /// </summary>
            public SoulProperties[] soulsProperties;

            /// <summary>
            /// A delay of -1 is the default value for an entry.
            /// </summary>
            [System.Serializable]
            public class SoulProperties
            {
                public UnitSoulDrawer.EffectType effectType;
                public float delay = -1f;
            }

            /// <summary>
            /// Lazily built lookup from effect type to properties; it is built once on first use
            /// and never rebuilt, so soulsProperties edited after that are not picked up.
            /// </summary>
            private ME.SimpleDictionary<UnitSoulDrawer.EffectType, SoulProperties> chache = null;
            public SoulProperties GetProperties(UnitSoulDrawer.EffectType effectType)
            {
                // With no properties array, every effect type gets null and no cache is built.
                if (this.soulsProperties == null) return null;
                if (this.chache == null)
                {

                    this.chache = new ME.SimpleDictionary<UnitSoulDrawer.EffectType, SoulProperties>();

                    var list = this.soulsProperties;
                    var cnt = list.Length;
                    for (int i = 0; i < cnt; ++i)
                    {

                        var item = list[i];

                        // If two entries share an effect type, the later entry overwrites the
                        // earlier one.
                        this.chache[item.effectType] = item;

                    }

                }

                SoulProperties result = null;
                // An effect type with no entry returns null, so callers must handle a missing
                // entry.
                return this.chache.TryGetValue(effectType, out result) ? result : null;
            }
        }



        /// <summary>
        /// Building capture, fire and production settings; as in Morale, each default multiplier
        /// sits beside a working one.
        /// </summary>
        [System.Serializable]
        public class Buildings
        {
            /// <summary>
            /// Коэффицент понижения очка при захвате
            /// </summary>
            public float pointRecatchLevelCooldown = 3f;

            /// <summary>
            /// Длительность гойления огня
            /// </summary>
            public float fireDuration = 8f;

            /// <summary>
            /// Коэффицент понижения количества частиц отбора у атакующего
            /// </summary>
            public int attackerSouldDevider = 2;

            /// <summary>
            /// Коэффицент понижения количества частиц отбора у защитника
            /// </summary>
            public int defenderSouldDevider = 2;
            /// <summary>
            /// The default values let the working production multipliers be restored after a
            /// change.
            /// </summary>
            public float defaultProductionSpeedMultiplier = 1f;
            public float productionSpeedMultiplier = 1f;
            public float defaultProductionLimitMultiplier = 1f;
            public float productionLimitMultiplier = 1f;
        }

        /// <summary>
        /// Настройки эффектов
        /// </summary>
        [System.Serializable]
        public class Effects
        {
            /// <summary>
            /// Время задержки перед запуском эффекта
            /// </summary>
            public float pointUpgradeStopTime = 2;

            /// <summary>
            /// Время анимации эффекта
            /// </summary>
            public float pointChangeTime = 1.5f;

            /// <summary>
            /// Время анимации эффекта
            /// </summary>
            public float pointSelectionTime = 0.2f;
        }

        /// <summary>
        /// Route arrow and path appearance settings; distances are in the same units as unit
        /// spacing and times are in seconds.
        /// </summary>
        [System.Serializable]
        public class RouteVisualizer
        {
            /// <summary>
            /// Растояние между стрелками
            /// </summary>
            public float distanceBetweenArrows = 20f;

            /// <summary>
            /// Элемент начинает исчезать при преодлении этого растояния
            /// </summary>
            public float arrowsFadeThreshold = 40f;

            /// <summary>
            /// Скорость передвижения
            /// </summary>
            public float arrowsVelocity = 80;

            /// <summary>
            /// масштаб стрелок
            /// </summary>
            public float arrowScale = 40;

            /// <summary>
            /// масштаб кольца выделения точки атаки
            /// </summary>
            public float pointSelectorScale = 600;

            /// <summary>
            /// Задержка перед стартом построения пути
            /// </summary>
            public float pathAppearDelay = 0.3f;

            /// <summary>
            /// Длина точек пути
            /// </summary>
            public float pathPointDistance = 50f;

            /// <summary>
            /// Интервал между появлением точек пути
            /// </summary>
            public float pathPointAppearInterval = 0.04f;

            /// <summary>
            /// Время затухания пути
            /// </summary>
            public float pathFadeDuration = 0.5f;

            /// <summary>
            /// Скорость вращения кольца выделения точки атаки
            /// </summary>
            public float selectionRotationDuration = 3f;
        }

        /// <summary>
        /// Настройки направляющей стрелки
        /// </summary>
        [System.Serializable]
        public class DirectionArrow
        {
            /// <summary>
            /// Ширина нижнего основания
            /// </summary>
            public float arrowTipWidth;

            /// <summary>
            /// Высота нижнего основания
            /// </summary>
            public float arrowTipHeight;

            /// <summary>
            /// Ширина внутреннего бордюра
            /// </summary>
            public float internalBorderWidth;

            /// <summary>
            /// Ширина внешнего бордюра
            /// </summary>
            public float externalBorderWidth;

            /// <summary>
            /// Длина градиента у внутреннего бордюра
            /// </summary>
            public float fillBorderGradientLength;

            /// <summary>
            /// Длина градиента у наконечника в процентах от наконечника
            /// </summary>
            public float arrowGradientLengthPercent1;

            /// <summary>
            /// Верхняя грань градиента у наконечника в процентах от наконечника
            /// </summary>
            public float arrowGradientLengthPercent2;

            /// <summary>
            /// Значение градиента у полигона наконечника
            /// </summary>
            public float gradientValue1;

            /// <summary>
            /// Значение градиента у верхней грани наконечника
            /// </summary>
            public float gradientValue2;

            /// <summary>
            /// Амплитуда пульсации
            /// </summary>
            public float breathAmplitude;

            /// <summary>
            /// Минимальное значение амплитуды
            /// </summary>
            public float minAmplitudeValue;

            /// <summary>
            /// Максимальное значение амплитуды
            /// </summary>
            public float maxAmplitudeValue;

            /// <summary>
            /// Период частоты пульсации
            /// </summary>
            public float breathPeriod;

            #region Colors
            /// <summary>
            /// Цвета, привязанные к цветам игроков
            /// </summary>
            [System.Serializable]
            public class PlayerColors
            {
                /// <summary>
                /// Цвет трёхмерного игрока
                /// </summary>
                public RaceInfo.PlayerColor playerColor;

                /// <summary>
                /// Главный цвет стрелки
                /// </summary>
                public Color arrowColor;
                
                /// <summary>
                /// Цвет внутреннего бордюра
                /// </summary>
                public Color internalBorderColor;

                /// <summary>
                /// Цвет внешнего бордюра
                /// </summary>
                public Color externalBorderColor;
            }

            /// <summary>
            /// Arrow colours for each player colour; one entry per PlayerColor is needed for a
            /// player to get its own colours.
            /// </summary>
            public System.Collections.Generic.List<PlayerColors> colors = new System.Collections.Generic.List<PlayerColors>();
            #endregion
        }
    }
}
