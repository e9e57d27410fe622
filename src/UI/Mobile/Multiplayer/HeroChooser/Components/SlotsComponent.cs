/*
 * Fills a list with one slot item per room player. If the item count already matches, the existing
 * items are refreshed in place; otherwise the list is rebuilt. In co-op mode a versus separator is
 * inserted halfway through the players.
 */
using MW2.Database.Map;
using MW2.Managers;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser.Components {
	public class SlotsComponent : ListComponent {
		public WindowComponent itemSource;
		public WindowComponent versusSource;

		public void SetInfo( CustomGameManager.Room room ) {
			int playersCount = room.matchingResult.players;
			// The expected count is players plus one separator in co-op. For example, 4 co-op
			// players need 5 items, and only then are the items reused.
			if ( Count() == playersCount + (room.matchingResult.mode != Mode.COOP ? 0 : 1) ) {
				int i = 0;
				ForEach<WindowComponent>( (item, index) => {
					if ( item is SlotsItemComponent ) {
						( item as SlotsItemComponent ).SetInfo( room, i, false );
					} else {
						// A separator cancels the coming increment, so i keeps counting player
						// slots only.
						i--;
					}
					i++;
				} );
			} else {
				Clear();

				for ( int i = 0; i < playersCount; ++i ) {
					if ( room.matchingResult.mode == Mode.COOP ) {
						if ( i == playersCount / 2 ) {
							// With 4 players the separator goes before slot 2, splitting the slots
							// two and two.
							source = versusSource;
							AddItem<WindowComponent>();
						}
					}

					source = itemSource;

					var item = AddItem<SlotsItemComponent>();
					item.SetInfo( room, i, false );
				}
			}
		}
	}
}
