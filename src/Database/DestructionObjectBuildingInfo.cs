using MW2.Gameplay.Modules.DestructibleObjects;
using UnityEngine;

namespace MW2.Database
{
    /// <summary>
    /// Destructible object placement: its type, a rough size and the parameters it forwards loading
    /// to.
    /// </summary>
    public class DestructionObjectBuildingInfo : DatabaseItem<DestructionObjectBuildingInfo>
    {
        /// <summary>
        /// Экземпляр настроек
        /// </summary>
        [Header("Info")]
        public DestructibleObjectParametersInfo parameters;

        /// <summary>
        /// Тип объекта уничтожения (это же тип захватываемой точки)
        /// </summary>
        public DestructibleObjectInfo.Type type;

        /// <summary>
        /// Ширина объекта уничтожения в метрах (сильное упрощение)
        /// </summary>
        public float width = 200f;

        /// <summary>
        /// Высота объекта уничтожения в метрах (сильное упрощение)
        /// </summary>
        public float height = 200f;

        public void OnLoad(System.Action callback)
        {
            this.parameters.OnLoad(callback);
        }

        public void OnUnload()
        {
            this.parameters.OnUnload();
        }
    }
}
