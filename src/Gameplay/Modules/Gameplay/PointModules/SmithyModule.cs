/*
 * Point module whose Init is empty and whose Values carries no fields, so CopyFrom copies nothing;
 * its constructor only passes the point to the base class.
 */
using System;
using MW2.Database;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine;
using UnitInfo = MW2.Database.UnitInfo;

namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    public class SmithyModule : PointInfo.Module
    {
        public SmithyModule(PointInfo p) : base(p)
        {
        }

        public void Init(Database.Map.MapPointsModule.PointInfo info)
        {
        }

        [Serializable]
        public class Values : Extensions.ValuesBase
        {
            public void CopyFrom(Values values)
            {
            }
        }
    }
}
