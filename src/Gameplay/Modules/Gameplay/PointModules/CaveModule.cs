/*
 * Point module with no behaviour yet: the constructor only hands the point to the base class, and
 * Init does nothing.
 */
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    public class CaveModule : PointInfo.Module
    {
        public CaveModule(PointInfo pointInfo) : base(pointInfo)
        {
        }

        public void Init(Database.Map.MapPointsModule.PointInfo info)
        {
            
        }
    }
}
