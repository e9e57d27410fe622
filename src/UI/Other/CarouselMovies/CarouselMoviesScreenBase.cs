/*
 * Empty container base from which the movie carousel screen derives.
 */
namespace MW2.UI.Other.CarouselMovies {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Modules;

    public class CarouselMoviesScreenBase : Container {
	
    }

}
