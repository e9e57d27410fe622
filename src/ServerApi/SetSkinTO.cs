/*
 * Selects a skin index and a building skin index for one hero.
 */
namespace MW2.ServerApi
{
    public class SetSkinTO : ModelTO
    {
        public int heroId;
        public int skinIndex;
        public int skinBuildingIndex;
    }
}
