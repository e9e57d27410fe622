/*
 * Asset that holds resource references to gameplay objects, particle effects, a material and
 * default battle parameters. Each typed property resolves its matching ResourceAuto field through
 * GetDirectRef on every read, and this class stores no resolved object. SpriteDepthShader is the
 * only asset referenced directly. Validate calls Validate on each of the 24 ResourceAuto fields in
 * turn.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

/// <summary>
/// Lets the asset be created in the editor from the Create menu under
/// Database/Create/GameplayDatabaseMap.
/// </summary>
[CreateAssetMenu(menuName = "Database/Create/GameplayDatabaseMap")]
public class GameplayDatabaseMap : ScriptableObject
{
    /// <summary>
    /// Each getter pairs with the field of the same name plus Resource and casts the result to its
    /// type through GetDirectRef; nothing is cached, so each read resolves again.
    /// </summary>
    public MW2.Database.BattleParametersInfo battleParametersDefault
    {
        get { return this.battleParametersDefaultResource.GetDirectRef<MW2.Database.BattleParametersInfo>(); }
    }

    /// <summary>
    /// Plain serialized reference not routed through ResourceAuto, so Validate does not check it.
    /// </summary>
    public Shader SpriteDepthShader;
    /// <summary>
    /// The three menu variants each come from their own resource field; this class does not choose
    /// among them.
    /// </summary>
    public MW2.UI.Gameplay.HUD.BuildingMenuComponent buildingMenu
    {
        get { return this.buildingMenuResource.GetDirectRef<MW2.UI.Gameplay.HUD.BuildingMenuComponent>(); }
    }

    public MW2.UI.Gameplay.HUD.BuildingMenuComponent buildingMenuMobile
    {
        get { return this.buildingMenuMobileResource.GetDirectRef<MW2.UI.Gameplay.HUD.BuildingMenuComponent>(); }
    }

    public MW2.UI.Gameplay.HUD.BuildingMenuComponent buildingMenuTvOS
    {
        get { return this.buildingMenuTvOSResource.GetDirectRef<MW2.UI.Gameplay.HUD.BuildingMenuComponent>(); }
    }

    public MW2.Gameplay.Scene.Point pointSource
    {
        get { return this.pointSourceResource.GetDirectRef<MW2.Gameplay.Scene.Point>(); }
    }

    public MW2.Gameplay.Scene.DestructibleObject destructibleObjectSource
    {
        get { return this.destructibleObjectSourceResource.GetDirectRef<MW2.Gameplay.Scene.DestructibleObject>(); }
    }
    
    public MW2.Gameplay.Scene.Special specialSource
    {
        get { return this.specialSourceResource.GetDirectRef<MW2.Gameplay.Scene.Special>(); }
    }

    /// <summary>
    /// Returns the material behind grayscaleResource, typed as Material.
    /// </summary>
    public Material grayscale
    {
        get { return this.grayscaleResource.GetDirectRef<Material>(); }
    }

    /// <summary>
    /// Four tower range effects, one resource field for each number from 1 to 4.
    /// </summary>
    public ParticleSystem towerRange1Source
    {
        get { return this.towerRange1SourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem towerRange2Source
    {
        get { return this.towerRange2SourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem towerRange3Source
    {
        get { return this.towerRange3SourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem towerRange4Source
    {
        get { return this.towerRange4SourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public MW2.Gameplay.Scene.Shadows.PointUIShadow shadowPointSource
    {
        get { return this.shadowPointSourceResource.GetDirectRef<MW2.Gameplay.Scene.Shadows.PointUIShadow>(); }
    }
    
    /// <summary>
    /// Death, souls, trail and despawn effects follow, all ParticleSystem references resolved the
    /// same way.
    /// </summary>
    public ParticleSystem deathSource
    {
        get { return this.deathSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem soulsSource
    {
        get { return this.soulsSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem flyingSoulsSource
    {
        get { return this.flyingSoulsSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem electroShockSoulsSource
    {
        get { return this.electroShockSoulsSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem fireDeathSoulsSource
    {
        get { return this.fireDeathSoulsSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem fireTrailSource
    {
        get { return this.fireTrailSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem despawnHouseMainSource
    {
        get { return this.despawnHouseMainSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem despawnHouseSmallSource
    {
        get { return this.despawnHouseSmallSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem despawnSmithySource
    {
        get { return this.despawnSmithySourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem despawnTowerSource
    {
        get { return this.despawnTowerSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    public ParticleSystem despawnSpecialSource
    {
        get { return this.despawnSpecialSourceResource.GetDirectRef<ParticleSystem>(); }
    }

    /// <summary>
    /// Serialized resource references backing the properties above. Each is set in the asset and
    /// checked by Validate.
    /// </summary>
    public ResourceAuto battleParametersDefaultResource;
    public ResourceAuto buildingMenuResource;
    public ResourceAuto buildingMenuMobileResource;
    public ResourceAuto buildingMenuTvOSResource;
    public ResourceAuto pointSourceResource;
    public ResourceAuto destructibleObjectSourceResource;
    public ResourceAuto specialSourceResource;
    public ResourceAuto grayscaleResource;
    public ResourceAuto shadowPointSourceResource;
    public ResourceAuto towerRange1SourceResource;
    public ResourceAuto towerRange2SourceResource;
    public ResourceAuto towerRange3SourceResource;
    public ResourceAuto towerRange4SourceResource;
    public ResourceAuto deathSourceResource;
    public ResourceAuto soulsSourceResource;
    public ResourceAuto flyingSoulsSourceResource;
    public ResourceAuto electroShockSoulsSourceResource;
    public ResourceAuto fireDeathSoulsSourceResource;
    public ResourceAuto fireTrailSourceResource;
    public ResourceAuto despawnHouseMainSourceResource;
    public ResourceAuto despawnHouseSmallSourceResource;
    public ResourceAuto despawnSmithySourceResource;
    public ResourceAuto despawnTowerSourceResource;
    public ResourceAuto despawnSpecialSourceResource;

    /// <summary>
    /// Validates every ResourceAuto field in a fixed order. It differs from the field order only in
    /// checking the shadow point entry after the tower ranges instead of before them.
    /// </summary>
    public void Validate()
    {
        this.battleParametersDefaultResource.Validate();
        this.buildingMenuResource.Validate();
        this.buildingMenuMobileResource.Validate();
        this.buildingMenuTvOSResource.Validate();
        this.pointSourceResource.Validate();
        this.destructibleObjectSourceResource.Validate();
        this.specialSourceResource.Validate();
        this.grayscaleResource.Validate();
        this.towerRange1SourceResource.Validate();
        this.towerRange2SourceResource.Validate();
        this.towerRange3SourceResource.Validate();
        this.towerRange4SourceResource.Validate();
        this.shadowPointSourceResource.Validate();
        this.deathSourceResource.Validate();
        this.soulsSourceResource.Validate();
        this.flyingSoulsSourceResource.Validate();
        this.electroShockSoulsSourceResource.Validate();
        this.fireDeathSoulsSourceResource.Validate();
        this.fireTrailSourceResource.Validate();
        this.despawnHouseMainSourceResource.Validate();
        this.despawnHouseSmallSourceResource.Validate();
        this.despawnSmithySourceResource.Validate();
        this.despawnTowerSourceResource.Validate();
        this.despawnSpecialSourceResource.Validate();
    }
}
