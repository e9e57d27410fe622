/*
 * Shows a caller-supplied list of movies and opens a fullscreen player for the chosen one. The
 * caller passes a Movies value through OnParametersPass before the window shows. OnShowBegin then
 * fills the list asynchronously, binding each item to its entry and to OnClickPlay, and moves to
 * the first item once loading ends. With console input, the action key plays whichever item is
 * current. The close button runs the window's back-button behaviour.
 */
namespace MW2.UI.Other.CarouselMovies {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Modules;

    public class CarouselMoviesScreen : CarouselMoviesScreenBase, IConsoleSelector {

        /// <summary>
        /// Payload for this screen: one entry per carousel item, each pairing a movie with its
        /// locked flag.
        /// </summary>
        public struct Movies {
            
            public System.Collections.Generic.List<Movie> list;

            public struct Movie {

                public MW2.Database.MovieInfo info;
                public bool locked;

            }

        }

        private UnityEngine.UI.Windows.Components.ButtonComponent closeButton;
        private MW2.Menu.CampaignTab.Components.Map.MoviesComponent movies;
        private Movies data;

        /// <summary>
        /// Must be called before OnShowBegin, which reads data.list. Movies is a struct, so the
        /// value is copied, but the list inside it is the same object the caller holds.
        /// </summary>
        public void OnParametersPass(Movies data) {

            this.data = data;

        }

        public override void OnInit() {
            
            base.OnInit();

            this.GetLayoutComponent(out this.movies);
            this.GetLayoutComponent(out this.closeButton);
            
            // The close button is optional in the layout, so the callback is attached only when
            // one was found.
            if (this.closeButton != null) this.closeButton.SetCallback(this.OnBackButton);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // BeginLoad and EndLoad bracket the async fill. MoveTo(0) and EndLoad run in the
            // completion callback, so the list moves to its first entry only after the fill
            // reports done.
            this.movies.BeginLoad();
            this.movies.SetItemsAsync<MW2.Menu.CampaignTab.Components.Map.MoviesItemComponent>(this.data.list.Count, () => {
                
                this.movies.MoveTo(0);
                this.movies.EndLoad();
                
            }, (item, index) => {
                
                // Each item gets the entry at its own index and OnClickPlay as its click handler,
                // so mouse clicks and the console action share one play path.
                item.SetInfo(this.data.list[index], this.OnClickPlay);
                
            });

        }

        public override void OnShowEnd() {
            
            base.OnShowEnd();

            // Console bindings are rebuilt at the end of every show: cleared first, then the back
            // button, then the action routed to OnAction, and a vertical selector over the movie
            // list added when input registers.
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {

                consoleKeys.Clear();
                consoleKeys.AddBackButton();
                consoleKeys.AddAction(this.OnAction);
            
                consoleKeys.RegisterInput(() => {
                    
                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    
                });
                consoleKeys.RegisterNoInput(() => {
                    
                });
                consoleKeys.ChangeInput();

            }

        }

        /// <summary>
        /// Plays the list's current item; the navigation side passed in is ignored.
        /// </summary>
        private void OnAction(NavigationSide side) {

            var current = this.movies.GetCurrentIndex();
            var item = this.movies.GetItem<MW2.Menu.CampaignTab.Components.Map.MoviesItemComponent>(current);
            this.OnClickPlay(item);

        }

        public IWindowNavigation GetNavigationDefault() {

            return this.movies;

        }

        /// <summary>
        /// Opens the fullscreen player only when the movie can be loaded and the item reports
        /// unlocked. Otherwise the click does nothing.
        /// </summary>
        private void OnClickPlay(MW2.Menu.CampaignTab.Components.Map.MoviesItemComponent component) {
            
            if (component.GetMovie().IsLoadable(true) == true && component.IsLocked() == false) {

                WindowSystem.Show<FullscreenVideo.FullscreenVideoScreen>((w) => {

                    w.OnParametersPass(new FullscreenVideo.Parameters() {
                        skipOnPress = true,
                        resource = component.GetMovie(),
                    }, () => {

                    });
                    
                });
             
            }

        }

        private void OnBackButton() {

            // Defers to the window's configured back behaviour instead of hiding the screen
            // directly.
            this.events.backButtonBehaviour.Call();

        }

    }

}
