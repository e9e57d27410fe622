/*
 * Prepares the pre-battle screen for one campaign map and reports the player's difficulty and hero
 * choice to a start callback supplied by the caller. The caller passes the map and the callback
 * through OnParametersPass before the screen shows. OnInit fetches the layout components, and
 * OnShowBegin fills them through SetInfo. SetInfo wires the hero grid and the difficulty chooser
 * so that their selection callbacks update the heroId and complexity fields. DoBattle then hands
 * those fields to the start callback once.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI.Windows;
using MW2.Database;
using MW2.Managers;
using Map = MW2.Database.Map;

namespace MW2.UI.Mobile.Campaign.CampaignMapInfo
{
	using MW2.UI.Mobile.Campaign.CampaignMapInfo.Components;
	using MW2.UI.Menu.Components;

	public class CampaignMapInfoScreen : CampaignMapInfoScreenBase
	{
		private ModeComponent modeComponent;
		public ComplexityChooserComponent complexityComponent;
		private UnityEngine.UI.Windows.Components.ImageComponent mapPreview;
		private HeroesGridComponent heroesGrid;
		public UnityEngine.UI.Windows.Components.ButtonComponent goButton;

		private AIComplexity complexity;
		private int heroId;
		public MapBaseInfo mapInfo;

		/// <summary>
		/// Must run before the screen shows, because OnShowBegin passes mapInfo to SetInfo and
		/// SetInfo also reads this.mapInfo directly.
		/// </summary>
		public void OnParametersPass(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
		{
			this.mapInfo = mapInfo;
			this.onStart = onStart;
		}
		
		public override void OnInit()
		{
			base.OnInit();
			this.GetLayoutComponent(out this.modeComponent, UnityEngine.UI.Windows.LayoutTag.None);
			this.GetLayoutComponent(out this.complexityComponent, UnityEngine.UI.Windows.LayoutTag.None);
			this.GetLayoutComponent(out this.mapPreview, UnityEngine.UI.Windows.LayoutTag.None);
			this.GetLayoutComponent(out this.heroesGrid, UnityEngine.UI.Windows.LayoutTag.None);
			this.GetLayoutComponent(out this.goButton, UnityEngine.UI.Windows.LayoutTag.Tag6);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			this.SetInfo(this.mapInfo);
		}

		public override void OnShowEnd()
		{
			base.OnShowEnd();
			var consoleKeys = this.GetModule<UnityEngine.UI.Windows.Modules.ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);

				consoleKeys.AddBackButton();
				consoleKeys.AddAction();

				consoleKeys.RegisterInput(() =>
				{
					consoleKeys.AddSelector(this.goButton, UnityEngine.UI.Windows.Modules.ConsoleKeys.Axis.Vertical);
				});

				consoleKeys.RegisterNoInput(() =>
				{
				});

				consoleKeys.ChangeInput();
			}
		}
		
		public void SetInfo(MapBaseInfo mapInfo)
		{
			this.modeComponent.SetInfo(mapInfo);
			this.modeComponent.SetCallback(this.events.backButtonBehaviour.Call);
			this.mapPreview.SetImage(mapInfo.preferences.preview);

			MW2.Managers.HeroesManager.HeroItem[] lockedHeroes;
			var allHeroes = CampaignManager.GetHeroes(this.mapInfo, out lockedHeroes);
			this.heroesGrid.Init(allHeroes, this.DoChangeHero, HeroesGridComponent.GenerateType.WithoutLocks);
			this.heroesGrid.LockHeroes(lockedHeroes);

			// Defaults to the first hero in the list. The last campaign hero replaces it only if
			// it is in the list and not locked. First() throws if the list is empty.
			var selectedHero = allHeroes.First().info;
			var lastCampaignHeroInfo = CampaignManager.GetLastCampaignHeroInfo();
			if (lastCampaignHeroInfo != null && allHeroes.Any(x => x.info.clientId == lastCampaignHeroInfo.clientId) && !lockedHeroes.Any(x => x.info.clientId == lastCampaignHeroInfo.clientId))
			{
				selectedHero = lastCampaignHeroInfo;
			}
			this.heroesGrid.OnClick(selectedHero, true);
			var isAnyAvailable = this.heroesGrid.IsAllLocked() == false;
			this.heroesGrid.ShowHide(isAnyAvailable);

			// The saved index starts at 0 and is rewritten by DoChangeComplexity on every change.
			// Select falls back to the first allowed difficulty when the saved one is not allowed
			// for this map.
			var saveIndex = PlayerPrefs.GetInt("CampaignTabScreen.LastComplexity", 0);
			this.complexityComponent.Init(this.DoChangeComplexity, this.mapInfo.campaign.availableComplexity);
			this.complexityComponent.Select(saveIndex);

			// The chooser stays hidden when the map allows only Easy or nothing at all, which
			// leaves no alternative to pick.
			var isValidForInSelector = this.mapInfo.campaign.availableComplexity != Map.AIComplexitySupport.Easy && this.mapInfo.campaign.availableComplexity != Map.AIComplexitySupport.None;
			this.complexityComponent.ShowHide(isValidForInSelector);

			this.goButton.SetCallback(this.DoBattle);
		}

		public void DoChangeHero(HeroInfo heroInfo)
		{
			this.heroId = heroInfo.clientId;
		}

		public void DoChangeComplexity(int index)
		{
			// Indices follow the chooser's item order, 0 Easy through 3 Expert. Any other index
			// leaves complexity unchanged, but it is still saved below.
			switch (index)
			{
				case 0: this.complexity = AIComplexity.Easy; break;
				case 1: this.complexity = AIComplexity.Normal; break;
				case 2: this.complexity = AIComplexity.Hard; break;
				case 3: this.complexity = AIComplexity.Expert; break;
			}
			PlayerPrefs.SetInt("CampaignTabScreen.LastComplexity", index);
		}

		private Action<AIComplexity, int, int> onStart;
		public void DoBattle()
		{
			if (this.onStart != null)
			{
				// The third argument is always 5. Clearing onStart afterwards makes further taps
				// do nothing until OnParametersPass runs again.
				this.onStart(this.complexity, this.heroId, 5);
				this.onStart = null;
				this.mapInfo = null;

				this.Hide();
			}
		}
	}

	public class CampaignMapInfoScreenBase : CampaignContainer
	{
		public CampaignMapInfoScreenBase() : base() { }
	}
}
