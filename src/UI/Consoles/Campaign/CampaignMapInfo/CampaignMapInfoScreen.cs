/*
 * Shows one campaign map before a battle, lets the player pick a hero and an AI difficulty, then
 * reports the choice through a callback. OnParametersPass stores the map and the callback, and
 * OnShowBegin fills the layout from them through SetInfo. OnShowEnd binds console or non-console
 * input: action calls DoBattle, horizontal input steps the difficulty and vertical input steps the
 * heroes. DoChangeHero and DoChangeComplexity are the components' change callbacks and keep heroId
 * and complexity current for DoBattle.
 */
namespace MW2.UI.Consoles.Campaign.CampaignMapInfo
{
	using System;
	using System.Linq;
	using UnityEngine;
	using MW2.Database;
	using MW2.Managers;
	using MW2.UI.Mobile.Campaign.CampaignMapInfo.Components;
	using MW2.UI.Other;
	using MW2.UI.Menu.Components;
	
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Modules;
	using UnityEngine.UI.Windows.Animations;
	using UnityEngine.UI.Windows.Components;
	using UnityEngine.UI.Windows.Extensions;
	
	public class CampaignMapInfoScreen : CampaignMapInfoScreenBase
	{
		private ModeComponent modeComponent;
		public ComplexityChooserComponent complexityComponent;
		private ImageComponent mapPreview;
		private HeroesGridComponent heroesGrid;
		private AIComplexity complexity;
		private int heroId;
		public MapBaseInfo mapInfo;
		/// <summary>
		/// DoBattle clears this after one use, so a second action press does nothing until
		/// OnParametersPass runs again.
		/// </summary>
		private Action<AIComplexity, int, int> onStart;
		
		public void OnParametersPass(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
		{
			this.mapInfo = mapInfo;
			this.onStart = onStart;
		}

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.modeComponent, LayoutTag.Default);
			this.GetLayoutComponent(out this.complexityComponent, LayoutTag.Default);
			// Unlike the other components, the preview image is looked up under the Mobile layout
			// tag.
			this.GetLayoutComponent(out this.mapPreview, LayoutTag.Mobile);
			this.GetLayoutComponent(out this.heroesGrid, LayoutTag.Default);
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			this.SetInfo(this.mapInfo);
		}
		
		public override void OnShowEnd()
		{
			base.OnShowEnd();

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);

				consoleKeys.AddBackButton();
				consoleKeys.AddAction((side) => {

					this.DoBattle();

				});
				consoleKeys.AddHorizontal((direction) => {

					if (direction == NavigationSide.Left)
					{
						this.complexityComponent.SelectPrev();
					}
					else
					if (direction == NavigationSide.Right)
					{
						this.complexityComponent.SelectNext();
					}

				});

				consoleKeys.AddVertical((direction) => {

					if (direction == NavigationSide.Up)
					{
						this.heroesGrid.SelectPrev();
					}
					else
					if (direction == NavigationSide.Down)
					{
						this.heroesGrid.SelectNext();
					}

				});

				consoleKeys.RegisterInput(() => {

				});

				consoleKeys.RegisterNoInput(() => {
					
				});
				
				consoleKeys.ChangeInput();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetActionCallback(() => {

					this.DoBattle();

				});
				noConsoleKeys.SetBackCallback(null);
			}
		}
		
		/// <summary>
		/// Called from OnShowBegin with this.mapInfo; the hero and difficulty parts read the field
		/// rather than the parameter.
		/// </summary>
		public void SetInfo(MapBaseInfo mapInfo)
		{
			this.modeComponent.SetInfo(mapInfo);
			this.mapPreview.SetImage(mapInfo.preferences.preview);

			HeroesManager.HeroItem[] lockedHeroes;
			HeroesManager.HeroItem[] heroItems;
			{
				heroItems = CampaignManager.GetHeroes(this.mapInfo, out lockedHeroes);
				this.heroesGrid.Init(heroItems, this.DoChangeHero, HeroesGridComponent.GenerateType.WithoutLocks);
				this.heroesGrid.LockHeroes(lockedHeroes);
				// First() throws on an empty sequence, so GetHeroes must return at least one hero
				// for this map.
				var firstHeroInfo = heroItems.First().info;
				var selectedHero = CampaignManager.GetLastCampaignHeroInfo();
				// Falls back to the first hero when there is no last campaign hero, when that hero
				// is not offered on this map, or when it is locked here.
				if(selectedHero == null || !heroItems.Any(x => x.info.clientId == selectedHero.clientId) || lockedHeroes.Any(x => x.info.clientId == selectedHero.clientId)) {
					selectedHero = firstHeroInfo;
				}
				this.heroesGrid.OnClick(selectedHero, true);
			}
			this.heroesGrid.ShowHide(true);
			
			// Restores the last saved difficulty index, defaulting to 0, and shares its key with
			// DoChangeComplexity.
			int lastComplexity = PlayerPrefs.GetInt("CampaignTabScreen.LastComplexity", 0);
			this.complexityComponent.Init(this.DoChangeComplexity, this.mapInfo.campaign.availableComplexity);
			this.complexityComponent.Select(lastComplexity);
		}
		
		public void DoChangeHero(HeroInfo heroInfo)
		{
			this.heroId = heroInfo.clientId;
		}
		
		public void DoChangeComplexity(int index)
		{
			// Maps the index to a difficulty, so 2 gives Hard. An index outside 0 to 3 leaves
			// complexity unchanged but is still saved.
			switch(index)
			{
				case 0: this.complexity = MW2.Managers.AIComplexity.Easy; break;
				case 1: this.complexity = MW2.Managers.AIComplexity.Normal; break;
				case 2: this.complexity = MW2.Managers.AIComplexity.Hard; break;
				case 3: this.complexity = MW2.Managers.AIComplexity.Expert; break;
			}
			
			PlayerPrefs.SetInt("CampaignTabScreen.LastComplexity", index);
		}
		
		public void DoBattle()
		{
			if(this.onStart != null)
			{
				this.onStart(this.complexity, this.heroId, 5);
				this.onStart = null;
				this.mapInfo = null;
				
				this.Hide();
			}
		}
	}
}
