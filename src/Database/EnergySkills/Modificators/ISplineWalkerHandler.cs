/*
 * Contract exposing a test period, velocity and effect source, and handling a SplineWalker.
 */
namespace MW2.Database.EnergySkills.Modificators {

    public interface ISplineWalkerHandler {

        float testPeriod {get;}
        float velocity {get;}
        MW2.Database.Skills.SkillVisualEffect splineWalkerEffectSource {get;}

        void HandleWalker(SplineWalker splineWalker);

    }
    
}
