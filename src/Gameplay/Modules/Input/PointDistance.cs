namespace MW2.Gameplay.Modules.Input
{
    /// <summary>
    /// A candidate point paired with its squared distance, as the gamepad's nearest-building query
    /// orders them.
    /// </summary>
    public class PointDistance<TPoint, TDistance>
    {
        public readonly TPoint point;
        public readonly TDistance sqrMagnitude;

        public PointDistance(TPoint point, TDistance sqrMagnitude)
        {
            this.point = point;
            this.sqrMagnitude = sqrMagnitude;
        }
    }
}
