namespace MW2.Menu.MainTab.Components
{
    using MW2.Managers;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// List of the news from the server, in the order they come.
    /// </summary>
    public class NewsComponent : ListComponent
    {
        public void Init()
        {
            this.Clear();
            this.BeginLoad();
            NetworkManager.GetNews(response =>
            {
                var items = response.WithError() == true || response.data.items == null ? new MW2.ServerApi.NewsResponseItemTO[0] : response.data.items;
                this.SetItems<NewsItemComponent>(items.Length, (item, index) => item.SetInfo(items[index]));
                this.EndLoad();
            });
        }
    }
}
