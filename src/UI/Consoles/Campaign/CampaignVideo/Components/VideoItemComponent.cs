/*
 * Fills one video button from a Movie. The button is disabled while the movie is locked, takes its
 * preview image and title from the MovieInfo, and gets a season caption from the campaign map info
 * found by groupId.
 */
namespace MW2.UI.Consoles.Campaign.CampaignVideo.Components
{
	using UnityEngine;
	using UnityEngine.UI;
	using MW2.UI.Consoles.Campaign.CampaignVideo;
	using MW2.Managers;

	public class VideoItemComponent : UnityEngine.UI.Windows.Components.ButtonComponent
	{
		public UnityEngine.UI.Windows.Components.TextComponent seasonCaption;

		public void SetInfo(CampaignVideoScreen.Movies.Movie data)
		{
			this.SetEnabledState(!data.locked);

			this.SetImage(data.info.preview);

			this.SetText(data.info.title);
			this.seasonCaption.SetText(CampaignManager.GetCampaignMapInfoById(data.groupId).keyCustomTitle);
		}
	}
}
