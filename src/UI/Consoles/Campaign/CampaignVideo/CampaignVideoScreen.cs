/*
 * Lists every start and end movie of the campaign maps, each locked until its map is completed,
 * and plays a chosen one fullscreen. The list is rebuilt from CampaignManager on each OnShowBegin.
 * Each row's click plays the movie at its index through DoPlayMovie. The back button returns to
 * episode selection through the inherited flow.
 */
namespace MW2.UI.Consoles.Campaign.CampaignVideo
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using MW2.Managers;
	using MW2.Database;
	using MW2.UI.Consoles.Campaign;
	using MW2.UI.Consoles.Campaign.CampaignVideo.Components;
	using MW2.UI.Other;
	using MW2.UI.Other.FullscreenVideo;

	using UnityEngine.UI.Windows.Modules;
	using UnityEngine.UI.Windows.Plugins.Flow;
	using UnityEngine.UI.Windows.Components;
	using UnityEngine.UI.Windows.Extensions;

	public class CampaignVideoScreen : CampaignVideoScreenBase, IConsoleSelector
	{
		private ListComponent list;
		
		private List<Movies.Movie> moviesList = new List<Movies.Movie>();

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.list, LayoutTag.Default);
		}

		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			this.FlowHideCampaignEpisodeSelection();
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			{
				// Cleared first so that showing the screen again does not append a second copy of
				// every movie.
				this.moviesList.Clear();

				var campaignGroups = CampaignManager.GetCampaignMapInfoGroups();
				for (int i = 0; i < campaignGroups.Length; ++i)
				{
					var campaignGroup = campaignGroups[i];
					if (campaignGroup == null) continue;

					foreach (var campaign in campaignGroup.maps)
					{
						var map = campaign.map;
						// Completion is read from local profile 0 with AIComplexity.Any, and both
						// movies of a map share the result.
						var isCompleted = SocialUtils.GetActive().GetLocalProfile(0).binData.campaign.IsCompleted(map, AIComplexity.Any);
						var notPassed = !isCompleted;
						if (map.preferences.movieOnStart != null) // movie on start
						{
							// For each map the start movie is added before the end movie, so list
							// order follows group order, then map order.
							this.moviesList.Add(new Movies.Movie() { info = map.preferences.movieOnStart, locked = notPassed, groupId = campaignGroups[i].groupId });
						}
						if (map.preferences.movieOnEnd != null)
						{
							this.moviesList.Add(new Movies.Movie() { info = map.preferences.movieOnEnd, locked = notPassed, groupId = campaignGroups[i].groupId });
						}
					}
				}

				// Rows bind by index into moviesList, so the list must not change between SetItems
				// and a click.
				this.list.SetItems(this.moviesList.Count, (VideoItemComponent item, int index) => {

					item.SetInfo(this.moviesList[index]);
					item.SetCallback(() => {

						this.DoPlayMovie(this.moviesList[index]);

					});

				});
			}

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);

				consoleKeys.AddBackButton();
				consoleKeys.AddAction(null);

				consoleKeys.RegisterInput(() => {

					// On input, the console selector starts at the first list row and moves
					// vertically.
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);

				});

				consoleKeys.RegisterNoInput(() => {
					
				});
				
				consoleKeys.ChangeInput();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetBackCallback(null);
			}
		}

		public IWindowNavigation GetNavigationDefault()
		{
			return this.list.GetItem<IWindowNavigation>(0);
		}

		public void DoPlayMovie(Movies.Movie data)
		{
			WindowSystem.Show<FullscreenVideoScreen>((x) => {

				var parameters = new Parameters();
				parameters.resource = data.info.movie;
				parameters.skipOnPress = true;
				x.OnParametersPass(parameters, () => { });

			});
		}

		public struct Movies
		{
			public List<Movie> list;

			/// <summary>
			/// groupId is later passed to GetCampaignMapInfoById to caption the row.
			/// </summary>
			public struct Movie
			{
				public int groupId;
				public MovieInfo info;
				public bool locked;
			}
		}
	}
}
